/*
 * Replaces the attached Text's content at start with the localized string for KeyName.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour
{
    public string KeyName;

    private void Start()
    {
        Text text = GetComponent<Text>();
        text.text = LocalizationProvider.GetString(KeyName, text);
    }
}
