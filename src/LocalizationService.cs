using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Texts by key from the strings table in Resources; an unknown key comes back as it is.
/// </summary>
public class LocalizationService : ISSingleton<LocalizationService>
{
    [SerializeField] private string tablePath = "Localization";

    private Dictionary<string, string> texts;

    public string GetTextByKey(string key)
    {
        if (texts == null)
        {
            texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>(tablePath).text);
        }

        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
