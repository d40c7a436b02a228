// Stand-in for the Unity engine's platform services (Application, Screen, SystemInfo, Debug):
// Unity cannot run here, so they answer for this machine.
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        private static string dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");

        // The scene changes at the end of the frame, through Engine.LoadScene.
        public static void LoadLevel(string name)
        {
            Engine.pendingLoad = name;
        }

        public static string version
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return entry == null ? "0.0" : entry.GetName().Version.ToString(2);
            }
        }

        public static NetworkReachability internetReachability
        {
            // Reports ReachableViaLocalAreaNetwork whenever any network is up and never the
            // carrier value, unlike Unity.
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        // Created on first use, as Unity's folder always exists.
        public static string persistentDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(dataPath))
                {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayerData");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Settable in this stub, unlike Unity, where persistentDataPath is read-only.
            set { dataPath = value; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
