using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Texts of the current language. Each language has a table in Resources/Localization/&lt;language&gt;
/// (a JSON object: key -> text); a key the table lacks is shown as it is, so English needs no table.
/// The chosen language is kept by the callers in Persistence "LocalLanguague".
/// </summary>
public static class DDayLocalization
{
    private const string English = "en-US";
    private const string Chinese = "zh-CN";
    private const string TablePath = "Localization/";

    private static readonly object Gate = new object();
    private static string _language;
    private static Dictionary<string, string> _table;

    public static string GetLanguage()
    {
        lock (Gate)
        {
            EnsureLoaded();
            return _language;
        }
    }

    public static void SetLanguage(string language)
    {
        lock (Gate)
        {
            Load(language);
        }
    }

    public static string GetString(this string key)
    {
        if (key == null)
        {
            return null;
        }
        lock (Gate)
        {
            EnsureLoaded();
            string text;
            return _table.TryGetValue(key, out text) ? text : key;
        }
    }

    private static void EnsureLoaded()
    {
        if (_language == null)
        {
            Load(Persistence.ExistKey(Constants.LocalLanguague) ? Persistence.Get<string>(Constants.LocalLanguague) : DefaultLanguage());
        }
    }

    private static void Load(string language)
    {
        var asset = Resources.Load<TextAsset>(TablePath + language);
        _table = asset == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
        if (_table == null)
        {
            _table = new Dictionary<string, string>();
        }
        _language = language;
    }

    private static string DefaultLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return Chinese;
            default:
                return English;
        }
    }
}
