// Stand-in for the PlayerPrefsX helper (arrays in Unity's PlayerPrefs): each array is kept in
// UnityEngine.PlayerPrefs under its own key, as JSON text, so deleting the key clears it.
using System.Text.Json;

/// <summary>
/// Int and string arrays stored in PlayerPrefs.
/// </summary>
public static class PlayerPrefsX
{
    /// <summary>
    /// The stored ints in order; empty when the key is missing.
    /// </summary>
    public static int[] GetIntArray(string key)
    {
        return Get<int>(key);
    }

    public static void SetIntArray(string key, int[] intArray)
    {
        UnityEngine.PlayerPrefs.SetString(key, JsonSerializer.Serialize(intArray));
    }

    /// <summary>
    /// The stored strings in order; empty when the key is missing.
    /// </summary>
    public static string[] GetStringArray(string key)
    {
        return Get<string>(key);
    }

    public static void SetStringArray(string key, string[] stringArray)
    {
        UnityEngine.PlayerPrefs.SetString(key, JsonSerializer.Serialize(stringArray));
    }

    static T[] Get<T>(string key)
    {
        string text = UnityEngine.PlayerPrefs.GetString(key, "");
        return text.Length == 0 ? new T[0] : JsonSerializer.Deserialize<T[]>(text);
    }
}
