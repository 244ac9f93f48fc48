// Stand-in for UnityEngine.Networking.DownloadHandler, DownloadHandlerBuffer and DownloadHandlerAudioClip (Unity engine): the body a request received, as bytes, text or an audio clip.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private byte[] _data;

        public bool isDone { get; private set; }

        public byte[] data
        {
            get { return _data; }
        }

        public string text
        {
            get { return _data != null ? Encoding.UTF8.GetString(_data) : null; }
        }

        // Called on the main thread when the request has finished.
        internal virtual void Receive(byte[] bytes, UnityWebRequest request)
        {
            _data = bytes;
            isDone = true;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;
        private readonly AudioType _audioType;
        private AudioClip _clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _url = url;
            _audioType = audioType;
        }

        // Null when the body is not audio of the handler's type.
        public AudioClip audioClip
        {
            get { return _clip; }
        }

        internal override void Receive(byte[] bytes, UnityWebRequest request)
        {
            base.Receive(bytes, request);
            if (request.result == UnityWebRequest.Result.Success)
            {
                string file = Path.GetFileNameWithoutExtension((_url ?? "").Split('?')[0]);
                _clip = AudioClip.FromData(bytes, _audioType, file);
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            DownloadHandlerAudioClip handler = www.downloadHandler as DownloadHandlerAudioClip;
            return handler != null ? handler.audioClip : null;
        }
    }
}
