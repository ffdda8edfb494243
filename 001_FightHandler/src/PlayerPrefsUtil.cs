/*
 * Wraps Unity PlayerPrefs behind an enum of keys, mapping each enum value to a stored key string
 * and storing every value as a string with a four-character type prefix. The static constructor
 * checks the mapping once: it logs enum values without a stored key and gives distinct names to
 * stored keys that repeat. The SetValue overloads choose the prefix from the argument's type, and
 * GetValue reads the prefix back to decide how to convert the rest of the string.
 */
using System.Collections.Generic;
using UnityEngine;

// class PlayerPrefs key
// player_pref 中所有 key 不要在其他地方用
public static class PlayerPrefsUtil
{
    private static Dictionary<ePlayerPrefsKeys, string> _keyDict = new Dictionary<ePlayerPrefsKeys, string>()
    {
        {ePlayerPrefsKeys.UserAgreement, "UserAgreement"},
    };

    static PlayerPrefsUtil()
    {
        // Unmapped enum values only produce a log here; SetValue and GetValue later log and refuse
        // them.
        foreach(ePlayerPrefsKeys outerKey in System.Enum.GetValues(typeof(ePlayerPrefsKeys)))
        {
            if(!_keyDict.ContainsKey(outerKey))
            {
                Print.Ef("PlayerPrefsUtil inner key not defined: outer key={0}", outerKey);
            }
        }

        Dictionary<string, int> innerKeys = new Dictionary<string, int>();
        // The mapping is copied first because _keyDict is rewritten inside the loop, and changing
        // a dictionary while enumerating it throws.
        Dictionary<ePlayerPrefsKeys, string> newKeys = new Dictionary<ePlayerPrefsKeys, string>();
        foreach(KeyValuePair<ePlayerPrefsKeys, string> pair in _keyDict)
        {
            newKeys[pair.Key] = pair.Value;
        }
        foreach(KeyValuePair<ePlayerPrefsKeys, string> pair in newKeys)
        {
            string innerKey = pair.Value;
            if(!innerKeys.ContainsKey(innerKey))
            {
                innerKeys[innerKey] = 1;
            }
            else
            {
                // Example: two enum values both stored as "Foo". The first claims "Foo", the
                // second tries "Foo_2", finds it free and is remapped to it. If no suffix below
                // 1000 were free, the mapping would be removed instead.
                string newInnerKey = null;
                int i = innerKeys[innerKey] + 1;
                int iMax = 1000;
                for(; i < iMax; i++)
                {
                    newInnerKey = string.Format("{0}_{1}", innerKey, i);
                    if(!innerKeys.ContainsKey(newInnerKey))
                    {
                        break;
                    }
                }

                if(i >= iMax)
                {
                    newInnerKey = null;
                    _keyDict.Remove(pair.Key);
                }
                else
                { 
                    _keyDict[pair.Key] = newInnerKey;
                }

                Print.Ef("PlayerPrefsUtil duplicate key={0}, {1}, {2}", pair.Key, pair.Value, newInnerKey);
            }
        }

        if (innerKeys.Count == 0)
        {
            Print.P("PlayerPrefsUtil Init Done");
        }
    }

    /// <summary>
    /// Calling this forces the static constructor, and so the key checks, to run at a moment the
    /// caller chooses.
    /// </summary>
    public static void Init()
    {
        // just execute static constructor
    }

    private static void SetValue(ePlayerPrefsKeys key, object value, string fmt)
    {
        if (!_keyDict.ContainsKey(key))
        {
            Print.Ef("PlayerPrefsUtil SetValue error, key not defined: {0}, {1}, {2}", key, value, fmt);
            return;
        }

        string innerKey = _keyDict[key];
        // With fmt "bol_{0}" and value true, the stored string is "bol_True".
        string innerValue = string.Format(fmt, value);
        PlayerPrefs.SetString(innerKey, innerValue);
    }

    public static void SetValue(ePlayerPrefsKeys key, long value)
    {
        SetValue(key, value, "lon_{0}");
    }
    public static void SetValue(ePlayerPrefsKeys key, ulong value)
    {
        SetValue(key, value, "uln_{0}");
    }
    public static void SetValue(ePlayerPrefsKeys key, double value)
    {
        SetValue(key, value, "dou_{0}");
    }
    public static void SetValue(ePlayerPrefsKeys key, string value)
    {
        SetValue(key, value, "str_{0}");
    }
    public static void SetValue(ePlayerPrefsKeys key, bool value)
    {
        SetValue(key, value, "bol_{0}");
    }

    /// <summary>
    /// Returns a boxed value whose type comes from the stored prefix, not from the caller. A "dou_"
    /// value comes back as a double.
    /// </summary>
    public static object GetValue(ePlayerPrefsKeys key, object defaultValue = null)
    {
        if (!_keyDict.ContainsKey(key))
        {
            Print.Ef("PlayerPrefsUtil GetValue error, key not defined: {0}, {1}", key, defaultValue);
            return defaultValue;
        }

        string innerKey = _keyDict[key];

        if (!PlayerPrefs.HasKey(innerKey))
        {
            return defaultValue;
        }

        string value = PlayerPrefs.GetString(innerKey);
        // Values written through SetValue always begin with one of these four-character prefixes;
        // any other prefix logs and returns the default.
        switch (value.Substring(0, 4))
        {
            case "lon_":
                return value.Substring(4).ToLong();
            case "uln_":
                return value.Substring(4).ToULong();
            case "dou_":
                double dou;
                // A stored double that fails to parse yields 0, not the default value.
                return double.TryParse(value.Substring(4), out dou) ? dou : 0d;
            case "str_":
                return value.Substring(4);
            case "bol_":
                return value.Substring(4).ToBool();
            default:
                Print.Ef("PlayerPrefsUtil GetValue type error key={0}", key);
                return defaultValue;
        }
    }
}
