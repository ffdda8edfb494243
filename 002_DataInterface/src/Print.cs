/*
 * Turns any arguments into one log line for Unity's console. P and E join the dumped arguments
 * with spaces, while Pf and Ef dump each argument first and then fill the string.Format
 * placeholders. Dump walks dictionaries and lists recursively, so nested server messages print as
 * {key=value, ...} and [a, b].
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Debug output: P/Pf log, E/Ef log errors. P and E join their arguments with spaces, the f forms
/// format them; dictionaries and lists (such as server messages) are written out in full.
/// </summary>
public static class Print
{
    public static void P(params object[] args)
    {
        Debug.Log(Join(args));
    }

    public static void Pf(string format, params object[] args)
    {
        Debug.Log(Format(format, args));
    }

    public static void E(params object[] args)
    {
        Debug.LogError(Join(args));
    }

    public static void Ef(string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    static string Format(string format, object[] args)
    {
        // With no arguments the format string is returned as it is, so braces in a plain message
        // are never parsed by string.Format.
        if (args == null || args.Length == 0)
        {
            return format;
        }
        object[] texts = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            texts[i] = Dump(args[i]);
        }
        return string.Format(format, texts);
    }

    static string Join(object[] args)
    {
        // P(null) passes a null array rather than one null argument, and logs "null".
        if (args == null)
        {
            return "null";
        }
        // Example: P("hp", 5, null) logs "hp 5 null".
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < args.Length; i++)
        {
            if (i > 0)
            {
                sb.Append(' ');
            }
            sb.Append(Dump(args[i]));
        }
        return sb.ToString();
    }

    static string Dump(object value)
    {
        StringBuilder sb = new StringBuilder();
        Dump(value, sb);
        return sb.ToString();
    }

    static void Dump(object value, StringBuilder sb)
    {
        if (value == null)
        {
            sb.Append("null");
        }
        else if (value is string)
        {
            sb.Append((string)value);
        }
        else if (value is IDictionary)
        {
            // Example: a dictionary holding a=1 and b=[2, 3] prints as {a=1, b=[2, 3]}. Keys are
            // printed with their own ToString; only values are dumped.
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                sb.Append(first ? "" : ", ").Append(entry.Key).Append('=');
                Dump(entry.Value, sb);
                first = false;
            }
            sb.Append('}');
        }
        else if (value is IList)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in (IList)value)
            {
                sb.Append(first ? "" : ", ");
                Dump(item, sb);
                first = false;
            }
            sb.Append(']');
        }
        else
        {
            // Anything else goes through StringBuilder.Append(object), which uses its ToString.
            sb.Append(value);
        }
    }
}
