/*
 * Implements IDFGetResource by forwarding resource loads to ResourceManager.Instance and string
 * lookups by key to StrDict.
 */
using System;
using UnityEngine;

public class dfGetResourceImpl : IDFGetResource
{
    public dfGetResourceImpl()
    {
    }

    public UnityEngine.Object LoadResourceAtPath(string path)
    {
        return ResourceManager.Instance.LoadResource(path);
    }

    public string GetStr(string key)
    {
        return StrDict.GetStr(key);
    }



    public void ShowInputTextView(dfTextbox control)
    {
    }

}
