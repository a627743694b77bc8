using System;
using System.Globalization;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// PlayerPrefs by GamePrefs key (the enum name) or by a key of its own. Values are stored as
    /// int or string; a bool as the int 1 or 0. Each Save writes the prefs to disk.
    /// </summary>
    public static class PlayerPrefsHelper
    {
        public static void Save(GamePrefs pref, object value)
        {
            Save(pref.ToString(), value);
        }

        public static void Save(string key, object value)
        {
            switch (value)
            {
                case bool boolValue:
                    PlayerPrefs.SetInt(key, boolValue ? 1 : 0);
                    break;
                case int intValue:
                    PlayerPrefs.SetInt(key, intValue);
                    break;
                default:
                    PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
            PlayerPrefs.Save();
        }

        public static string GetString(GamePrefs pref)
        {
            return PlayerPrefs.GetString(pref.ToString(), string.Empty);
        }

        public static bool GetBool(GamePrefs pref, bool defaultValue)
        {
            return PlayerPrefs.GetInt(pref.ToString(), defaultValue ? 1 : 0) != 0;
        }

        public static int GetInt(GamePrefs pref, int defaultValue)
        {
            return GetInt(pref.ToString(), defaultValue);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
    }
}
