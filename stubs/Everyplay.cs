// Stand-in for the Everyplay gameplay recorder SDK: this machine has no recorder, so it keeps only
// whether it records, and prints the rest it is asked.
using System;
using UnityEngine;

public static class Everyplay
{
    // Host-facing: whether a recorder is there; EVERYPLAY_RECORDING_SUPPORTED=1 says one is.
    public static bool RecordingSupported = Environment.GetEnvironmentVariable("EVERYPLAY_RECORDING_SUPPORTED") == "1";

    private static bool recording;

    public static bool IsRecordingSupported()
    {
        return RecordingSupported;
    }

    public static void StartRecording()
    {
        recording = RecordingSupported;
    }

    public static void StopRecording()
    {
        recording = false;
    }

    public static bool IsRecording()
    {
        return recording;
    }

    public static void PauseRecording()
    {
        Console.WriteLine("Everyplay: PauseRecording");
    }

    public static void TakeThumbnail()
    {
    }

    public static void ShowSharingModal()
    {
        Console.WriteLine("Everyplay: ShowSharingModal");
    }

    public static void SetMetadata(string key, object val)
    {
        Console.WriteLine("Everyplay: SetMetadata " + key + "=" + val);
    }
}

// Holds the recorder's thumbnails; with no recorder there are none.
public class EveryplayThumbnailPool : MonoBehaviour
{
    public int availableThumbnailCount { get; private set; }
    public Texture2D[] thumbnailTextures { get; private set; } = new Texture2D[0];
}
