using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JItemDeltaValue
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("item_delta_data"); } }

        /// <summary>
        /// Per-level growth of one property of an item type: _data[typeId][deltaProperty], both
        /// keys as decimal strings (deltaProperty is an ItemPropertyDef *Delta number). A missing
        /// pair throws.
        /// </summary>
        public static float GetDeltaValue(object typeId, int deltaProperty)
        {
            return (float)_data[typeId.ToString()][deltaProperty.ToString()];
        }
    }
}
