using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings window on the map: master mute plus the music and effect volume sliders.
/// </summary>
public class LevelsSettings : MonoBehaviour, IUniqueName
{
    private Canvas canvas;
    private float previousVolume;

    public Toggle audioToggle;
    public Slider musicSlider;
    public Slider effectsSlider;

    private void Start()
    {
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;

        // Turned off at startup leaves previousVolume at 0, so switching audio back on restores 0
        // until volume changes.
        if (GameProgress.Instance.MusicTurnedOff)
        {
            audioToggle.isOn = false;
            AudioListener.volume = 0;
        }
        else
        {
            // Remembered so unmuting restores the level used before muting.
            previousVolume = AudioListener.volume;
        }

        musicSlider.value = GameProgress.Instance.MusicVolume;
        effectsSlider.value = GameProgress.Instance.EffectsVolume;
    }

    public void PlayIntro()
    {
        Application.LoadLevel("StoryScene");
    }

    public string UniqueName
    {
        get
        {
            return "LS";
        }
    }

    public Canvas WindowCanvas
    {
        get
        {
            return canvas;
        }
    }

    public void ToggleAudio()
    {
        // Only the master AudioListener volume is changed; the slider values are untouched.
        if (audioToggle.isOn)
        {
            AudioListener.volume = previousVolume;
            GameProgress.Instance.MusicTurnedOff = false;
        }
        else
        {
            previousVolume = AudioListener.volume;
            AudioListener.volume = 0;
            GameProgress.Instance.MusicTurnedOff = true;
        }
    }

    public void Save()
    {
        // Changes are persisted only when Save is called.
        SaveLoadManager.SaveState();
    }
}
