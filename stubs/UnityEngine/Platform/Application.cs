// Stand-in for UnityEngine.Application, Screen, SystemInfo and Input: what Unity reads from the device,
// here settings that the host sets (paths, identifier, version, platform, reachability, screen, input),
// and this machine's own facts for SystemInfo.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Application
    {
        public static string dataPath { get; set; } = "";
        public static string persistentDataPath { get; set; } = "";
        public static string streamingAssetsPath { get; set; } = "";
        public static string temporaryCachePath { get; set; } = "";
        public static string identifier { get; set; } = "com.company.game";
        public static string version { get; set; } = "1.0.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Set once Quit has been called: the host stops running frames.</summary>
        public static bool isQuitting { get; private set; }

        public static void Quit() { isQuitting = true; }
    }

    public static class Screen
    {
        static Rect? s_safeArea;

        static Screen() { Engine.onReset += () => { s_safeArea = null; orientation = ScreenOrientation.Landscape; }; }

        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;

        /// <summary>The safe area; the whole screen unless the host sets one.</summary>
        public static Rect safeArea
        {
            get { return s_safeArea ?? new Rect(0, 0, width, height); }
            set { s_safeArea = value; }
        }
    }

    public static class SystemInfo
    {
        static string ReadFirst(params string[] files)
        {
            foreach (string f in files)
                try { if (File.Exists(f)) { string s = File.ReadAllText(f).Trim(); if (s.Length > 0) return s; } }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            return null;
        }

        public static string deviceModel { get { return ReadFirst("/sys/devices/virtual/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString(); } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier { get { return ReadFirst("/etc/machine-id", "/var/lib/dbus/machine-id") ?? Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        /// <summary>
        /// Gives the memory available to the .NET garbage collector, in megabytes. Container or
        /// heap limits can make this smaller than the machine's RAM, which is what Unity reports.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    public static class Input
    {
        static readonly bool[] s_up = new bool[3];

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Only buttons 0 to 2 exist here, so a larger index throws IndexOutOfRangeException. Unity
        /// accepts more mouse button indices.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return s_up[button]; }

        /// <summary>The host reports a button change; a release counts for the next frame only.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (!pressed) s_up[button] = true;
        }

        internal static void EndFrame()
        {
            Array.Clear(s_up, 0, 3);
        }
    }
}
