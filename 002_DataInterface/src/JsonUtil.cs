/*
 * Turns JSON text into nested Dictionary<string, object> trees and renders Json.NET containers as
 * indented text for logging. JStringToDictionary parses the string and hands an object or array to
 * JObjectToDictionary or JArrayToDictionary, which recurse into each other. Objects and arrays
 * become dictionaries, with arrays keyed by their index as a string, and other values stay
 * JTokens. PrintJson logs either compact Json.NET output or the layout built by
 * JsonObjectToString, JObjectToString and JArrayToString, indented by FormatTabString.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class JsonUtil
{
    /// <summary>
    /// 将JObject结构成Dictionary。
    /// </summary>
    /// <param name="jsonObject">JObject</param>
    /// <returns>Dictionary<string, object></returns>
    private static Dictionary<string, object> JObjectToDictionary(
        JObject jsonObject)
    {
        Dictionary<string, object> result = new Dictionary<string, object>();

        foreach (KeyValuePair<string, JToken> data in jsonObject)
        {
            // Arrays become dictionaries keyed by index, nested objects become dictionaries, and
            // all other values are stored as raw JTokens.
            if (data.Value.Type == JTokenType.Array)
            {
                Dictionary<string, object> arrayDictionary =
                        JArrayToDictionary(data.Value as JArray);
                result.Add(data.Key, arrayDictionary);
            }
            else if (data.Value.Type == JTokenType.Object)
            {
                result.Add(data.Key, JObjectToDictionary(data.Value as JObject));
            }
            else
            {
                result.Add(data.Key, data.Value);
            }
        }

        return result;
    }

    private static Dictionary<string, object> JArrayToDictionary(
        JArray jsonArray)
    {
        Dictionary<string, object> result = new Dictionary<string, object>();

        // Example: [{"x":1}, [2], 3] becomes {"0": {"x": 1}, "1": {"0": 2}, "2": 3}, where the
        // numbers stay JValue tokens.
        for (int i = 0; i < jsonArray.Count; i++)
        {
            // The as casts test each element's kind; when both are null the element is a scalar or
            // null token and is stored as the raw JToken.
            JObject subObject = jsonArray[i] as JObject;
            JArray subArray = jsonArray[i] as JArray;

            if (subObject != null)
            {
                Dictionary<string, object> subDictionary =
                    JObjectToDictionary(subObject);
                result.Add(Convert.ToString(i), subDictionary);
            }
            else if (subArray != null)
            {
                Dictionary<string, object> subDictionary =
                    JArrayToDictionary(subArray);
                result.Add(Convert.ToString(i), subDictionary);
            }
            else
            {
                result.Add(Convert.ToString(i), jsonArray[i]);
            }
        }

        return result;
    }

    public static Dictionary<string, object> JStringToDictionary(
        string jsonString)
    {
        Print.Pf("Json:[{0}]", jsonString);
        // Malformed JSON makes DeserializeObject throw, so only well-formed text reaches the
        // checks below.
        object jsonObject = JsonConvert.DeserializeObject(jsonString);
        JObject subObject = jsonObject as JObject;
        JArray subArray = jsonObject as JArray;

        if (subArray != null)
        {
            return JArrayToDictionary(subArray);
        }
        else if (subObject != null)
        {
            return JObjectToDictionary(subObject);
        }
        else
        {
            // A top-level scalar such as 42 or "text" is neither container: the error is logged
            // and null is returned, so callers must handle null.
            Print.Ef("无法正确解析Json字符串:[{0}]", jsonString);
        }
        
        return null;
    }

    /// <summary>
    /// inner Function for PrintJson function,format the layout.
    /// </summary>
    private static string FormatTabString(int topClass)
    {
        // Each pass adds the four spaces in the pattern, so topClass 2 gives eight spaces and 0 or
        // less gives an empty string.
        string resString = string.Empty;
        for (int i = 0; i < topClass; ++i)
        {
            resString = CommonUtil.Strcat("{0}    ", resString);
        }
        return resString;
    }

    private static string JArrayToString(JArray jsonArray, int topClass)
    {
        string resString = string.Empty;
        for (int i = 0; i < jsonArray.Count; ++i)
        {
            // Each line is the indent, then everything built so far, then the element: containers
            // render recursively one level deeper and scalars get an extra indent.
            resString = CommonUtil.Strcat("{0}{1}{2}\n",
                FormatTabString(topClass),
                resString,
                jsonArray[i] is JContainer
                    ? JsonObjectToString(jsonArray[i] as JContainer, topClass + 1)
                    : CommonUtil.Strcat("{0}{1}", FormatTabString(topClass + 1), Convert.ToString(jsonArray[i])));
        }
        return resString;
    }

    private static string JObjectToString(JObject jsonObject, int topClass)
    {
        string resString = string.Empty;

        foreach (KeyValuePair<string, JToken> data in jsonObject)
        {
            if (data.Value.Type == JTokenType.Array)
            {
                // Arrays and nested objects are written as [key]=[ followed by their rendering one
                // level deeper and a closing ]; scalars become [key]=[value] on one line, and each
                // line starts with a tab.
                resString = CommonUtil.Strcat("\t{0}{1}[{2}]=[\n{3}]\n",
                    FormatTabString(topClass),
                    resString,
                    data.Key,
                    JArrayToString(data.Value as JArray, topClass + 1));
            }
            else if (data.Value.Type == JTokenType.Object)
            {
                resString = CommonUtil.Strcat("\t{0}{1}[{2}]=[\n{3}]\n",
                    FormatTabString(topClass),
                    resString,
                    data.Key,
                    JObjectToString(data.Value as JObject, topClass + 1));
            }
            else
            {
                resString = CommonUtil.Strcat("\t{0}{1}[{2}]=[{3}]\n",
                    FormatTabString(topClass),
                    resString,
                    data.Key,
                    data.Value);
            }
        }

        return resString;
    }

    public static string JsonObjectToString(JContainer jObject, int topClass)
    {
        JObject jsonObject = jObject as JObject;
        JArray jsonArray = jObject as JArray;

        // topClass is raised by one before delegating, so each container passing through here adds
        // a level on top of its caller's +1; a JContainer that is neither object nor array prints
        // as one indented line.
        if (jsonObject != null)
            return JObjectToString(jsonObject, topClass + 1);
        else if (jsonArray != null)
            return JArrayToString(jsonArray, topClass + 1);
        else
            return CommonUtil.Strcat("{0}{1}",
                FormatTabString(topClass),
                Convert.ToString(jObject));
    }

    public static void PrintJson(JContainer jObject, int logType = 0)
    {
        // logType 0, the default, logs compact Json.NET output; any other value logs the indented
        // layout starting at level 1.
        if (logType == 0)
        {
            Print.Pf("{0}", JsonConvert.SerializeObject(jObject));
        }
        else
        {
            Print.Pf("{0}", JsonObjectToString(jObject, 1));
        }
    }
}
