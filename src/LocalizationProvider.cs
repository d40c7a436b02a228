using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// English strings from Resources/Localization/English, one key=value a line, read once.
/// </summary>
public static class LocalizationProvider
{
    private static Dictionary<string, string> strings;

    public static string GetString(string key)
    {
        return GetString(key, null);
    }

    /// <summary>
    /// An unknown key gives the text's own text, or the key itself when there is no text.
    /// </summary>
    public static string GetString(string key, Text text)
    {
        if (strings == null)
        {
            strings = ReadStrings();
        }
        string value;
        if (strings.TryGetValue(key, out value))
        {
            return value;
        }
        return text != null ? text.text : key;
    }

    private static Dictionary<string, string> ReadStrings()
    {
        var result = new Dictionary<string, string>();
        var asset = Resources.Load<TextAsset>("Localization/English");
        foreach (var line in asset.text.Split('\n'))
        {
            var separator = line.IndexOf('=');
            if (separator <= 0)
            {
                continue;
            }
            result[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
        }
        return result;
    }
}
