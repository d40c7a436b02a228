using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "x multiplier" text shown on the map after a big capture; it lives as long as its clip.
/// </summary>
public class ScoreConversionBehavior : MonoBehaviour
{
    public Text TextObject;

    /// <summary>
    /// Called by the clip's end event.
    /// </summary>
    public void AnimationFinished()
    {
        Destroy(gameObject);
    }
}
