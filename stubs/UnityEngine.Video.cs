// Plain stand-in for UnityEngine.Video's VideoPlayer: no video is decoded, it writes to the console
// the url that it starts.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public float targetCameraAlpha = 1;
        public string url;

        public void Play()
        {
            Console.WriteLine(gameObject.name + (File.Exists(url) ? " plays " : " can't open ") + url + " at alpha " + targetCameraAlpha);
        }
    }
}
