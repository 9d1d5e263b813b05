// Stand-in for the engine's application and device info (UnityEngine.Application, AsyncOperation, SystemInfo, iPhoneSettings): levels come from the host's loader, URLs are recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum iPhoneGeneration { iPad2Gen }

    public class AsyncOperation : YieldInstruction
    {
        internal int frame;
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "UnityStandIn").Replace('\\', '/');

        public static List<string> OpenedURLs = new List<string>();
        public static int loadedLevel { get; internal set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        // The app's sandbox: the bundle's data, with the Documents folder beside the bundle.
        public static string dataPath { get { Dir(root + "/Documents"); return Dir(root + "/Game.app/Data"); } }
        static string Dir(string p) { Directory.CreateDirectory(p); return p; }

        // Inside a frame the load happens at the end of that frame; from the host, at once.
        public static void LoadLevel(int index)
        {
            if (Runtime.inFrame) Runtime.pendingLevel = index;
            else Runtime.LoadLevelNow(index);
        }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation op = new AsyncOperation { frame = Time.frameCount };
            Runtime.asyncLoads.Add(new KeyValuePair<AsyncOperation, int>(op, index));
            return op;
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        internal static void Reset()
        {
            OpenedURLs.Clear();
            loadedLevel = 0;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            SystemInfo.operatingSystem = "iPhone OS 6.1";
            iPhoneSettings.systemVersion = "6.1";
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = "iPhone OS 6.1";
    }

    public static class iPhoneSettings
    {
        public static string systemVersion { get; set; } = "6.1";
        public static iPhoneGeneration generation { get { return iPhoneGeneration.iPad2Gen; } }
    }
}
