using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JTalismanUpgradeCost
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("talisman_upgrade_cost"); } }

        /// <summary>
        /// Keyed by subType, then rarity, then an array indexed by level - 1: entry "exp" is the exp
        /// that fills that level, "money_rate" the silver per exp point. A missing key throws.
        /// </summary>
        public static int GetExp(int subType, int rarity, int level)
        {
            return (int)_data[subType.ToString()][rarity.ToString()][level - 1]["exp"];
        }

        public static int GetMonyeRate(int subType, int rarity, int level)
        {
            return (int)_data[subType.ToString()][rarity.ToString()][level - 1]["money_rate"];
        }
    }
}
