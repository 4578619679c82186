using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Player-facing texts by key, read once from StreamingAssets/Localization.txt (one "#KEY&lt;TAB&gt;text"
/// a line).
/// </summary>
public static class Localized
{
    static Dictionary<string, string> _texts;

    /// <summary>
    /// An unknown key is returned as it is, with a warning.
    /// </summary>
    public static string Text(string key, string color)
    {
        if (_texts == null)
        {
            _texts = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Localization.txt")))
            {
                string[] fields = line.Split('\t');
                if (fields.Length >= 2)
                    _texts[fields[0].Trim()] = fields[1].TrimEnd('\r');
            }
        }

        string text;
        if (!_texts.TryGetValue(key, out text))
        {
            Debug.LogWarning("Unknown localization key " + key);
            return key;
        }
        return "<color=" + color + ">" + text + "</color>";
    }
}
