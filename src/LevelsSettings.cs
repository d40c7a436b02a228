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

        // Remembered before muting, so switching audio back on restores it even when the window
        // opens muted. The listener is already silent when audio was muted on an earlier visit of
        // this scene; full volume is restored then.
        previousVolume = AudioListener.volume > 0 ? AudioListener.volume : 1;
        if (GameProgress.Instance.MusicTurnedOff)
        {
            audioToggle.isOn = false;
            AudioListener.volume = 0;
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
