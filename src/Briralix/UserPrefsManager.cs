/*
 * Reads and writes Unity PlayerPrefs values. Each enum-key overload turns the key into its member
 * name with ToString and hands it to the string-key form. Booleans are stored as the ints 1 and 0.
 * A setter calls PlayerPrefs.Save only when save is true; otherwise the write stays pending until
 * Unity saves.
 */
using System;
using UnityEngine;

namespace Briralix
{
    public static class UserPrefsManager
    {
        public static bool GetBoolean(Enum key, bool defaultValue = false)
        {
            // The key is the enum member's name, so renaming a member leaves its stored value
            // under the old name.
            return GetBoolean(key.ToString(), defaultValue);
        }

        public static bool GetBoolean(string key, bool defaultValue = false)
        {
            // Only a stored 1 reads as true, so a stored 2 reads false. For a missing key the
            // default is turned into 1 or 0 first, so it comes back unchanged.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBoolean(Enum key, bool value, bool save = false)
        {
            SetInt(key.ToString(), value ? 1 : 0, save);
        }

        public static int GetInt(Enum key, int defaultValue = 0)
        {
            return GetInt(key.ToString(), defaultValue);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(Enum key, int value, bool save = false)
        {
            SetInt(key.ToString(), value, save);
        }

        public static void SetInt(string key, int value, bool save = false)
        {
            PlayerPrefs.SetInt(key, value);
            // PlayerPrefs.Save writes every pending preference, not only this key.
            if (save) PlayerPrefs.Save();
        }

        public static string GetString(Enum key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key.ToString(), defaultValue);
        }

        public static void SetString(Enum key, string value, bool save = false)
        {
            PlayerPrefs.SetString(key.ToString(), value);
            if (save) PlayerPrefs.Save();
        }
    }
}
