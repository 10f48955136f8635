// Stand-in for Unity's Application: the frame rate setting and a host's browser (prints the address).
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static string LastOpenedURL;

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }
    }
}
