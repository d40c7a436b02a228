// Stand-in for the Google Play expansion-file (OBB) downloader: there is no Android device here, so
// a folder named by StoragePath stands for the device's storage.
using System;
using System.IO;

public static class GooglePlayDownloader
{
    private const string MainObbFile = "main.1.com.example.game.obb";

    // Host-facing: the folder standing for the device storage; null means the platform is not Android.
    public static string StoragePath = Environment.GetEnvironmentVariable("OBB_STORAGE_PATH");

    public static bool RunningOnAndroid()
    {
        return StoragePath != null;
    }

    // Null when the storage is not there.
    public static string GetExpansionFilePath()
    {
        return StoragePath != null && Directory.Exists(StoragePath) ? StoragePath : null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        string path = Path.Combine(expansionFilePath, MainObbFile);
        return File.Exists(path) ? path : null;
    }

    // Stands for the download: the main OBB file appears in the storage.
    public static void FetchOBB()
    {
        string folder = GetExpansionFilePath();
        if (folder != null)
        {
            File.WriteAllBytes(Path.Combine(folder, MainObbFile), new byte[0]);
            Console.WriteLine("GooglePlayDownloader: FetchOBB wrote " + Path.Combine(folder, MainObbFile));
        }
    }
}
