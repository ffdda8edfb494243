using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JTalismanIntensifyAllCost
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("talisman_intensify_cost"); } }

        /// <summary>
        /// Total spent to refine a talisman from level 0 to intensifyLevel: the sum of the
        /// per-level costs in talisman_intensify_cost (keyed by subType, an array by quality - 1,
        /// then level; the entry at level n is the cost of going to n + 1).
        /// </summary>
        private static int Sum(ItemSubType subType, int quality, int intensifyLevel, string field)
        {
            JToken levels = _data[((int)subType).ToString()][quality - 1];
            int total = 0;
            for (int level = 0; level < intensifyLevel; level++)
            {
                total += (int)levels[level.ToString()][field];
            }
            return total;
        }

        public static int GetMoney(ItemSubType subType, int quality, int intensifyLevel)
        {
            return Sum(subType, quality, intensifyLevel, "need_money");
        }

        public static int GetItem(ItemSubType subType, int quality, int intensifyLevel)
        {
            return Sum(subType, quality, intensifyLevel, "need_item");
        }
    }
}
