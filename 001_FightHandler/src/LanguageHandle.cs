/*
 * Logs the hierarchy path of a dfControl whose measured text width is larger than the control's
 * width, walking up the parents until just past the first ancestor whose name ends in (Clone).
 */
using System;
using UnityEngine;

public class LanguageHandle
{

    public static float EachCharWidth(char cr, float fontSize, PlatformType platType)
    {
        switch (platType)
        {
            
        }

        Debug.LogError("Can't find target's platform");
        return 0;
    }

    public static void RecordPrefabPath(string text, float fontSize, dfControl con)
    {
        float totalWidth = 0;
        var chars = text.ToCharArray();

        for (int i = 0, length = chars.Length; i < length; i++)
        {
        }

        if (totalWidth > con.Width)
        {
            // Each name is stored reversed, and the whole string is reversed at the end so it
            // reads from root to leaf: Label under Panel under Win(Clone) gives
            // /Win(Clone)/Panel/Label. The direct parent is always added, and the (Clone) check
            // starts at the grandparent.
            var path = string.Empty + Reverse(con.gameObject.name) + "/";
            var trans = con.transform.parent;
            while (trans != null)
            {
                path += Reverse(trans.name) + "/";

                trans = trans.transform.parent;
                if (trans != null && trans.name.EndsWith("(Clone)"))
                {
                    path += Reverse(trans.name) + "/";
                    break;
                }
            }

            path = Reverse(path) + string.Empty;

            Debug.Log("这里大小不适配：" + path);
        }
    }

    static string Reverse(string input)
    {
        var charArray = input.ToCharArray();
        System.Array.Reverse(charArray);
        return new string(charArray);
    }
}
