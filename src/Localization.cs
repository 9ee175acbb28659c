using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, from Resources/localization.txt: a header "key", then a column per language (named as in
/// SystemLanguage), tab-separated. A text missing in default_language falls back to English; a missing key shows as is.
/// </summary>
public static class Localization
{
    public static SystemLanguage default_language = SystemLanguage.English;
    private static Dictionary<string, string[]> texts;
    private static List<string> languages;

    public static string get(string key)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string[]>();
            string[] lines = Resources.Load<TextAsset>("localization").text.Replace("\r", "").Split('\n');
            languages = new List<string>(lines[0].Split('\t'));
            for (int i = 1; i < lines.Length; i++)
            {
                string[] row = lines[i].Replace("\\n", "\n").Split('\t');
                texts[row[0]] = row;
            }
        }
        string[] found;
        if (!texts.TryGetValue(key, out found))
            return key;
        int column = languages.IndexOf(default_language.ToString());
        return column > 0 && column < found.Length && found[column] != "" ? found[column] : found[languages.IndexOf("English")];
    }
}
