// Plain stand-in for UnityEngine.Networking, the engine's loader: an audio clip is read from the
// local file that the uri names, and no audio is decoded.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string uri;
        internal AudioClip clip;

        internal UnityWebRequest(string uri)
        {
            this.uri = uri;
        }

        /// <summary>Done at once; the clip stays null where the file can't be read.</summary>
        public AsyncOperation SendWebRequest()
        {
            if (File.Exists(uri))
                clip = new AudioClip { name = Path.GetFileName(uri) };
            return new AsyncOperation { isDone = true, progress = 1 };
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri);
        }
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            return www.clip;
        }
    }
}
