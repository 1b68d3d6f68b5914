using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Local key/value store: each value is kept as JSON in PlayerPrefs under its key.
/// </summary>
public static class Persistence
{
    public static T Get<T>(string key)
    {
        string json = PlayerPrefs.GetString(key, null);
        if (string.IsNullOrEmpty(json))
        {
            // a string never saved reads as PlayerPrefs.GetString reads it: empty
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }
        return JsonConvert.DeserializeObject<T>(json);
    }

    public static void Save(string key, object value)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
    }

    public static bool ExistKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void RemoveKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
