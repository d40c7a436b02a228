/*
 * Keeps the player's saved progress as one shared instance: completed levels, volume settings and
 * one-time actions, all stored as XML through SaveLoadManager. The first access to Instance reads
 * the saved state, or falls back to a fresh object if nothing was loaded. The current level and
 * star total are cached in fields where zero marks them as stale. AddOrUpdateLevelProgress clears
 * those caches, while RegisterAction and ResetTheGame save at once.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
/// <summary>
/// Game progress. Class is serialiazable and contains all the informations about player progress.
/// </summary>
public class GameProgress{

    private int currentLevel;
    private int currentStarsNumber;
    private GameProgress(){
        ExecutedActions = new Dictionary<String, bool>();
        CompletedLevels = new List<LevelProgress>();
    }

    private static object lockObject = new System.Object();

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <value>The current level.</value>
    [XmlIgnore]
    public int CurrentLevel
    {
        get
        {

            // Zero doubles as unset. The value is the highest completed level number plus one:
            // completed levels 1, 2 and 5 give 6, and none gives 1.
            if (currentLevel == 0) // value not set
            {
                currentLevel = 0;
                foreach (var levelProg in CompletedLevels)
                    if (levelProg.IsCompleted && levelProg.LevelNumber > currentLevel) currentLevel = levelProg.LevelNumber;

                currentLevel++;
            }
            return currentLevel;
        }
    }

    [XmlIgnore]
    public int CurrentStarsNumber
    {
        get
        {
            // A true total of zero is recomputed on every read, because zero is also the unset
            // marker.
            if (currentStarsNumber == 0)
            {
                var starsCount = 0;
                foreach (var levelProg in CompletedLevels)
                {
                    if (levelProg.IsCompleted) starsCount += levelProg.NumberOfStars;
                }
                currentStarsNumber = starsCount;
            }
            return currentStarsNumber;
        }
    }

    private static GameProgress gameProgressInstance; // singleton instance
    [XmlIgnore]
    public static GameProgress Instance{
        get{
            if(gameProgressInstance == null) {
                lock(lockObject){
                    // Checked again inside the lock so that two threads passing the outer test
                    // together do not both load the state.
                    if (gameProgressInstance == null)
                    {
                        SaveLoadManager.ReadState();
                        gameProgressInstance = SaveLoadManager.Instance.GameProgress;
                        if (gameProgressInstance == null)
                        {
                            gameProgressInstance = new GameProgress();
                            SaveLoadManager.Instance.GameProgress = gameProgressInstance;
                        }
                        else
                        {
                            gameProgressInstance.OnDeserialization();
                        }
                    }
                }
            }
            return gameProgressInstance;
        }
    }

    public void ReloadCurrentLevelNumber()
    {
        currentLevel = 0;
    }

    /// <summary>
    /// Gets the level progress.
    /// </summary>
    /// <returns>The level progress.</returns>
    /// <param name="levelNumber">Level number.</param>
    public LevelProgress GetLevelProgress(int levelNumber){
        foreach(var levelProg in CompletedLevels)
            if (levelProg.LevelNumber == levelNumber) return levelProg;
        return null;
    }

    public void AddOrUpdateLevelProgress(int levelNumber, LevelProgress levelProgress)
    {
        // The list position is taken as level number minus one. With three entries, level 2
        // replaces index 1 and level 4 is appended, so levels must arrive in order for positions
        // to match.
        if (CompletedLevels.Count > levelNumber - 1)
            CompletedLevels[levelNumber - 1] = levelProgress;
        else
            CompletedLevels.Add(levelProgress);
        currentLevel = 0;
        currentStarsNumber = 0;

    }

    /// <summary>
    /// These XML names define the save format; if they are renamed, existing saves no longer fill
    /// these fields.
    /// </summary>
    [XmlArray("cls")]
    [XmlArrayItem("cl")]
    public List<LevelProgress> CompletedLevels;
    [XmlElement("mc")]
    public float MusicVolume;
    [XmlElement("ev")]
    public float EffectsVolume;
    [XmlElement("mto")]
    public bool MusicTurnedOff;

    private void OnDeserialization()
    {
    }

    [XmlIgnore]
    public Dictionary<String, bool> ExecutedActions { get; set; } // key is  a uniqe string for the action name, and a value for fact if it was already execited runtime
    [XmlElement("eas")]
    public DictionarySerializer<bool> ExecutedActionsSerializable
    {
        // Builds a new wrapper on each read, so serialization always sees the current dictionary.
        get { return new DictionarySerializer<bool>(ExecutedActions); }
        set { ExecutedActions = value.dictionary; }
    }

    public void RegisterAction(String uniqueName)
    {
        ExecutedActions[uniqueName] = true;
        SaveLoadManager.SaveState();
    }

    public bool IsActionHappended(String uniqueName)
    {
        if (ExecutedActions.ContainsKey(uniqueName) && ExecutedActions[uniqueName]) return true;
        return false;
    }

    public void ResetTheGame()
    {
        lock (lockObject)
        {
            // Objects still holding the old instance keep its data; only later reads of Instance
            // see the reset.
            gameProgressInstance = new GameProgress();
            SaveLoadManager.Instance.GameProgress = gameProgressInstance;
            SaveLoadManager.SaveState();
        }
    }
}
