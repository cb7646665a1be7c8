// Stands in for the PlayerPrefsX helper: string and int arrays kept as JSON strings in PlayerPrefs.
using Newtonsoft.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(intArray));
    }

    public static int[] GetIntArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? JsonConvert.DeserializeObject<int[]>(PlayerPrefs.GetString(key)) : new int[0];
    }

    public static void SetStringArray(string key, string[] stringArray)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(stringArray));
    }

    public static string[] GetStringArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? JsonConvert.DeserializeObject<string[]>(PlayerPrefs.GetString(key)) : new string[0];
    }

    // A missing key gives defaultSize copies of defaultValue.
    public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return GetStringArray(key);
        }
        string[] a = new string[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            a[i] = defaultValue;
        }
        return a;
    }
}
