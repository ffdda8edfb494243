/*
 * Builds HTTP URLs from a host, port, path and optional query dictionary, then sends GET or POST
 * requests with Unity's WWW inside coroutines. The response text goes to a success or failure
 * HttpResponse delegate. HttpGet and HttpPost store the delegates in the two instance fields
 * before starting the coroutine, and the coroutine copies them before its first yield. A later
 * call can therefore overwrite the fields without affecting a request already in flight.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

//http通讯类关键类
public class Http : MonoBehaviour
{
    /// <summary>
    /// Hand-off slots for the next request's delegates; only DoHttpGet and DoHttpPost read them,
    /// right as they start.
    /// </summary>
    private HttpResponse _successHandle;
    private HttpResponse _failedHandle;

    //BASE64 加密
    public static string Base64Encode(string inputString)
    {
        byte[] barray;
        // Base64Decode turns the bytes back with the same Encoding.Default, so a round trip holds
        // only where both sides share that default encoding.
        barray = System.Text.Encoding.Default.GetBytes(inputString);
        return System.Convert.ToBase64String(barray);
    }

    //BASE64 解密
    public static string Base64Decode(string inputString)
    {
        byte[] barray;
        // Convert.FromBase64String throws FormatException when the input is not valid Base64.
        barray = System.Convert.FromBase64String(inputString);
        return System.Text.Encoding.Default.GetString(barray);
    }

    private string MakeHeaderString(string httpHost, uint httpPort, string httpHeader)
    {
        // httpHeader must not be null, since its Length is read; when it is empty the pattern has
        // no trailing '/', so no path follows the port.
        if (httpHeader.Length == 0)
        {
            string httpString = CommonUtil.Strcat("http://{0}:{1}", httpHost, httpPort);
            return httpString;
        }
        else
        {
            string httpString = CommonUtil.Strcat("http://{0}:{1}/{2}", httpHost, httpPort, httpHeader);
            return httpString;
        }
    }

    /// <summary>
    /// Keys and values are URL escaped only when urlEncode is true; otherwise '&amp;', '=' or spaces
    /// in a value will corrupt the query.
    /// </summary>
    private string MakeBodyString(Dictionary<string, string> dataList, bool urlEncode)
    {
        if (dataList == null)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        foreach (var kv in dataList)
        {
            string keyString = urlEncode ? Uri.EscapeDataString(kv.Key) : kv.Key;
            string valueString = urlEncode ? Uri.EscapeDataString(kv.Value ?? string.Empty) : kv.Value;

            // The first pair gets the '?' that opens the query and later pairs get '&', so {a:"1",
            // b:"x y"} with urlEncode true gives ?a=1&b=x%20y; an empty dictionary returns an
            // empty string because the loop never runs.
            if (sb.Length == 0)
            {
                sb.AppendFormat("?{0}={1}", keyString, valueString);
            }
            else
            {
                sb.AppendFormat("&{0}={1}", keyString, valueString);
            }
        }

        return sb.ToString();
    }

    private WWWForm MakeFormData(Dictionary<string, string> dataList, bool urlEncode)
    {
        WWWForm formData = new WWWForm();

        // dataList is enumerated without a null check; HttpPost only calls this after rejecting
        // null or empty data.
        foreach (var kv in dataList)
        {
            formData.AddField(kv.Key, kv.Value);
        }

        return formData;
    }

    public void HttpGet(string httpHost, uint httpPort, string httpHeader,
        HttpResponse successHandle, HttpResponse failedHandle,
        Dictionary<string, string> dataList = null, bool urlEncode = false)
    {
        // The handlers are stored per instance; DoHttpGet copies them when it starts, so each
        // request replies to its own pair.
        _successHandle = successHandle;
        _failedHandle = failedHandle;

        string headerString = MakeHeaderString(httpHost, httpPort, httpHeader);
        string bodyString = MakeBodyString(dataList, urlEncode);
        // The query from MakeBodyString already starts with '?', so it is joined straight onto the
        // base URL.
        string httpString = CommonUtil.Strcat("{0}{1}", headerString, bodyString);
        StartCoroutine(DoHttpGet(httpString));
        Debug.Log(string.Format("HttpGet {0}", httpString));
    }
    IEnumerator DoHttpGet(string httpString)
    {
        HttpResponse successHandle = _successHandle;
        HttpResponse failedHandle = _failedHandle;
        WWW www = new WWW(httpString);
        yield return www;

        if (www.error == null)
        {
            successHandle(www.text);
        }
        else
        {
            failedHandle(www.text);
        }
    }

    //http post请求实现
    public void HttpPost(string httpHost, uint httpPort, string httpHeader,
        HttpResponse successHandle, HttpResponse failedHandle, Dictionary<string, string> dataList,
        bool urlEncode = false)
    {
        // Null or empty data returns before the handler fields are touched, so neither delegate is
        // called and the previously stored pair stays.
        if (dataList == null || dataList.Count == 0)
        {
            Debug.LogError("post data is empty in Http.HttpPost");
            return;
        }

        _successHandle = successHandle;
        _failedHandle = failedHandle;

        string headerString = MakeHeaderString(httpHost, httpPort, httpHeader);
        WWWForm formData = MakeFormData(dataList, urlEncode);
        // The form is posted to the base URL alone; no query string is built for POST.
        StartCoroutine(DoHttpPost(headerString, formData));
    }
    IEnumerator DoHttpPost(string httpString, WWWForm formData)
    {
        HttpResponse successHandle = _successHandle;
        HttpResponse failedHandle = _failedHandle;
        WWW www = new WWW(httpString, formData);
        yield return www;

        if (www.error == null)
        {
            successHandle(www.text);
        }
        else
        {
            failedHandle(www.text);
        }
    }
}
