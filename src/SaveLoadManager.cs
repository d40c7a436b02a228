using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps the player's GameProgress and reads or writes it as XML in the persistent data folder.
/// </summary>
public class SaveLoadManager
{
    private const string FILE_NAME = "GameProgress.xml";

    private static readonly SaveLoadManager instance = new SaveLoadManager();
    public static SaveLoadManager Instance
    {
        get
        {
            return instance;
        }
    }

    public GameProgress GameProgress { get; set; }

    private static string FilePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, FILE_NAME);
        }
    }

    /// <summary>
    /// With no saved file, GameProgress becomes null.
    /// </summary>
    public static void ReadState()
    {
        if (!File.Exists(FilePath))
        {
            Instance.GameProgress = null;
            return;
        }
        using (var stream = File.OpenRead(FilePath))
        {
            Instance.GameProgress = (GameProgress)new XmlSerializer(typeof(GameProgress)).Deserialize(stream);
        }
    }

    public static void SaveState()
    {
        using (var stream = File.Create(FilePath))
        {
            new XmlSerializer(typeof(GameProgress)).Serialize(stream, Instance.GameProgress);
        }
    }
}
