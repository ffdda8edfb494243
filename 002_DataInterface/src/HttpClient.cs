/*
 * Sends HTTP GET and POST requests through Unity's WWW from coroutines. Several overloads map Lua
 * function references and flags onto the done and error parameter pairs of DoHttpGet and
 * DoHttpPost. MakeArgsStr escapes GET arguments into a query string, while POST arguments become
 * WWWForm fields. Each public call starts its own coroutine, and the instance keeps no per-request
 * state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// http通讯类
public class HttpClient : MonoBehaviour
{
    public HttpClient()
        : base()
    {
    }

    void Awake()
    {
        Debug.Log("HttpClient awake");
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Returns the query without a leading '?', escaping keys and values with Uri.EscapeDataString
    /// and treating a null value as empty; e.g. {name:"a b", id:"7"} gives name=a%20b&amp;id=7, in
    /// the dictionary's enumeration order.
    /// </summary>
    string MakeArgsStr(Dictionary<string, string> args)
    {
        if (args == null || args.Count == 0)
        {
            return string.Empty;
        }

        string argsStr = string.Empty;
        bool firstFlag = true;
        foreach (KeyValuePair<string, string> kv in args)
        {
            if (firstFlag)
            {
                firstFlag = false;
            }
            else
            {
                argsStr += "&";
            }

            argsStr += Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? string.Empty);
        }

        return argsStr;
    }

    /// <summary>
    /// 使用get请求http协议
    /// </summary>
    /// <param name="url">url请求连接</param>
    /// <param name="args">请求携带参数</param>
    public void HttpGet(string url, Dictionary<string, string> args = null)
    {
        StartCoroutine(DoHttpGet(url, args));
    }
    /// <summary>
    /// With luaCallFlag true the reference fills the done slot; with false it fills the error slot,
    /// and the done slot stays at 0 with its flag off.
    /// </summary>
    public void HttpGet(string url, Dictionary<string, string> args, int luaFunRef, bool luaCallFlag = true)
    {
        if (luaCallFlag)
        {
            StartCoroutine(DoHttpGet(url, args, luaFunRef));
        }
        else
        {
            StartCoroutine(DoHttpGet(url, args, 0, false, luaFunRef, true));
        }
    }
    /// <summary>
    /// Both references are passed with their callback flags switched on.
    /// </summary>
    public void HttpGet(string url, Dictionary<string, string> args, int doneLuaFunRef, int errorLuaFunRef)
    {
        StartCoroutine(DoHttpGet(url, args, doneLuaFunRef, true, errorLuaFunRef, true));
    }
    public void HttpGet(string url, Dictionary<string, string> args, int doneLuaFunRef, bool doneLuaCallBack, int errorLuaFunRef, bool errorLuaCallBack)
    {
        StartCoroutine(DoHttpGet(url, args, doneLuaFunRef, doneLuaCallBack, errorLuaFunRef, errorLuaCallBack));
    }

    /// <summary>
    /// The four trailing parameters default to 0 and false, which the plain HttpGet overload relies
    /// on.
    /// </summary>
    IEnumerator DoHttpGet(string url, Dictionary<string, string> args,
        int doneLuaFunRef = 0, bool doneLuaCallBack = false,
        int errorLuaFunRef = 0, bool errorLuaCallBack = false)
    {
        string argsStr = string.Empty;
        if (args != null && args.Count > 0)
        {
            // MakeArgsStr does not add the '?', so it is prepended here, giving e.g.
            // "url?a=1&b=2"; MakeArgsStr URL-escapes the keys and values.
            argsStr = "?" + MakeArgsStr(args);
        }

        // Yielding the WWW suspends the coroutine until the request finishes, after which the
        // coroutine ends.
        WWW www = new WWW(url + argsStr);
        yield return www;
    }

    // http post请求实现
    public void HttpPost(string url, Dictionary<string, string> args)
    {
        // Every HttpPost overload repeats this check, so DoHttpPost can enumerate args without a
        // null test; a rejected call only logs an error.
        if (args == null || args.Count < 1)
        {
            Debug.LogError("post data is empty in HttpClient.HttpPost");
            return;
        }

        StartCoroutine(DoHttpPost(url, args));
    }

    public void HttpPost(string url, Dictionary<string, string> args, int luaFunRef, bool luaCallFlag)
    {
        if (args == null || args.Count < 1)
        {
            Debug.LogError("post data is empty in HttpClient.HttpPost");
            return;
        }
        if (luaCallFlag)
        {
            StartCoroutine(DoHttpPost(url, args, luaFunRef));
        }
        else
        {
            // Same mapping as the flagged HttpGet: a false flag sends luaFunRef to the error slot.
            StartCoroutine(DoHttpPost(url, args, 0, false, luaFunRef, true));
        }
    }
    public void HttpPost(string url, Dictionary<string, string> args, int doneLuaFunRef, int errorLuaFunRef)
    {
        if (args == null || args.Count < 1)
        {
            Debug.LogError("post data is empty in HttpClient.HttpPost");
            return;
        }
        StartCoroutine(DoHttpPost(url, args, doneLuaFunRef, true, errorLuaFunRef, true));
    }
    public void HttpPost(string url, Dictionary<string, string> args, int doneLuaFunRef, bool doneLuaCallBack, int errorLuaFunRef, bool errorLuaCallBack)
    {
        if (args == null || args.Count < 1)
        {
            Debug.LogError("post data is empty in HttpClient.HttpPost");
            return;
        }
        StartCoroutine(DoHttpPost(url, args, doneLuaFunRef, doneLuaCallBack, errorLuaFunRef, errorLuaCallBack));
    }


    IEnumerator DoHttpPost(string url, Dictionary<string, string> args,
        int doneLuaFunRef = 0, bool doneLuaCallBack = false,
        int errorLuaFunRef = 0, bool errorLuaCallBack = false)
    {
        // Every pair becomes a form field, and passing the form to WWW makes the request a POST to
        // url.
        WWWForm postData = new WWWForm();

        foreach (KeyValuePair<string, string> kv in args)
        {
            postData.AddField(kv.Key, kv.Value);
        }

        WWW www = new WWW(url, postData);
        yield return www;
    }
}
