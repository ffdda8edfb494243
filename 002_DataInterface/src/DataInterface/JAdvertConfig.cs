/*
 * Reads the ad channel and ad id from the JSON text asset Text/AdChannelIdSetting. Whenever the
 * asset is missing or its text does not parse, it falls back to the built-in _defaultData.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JAdvertConfig
    {
        #region 数值获取

        private static readonly JObject _defaultData = JObject.Parse("{\"ad_channel\":\"\",\"ad_id\":0}");

        /// <summary>
        /// Runs Resources.Load and JObject.Parse on every access, so each getter call rereads the
        /// asset. A parse exception is swallowed and leads to the fallback object.
        /// </summary>
        private static JObject _data
        {
            get
            {
                TextAsset textAsset = Resources.Load("Text/AdChannelIdSetting") as TextAsset;
                if (null != textAsset)
                {
                    string data = textAsset.ToString();
                    JObject jObject = null;
                    try
                    {
                        jObject = JObject.Parse(data);
                    }
                    catch{}
                    if (jObject != null)
                    {
                        return jObject;
                    }
                }
                return _defaultData;
            }
        }

        /// <summary>
        /// Each getter reads its key from a freshly obtained object, and the fallback object
        /// contains both keys.
        /// </summary>
        public static string GetAdChannel()
        {
            return _data["ad_channel"].ToString();
        }

        public static int GetAdId()
        {
            return (int)_data["ad_id"];
        }

        #endregion
    }
}
