/*
 * Reads the per-rarity silver amount and item count from recovery_equip_config, keyed by decimal
 * string; rarity 2 reads _data["2"]["silver"] and _data["2"]["count"].
 */
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JResolveEquip
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("recovery_equip_config"); } }

        public static int GetSilver(int rarity)
        {
            return (int)_data[rarity.ToString()]["silver"];
        }

        public static int GetItem(int rarity)
        {
            return (int)_data[rarity.ToString()]["count"];
        }
    }
}
