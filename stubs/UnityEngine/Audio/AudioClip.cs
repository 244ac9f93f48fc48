// Stand-in for UnityEngine.AudioClip and AudioType (Unity engine): a named clip whose length is read from WAV, MP3 or Ogg Vorbis data.
using System;
using System.Text;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        ACC = 1,
        AIFF = 2,
        IT = 10,
        MOD = 12,
        MPEG = 13,
        OGGVORBIS = 14,
        S3M = 17,
        WAV = 20,
        XM = 21,
        XMA = 22,
        VAG = 23,
        AUDIOQUEUE = 24,
    }

    public class AudioClip : Object
    {
        [SerializeField] private float _length;
        [SerializeField] private int _frequency = 44100;
        [SerializeField] private int _channels = 1;

        private AudioClip()
        {
        }

        public float length
        {
            get { return _length; }
        }

        public int frequency
        {
            get { return _frequency; }
        }

        public int channels
        {
            get { return _channels; }
        }

        public int samples
        {
            // This value is derived from the length in this stub, so 1.5 s at 44100 Hz gives
            // 66150, and it is only as exact as that length; Unity counts the decoded samples.
            get { return (int)Math.Round(_length * _frequency); }
        }

        // A clip from encoded file data (type UNKNOWN: told by its header); null when the data is not of that type.
        internal static AudioClip FromData(byte[] data, AudioType type, string name)
        {
            if (data == null || data.Length < 12)
            {
                return null;
            }
            if (type == AudioType.UNKNOWN)
            {
                type = Tag(data, 0, "RIFF") ? AudioType.WAV : Tag(data, 0, "OggS") ? AudioType.OGGVORBIS : AudioType.MPEG;
            }
            AudioClip clip = new AudioClip { name = name ?? "" };
            // Only WAV, Ogg Vorbis and MPEG data are read, so any other type gives null in this
            // stub, though Unity also decodes AIFF and tracker formats such as MOD and XM.
            bool ok = type == AudioType.WAV ? clip.ReadWav(data)
                : type == AudioType.OGGVORBIS ? clip.ReadOgg(data)
                : type == AudioType.MPEG && clip.ReadMp3(data);
            return ok ? clip : null;
        }

        private static bool Tag(byte[] d, int at, string tag)
        {
            return at >= 0 && at + tag.Length <= d.Length && Encoding.ASCII.GetString(d, at, tag.Length) == tag;
        }

        private bool ReadWav(byte[] d)
        {
            if (!Tag(d, 0, "RIFF") || !Tag(d, 8, "WAVE"))
            {
                return false;
            }
            int byteRate = 0;
            for (int at = 12; at + 8 <= d.Length;)
            {
                int size = BitConverter.ToInt32(d, at + 4);
                if (Tag(d, at, "fmt ") && at + 20 <= d.Length)
                {
                    _channels = BitConverter.ToInt16(d, at + 10);
                    _frequency = BitConverter.ToInt32(d, at + 12);
                    byteRate = BitConverter.ToInt32(d, at + 16);
                }
                else if (Tag(d, at, "data") && byteRate > 0)
                {
                    _length = (float)Math.Min(size, d.Length - at - 8) / byteRate;
                    return true;
                }
                at += 8 + size + (size & 1);
            }
            return false;
        }

        private static readonly int[] _mp3Bitrates1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        private static readonly int[] _mp3Bitrates2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        private static readonly int[] _mp3Rates = { 44100, 48000, 32000 };

        // Layer III: length from the first frame's bitrate over the audio bytes (constant bitrate).
        private bool ReadMp3(byte[] d)
        {
            int at = 0;
            if (Tag(d, 0, "ID3") && d.Length > 10)
            {
                at = 10 + ((d[6] & 0x7f) << 21 | (d[7] & 0x7f) << 14 | (d[8] & 0x7f) << 7 | (d[9] & 0x7f));
            }
            for (; at + 4 <= d.Length; at++)
            {
                if (d[at] != 0xff || (d[at + 1] & 0xe0) != 0xe0 || (d[at + 1] & 0x06) != 0x02)
                {
                    continue;
                }
                int version = (d[at + 1] >> 3) & 3; // 3: MPEG1, 2: MPEG2, 0: MPEG2.5
                int bitrateIndex = d[at + 2] >> 4;
                int rateIndex = (d[at + 2] >> 2) & 3;
                if (version == 1 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                {
                    continue;
                }
                int bitrate = (version == 3 ? _mp3Bitrates1 : _mp3Bitrates2)[bitrateIndex] * 1000;
                _frequency = _mp3Rates[rateIndex] / (version == 3 ? 1 : version == 2 ? 2 : 4);
                _channels = (d[at + 3] >> 6) == 3 ? 1 : 2;
                int audioBytes = d.Length - at - (Tag(d, d.Length - 128, "TAG") ? 128 : 0);
                _length = audioBytes * 8f / bitrate;
                return true;
            }
            return false;
        }

        // Sample rate from the identification header, samples from the last page's granule position.
        private bool ReadOgg(byte[] d)
        {
            if (!Tag(d, 0, "OggS"))
            {
                return false;
            }
            int id = -1;
            for (int i = 0; i + 16 <= d.Length && i < 512; i++)
            {
                if (d[i] == 1 && Tag(d, i + 1, "vorbis"))
                {
                    id = i + 7;
                    break;
                }
            }
            if (id < 0)
            {
                return false;
            }
            _channels = d[id + 4];
            _frequency = BitConverter.ToInt32(d, id + 5);
            for (int at = d.Length - 14; at >= 0; at--)
            {
                if (Tag(d, at, "OggS"))
                {
                    long granule = BitConverter.ToInt64(d, at + 6);
                    _length = _frequency > 0 && granule > 0 ? (float)granule / _frequency : 0f;
                    return _frequency > 0;
                }
            }
            return false;
        }
    }
}
