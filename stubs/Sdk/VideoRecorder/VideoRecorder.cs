// Stand-in for the screen video recorder plugin (VideoRecorder): recording starts at once and ends in a file under the cache path; no video data is made here.
using System;
using System.IO;
using Stubs;
using UnityEngine;

public class VideoRecorder
{
    private bool _recording;
    private float _startTime;
    private Vector2Int _resolution;
    private int _count;

    // Starts recording; the callback hears on the next frame that it runs.
    public bool StartRecording(Vector2Int resolution, bool watermark, Action<bool> onStarted)
    {
        if (_recording)
        {
            StubLog.Record("VideoRecorder", "start refused: already recording");
            return false;
        }
        _recording = true;
        _resolution = resolution;
        _startTime = Time.time;
        StubLog.Record("VideoRecorder", "start " + resolution.x + "x" + resolution.y + (watermark ? " with watermark" : ""));
        SdkFrames.After(1, () => onStarted?.Invoke(true));
        return true;
    }

    // Stops; the callback gets the path of the recording (an empty file: this stand-in encodes no video).
    public void StopRecording(Action<string> onStopped)
    {
        if (!_recording)
        {
            StubLog.Record("VideoRecorder", "stop: not recording");
            SdkFrames.After(1, () => onStopped?.Invoke(null));
            return;
        }
        _recording = false;
        float seconds = Time.time - _startTime;
        string folder = Path.Combine(string.IsNullOrEmpty(Application.temporaryCachePath) ? Path.GetTempPath() : Application.temporaryCachePath, "VideoRecorder");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, "replay_" + (++_count) + ".mp4");
        File.WriteAllBytes(path, new byte[0]);
        StubLog.Record("VideoRecorder", "stop after " + seconds.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s at "
            + _resolution.x + "x" + _resolution.y + " -> " + path + " (no video data)");
        SdkFrames.After(1, () => onStopped?.Invoke(path));
    }
}
