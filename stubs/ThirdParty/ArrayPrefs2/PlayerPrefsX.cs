// Stand-in for ArrayPrefs2 (PlayerPrefsX): bools and int arrays kept in UnityEngine.PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }

    public static bool GetBool(string name)
    {
        return PlayerPrefs.GetInt(name) == 1;
    }

    /// <summary>Stores the array as a comma-separated string.</summary>
    public static bool SetIntArray(string key, int[] intArray)
    {
        // ArrayPrefs2 itself packs the ints into a Base64 string, so keys written by this stub are
        // not readable by the real library.
        PlayerPrefs.SetString(key, string.Join(",", intArray));
        return true;
    }

    /// <summary>The stored array, or an empty array when the key is missing.</summary>
    public static int[] GetIntArray(string key)
    {
        string stored = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(stored))
        {
            return new int[0];
        }

        string[] parts = stored.Split(',');
        int[] intArray = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            intArray[i] = int.Parse(parts[i]);
        }
        return intArray;
    }
}
