/*
 * Turns entries of the http_config JSON into HttpConfig objects, one per mapped request type. Each
 * object carries method, host, path head, port and timeout, plus a URL built from host, port and
 * head.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public class HttpConfig
    {
        public eHttpMethodType Method;
        public string Host;
        public string Head;
        public uint Port;
        public int Timeout;

        /// <summary>
        /// Enum.Parse accepts a member name (case-sensitive) or a numeric string. Anything else,
        /// including null, falls back to GET after a call to Print.Ef.
        /// </summary>
        public HttpConfig(string method, string host, string head, uint port, int timeout)
        {
            try
            {
                Method = (eHttpMethodType)Enum.Parse(typeof(eHttpMethodType), method);
            }
            catch (Exception)
            {
                Method = eHttpMethodType.GET;
                Print.Ef("Parse eHttpMethodType value failed: value=[{0}]", method);
            }
            Host = host;
            Head = head;
            Port = port;
            Timeout = timeout;
        }

        public string GetUrl()
        {
            return CommonUtil.Strcat("http://{0}:{1}/{2}", Host, Port, Head);
        }
    }

    public static class JHttpConfig
    {
        /// <summary>
        /// Only these four request types are mapped. GetConfig with any other eHttpRequestType
        /// throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private static Dictionary<eHttpRequestType, string> _requestTypeKeys = new Dictionary<eHttpRequestType, string>
        {
            { eHttpRequestType.FirstActivate, "first_activate" },
            { eHttpRequestType.FirstActivateQQ, "first_activate_qq" },
            { eHttpRequestType.SubmitQuestion, "submit_question" },
            { eHttpRequestType.SubmitFeedback, "submit_feedback" }
        };

        private static JObject _data { get { return JSONConfigManager.GetConfigData("http_config"); } }

        /// <summary>
        /// Reads the config again on every call and returns a new HttpConfig. If the entry lacks
        /// method, host or head, ToString is called on null and throws.
        /// </summary>
        public static HttpConfig GetConfig(eHttpRequestType reqType)
        {
            var obj = _data[_requestTypeKeys[reqType]] as JObject;

            var method = obj["method"].ToString();
            var host = obj["host"].ToString();
            var head = obj["head"].ToString();
            var port = (uint)obj["port"];
            var timeout = (int)obj["timeout"];

            return new HttpConfig(method, host, head, port, timeout);
        }
    }
}
