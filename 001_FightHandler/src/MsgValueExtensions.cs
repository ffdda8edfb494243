/*
 * Converts message values (strings, boxed numbers or nested dictionaries) into numbers, flags and
 * tables. All number readers go through Text, which renders formattable values with the invariant
 * culture, so a boxed 1.5 becomes "1.5" on any device locale. Integer readers try an exact integer
 * parse first and fall back to a double parse. ToInt and ToFloat narrow the long and double
 * readers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Message values are strings or nested tables as MsgFormat parses them; these read them as numbers,
/// flags and tables. An empty value reads as 0 / false.
/// </summary>
public static class MsgValueExtensions
{
    /// <summary>
    /// Null becomes the empty string, so the callers' empty-text check also covers a null value.
    /// </summary>
    static string Text(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        IFormattable formattable = value as IFormattable;
        return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }

    public static int ToInt(this object value)
    {
        // The long result is cast down, so fractional text also works: "2.9" fails the integer
        // parse in ToLong, parses as the double 2.9, and becomes 2.
        return (int)value.ToLong();
    }

    public static int ToInt(this Dictionary<string, object> msg, string key)
    {
        // Indexes the dictionary directly, so a key that is not present throws
        // KeyNotFoundException instead of reading as 0.
        return msg[key].ToInt();
    }

    public static long ToLong(this object value)
    {
        string text = Text(value);
        if (text.Length == 0)
        {
            return 0;
        }
        long result;
        // The integer parse keeps large values exact, which a round trip through double would not.
        if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        // Decimal or exponent text is read as a double and truncated toward zero, so "-2.7" gives
        // -2 and "1e3" gives 1000. Text that is not a number throws FormatException.
        return (long)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public static ulong ToULong(this object value)
    {
        string text = Text(value);
        if (text.Length == 0)
        {
            return 0;
        }
        ulong result;
        if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        // Same fallback as ToLong: "3e2" reads as 300.
        return (ulong)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public static double ToDouble(this object value)
    {
        string text = Text(value);
        return text.Length == 0 ? 0 : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public static float ToFloat(this object value)
    {
        return (float)value.ToDouble();
    }

    /// <summary>
    /// "true"/"false" (as ReplaceMsgKeys writes B fields and bool.ToString does) or a number, non-zero
    /// being true.
    /// </summary>
    public static bool ToBool(this object value)
    {
        if (value is bool)
        {
            return (bool)value;
        }
        string text = Text(value);
        bool result;
        // bool.TryParse ignores case, so "True" also matches. Any other text is treated as a
        // number: "0.4" truncates to 0 and reads false, "2.5" reads true, and non-numeric text
        // throws.
        if (bool.TryParse(text, out result))
        {
            return result;
        }
        return value.ToLong() != 0;
    }

    public static Dictionary<string, object> ToMsg(this object value)
    {
        // Any value that is not a Dictionary<string, object>, a plain string included, yields
        // null.
        return value as Dictionary<string, object>;
    }
}
