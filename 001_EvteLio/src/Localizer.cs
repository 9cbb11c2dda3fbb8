using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts shown to the player, looked up by key. Each language has one strings file under
/// Resources/Localization/&lt;LANGUAGE&gt;.txt with one "KEY=Text" entry per line; "\n" in a text
/// stands for a line break, and lines starting with # are comments. The file is read on the first
/// lookup after the language changed. A key without a text comes back unchanged, so a missing text
/// shows up on screen as its key.
/// </summary>
public static class Localizer
{
    private const string ResourceFolder = "Localization/";

    private static string language;
    private static Dictionary<string, string> texts;

    /// <summary>
    /// Locale code of the loaded texts; the player's preferred language unless SetLanguage chose
    /// another one.
    /// </summary>
    public static string Language
    {
        get
        {
            if (language == null)
            {
                language = SystemSettings.Instance.PreferredLanguage;
            }
            return language;
        }
    }

    public static void SetLanguage(string newLanguage)
    {
        language = newLanguage;
        texts = null;
    }

    /// <summary>
    /// Drops the loaded texts, so the next lookup reads them again in the preferred language.
    /// </summary>
    public static void InvalidateTexts()
    {
        language = null;
        texts = null;
    }

    public static bool ContainsKey(string key)
    {
        return key != null && Texts.ContainsKey(key);
    }

    public static string GetText(string key)
    {
        string text;
        if (key != null && Texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    /// <summary>
    /// The text for this key, e.g. "MENU_TEXT_MP_LOG_USERKICKED".GetLocalizedString().
    /// </summary>
    public static string GetLocalizedString(this string key)
    {
        return GetText(key);
    }

    private static Dictionary<string, string> Texts
    {
        get
        {
            if (texts == null)
            {
                texts = Load(Language);
            }
            return texts;
        }
    }

    private static Dictionary<string, string> Load(string locale)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        TextAsset asset = Resources.Load(ResourceFolder + locale) as TextAsset;
        if (asset == null)
        {
            Debug.LogError("Localization file not found: " + ResourceFolder + locale);
            return result;
        }

        foreach (string rawLine in asset.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            int separator = line.IndexOf('=');
            if (line.StartsWith("#") || separator <= 0)
            {
                continue;
            }
            string key = line.Substring(0, separator).Trim();
            result[key] = line.Substring(separator + 1).Replace("\\n", "\n");
        }
        return result;
    }
}
