// Stand-in for PlayerPrefsX (int arrays in PlayerPrefs): the array is kept as one string under the
// same key, so that the cloud save can copy it with GetString and SetString.
using System;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX {
    public static int[] GetIntArray(string key) {
        string s = PlayerPrefs.GetString(key);
        return s.Length == 0 ? new int[0] : s.Split(',').Select(int.Parse).ToArray();
    }
    public static bool SetIntArray(string key, int[] values) {
        PlayerPrefs.SetString(key, string.Join(",", values));
        return true;
    }
}
