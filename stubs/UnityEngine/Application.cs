// Stand-in for UnityEngine.Application (Unity engine).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.DataPath);
                return Host.DataPath;
            }
        }

        // The platform the player runs on, as the host gives it.
        public static RuntimePlatform platform => Host.Platform;

        // Data files shipped beside the program.
        public static string streamingAssetsPath => System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");

        // Sends OnApplicationQuit to the scripts and tells the host; the process goes on.
        public static void Quit()
        {
            foreach (var c in Engine.Components.ToArray())
                if (!c._destroyed) Engine.Send(c, "OnApplicationQuit");
            Host.QuitRequested = true;
        }
    }
}
