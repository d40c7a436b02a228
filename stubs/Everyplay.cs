// Stand-in for the Everyplay gameplay recorder SDK: this machine has no recorder, so it keeps only
// the recording state and metadata it is given, and prints when its sharing window is asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    // Host-facing: whether a recorder is there (none on this machine).
    public static bool RecordingSupported = false;

    private static bool recording;
    private static bool paused;
    private static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static bool IsRecordingSupported()
    {
        return RecordingSupported;
    }

    public static void StartRecording()
    {
        recording = RecordingSupported;
        paused = false;
    }

    public static void StopRecording()
    {
        recording = false;
        paused = false;
    }

    public static bool IsRecording()
    {
        return recording;
    }

    public static void PauseRecording()
    {
        paused = recording;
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
        metadata[key] = val;
    }
}

// Holds the recorder's thumbnails; with no recorder there are none.
public class EveryplayThumbnailPool : MonoBehaviour
{
    public int availableThumbnailCount { get; private set; }
    public Texture2D[] thumbnailTextures { get; private set; } = new Texture2D[0];
}

namespace EveryplaySamples
{
    // The scripts import this namespace; nothing in it is used.
    internal static class SamplesNamespace
    {
    }
}
