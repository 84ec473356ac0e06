using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Looks up the game's texts from Resources/Strings.json; an unknown key comes back as itself.
/// </summary>
public class Localizer
{
    public static readonly Localizer Singleton = new Localizer();

    private readonly Dictionary<string, string> strings;

    private Localizer()
    {
        strings = JsonSerializer.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>("Strings").text);
    }

    public string GetString(string key)
    {
        string value;
        return strings.TryGetValue(key, out value) ? value : key;
    }
}
