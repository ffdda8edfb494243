using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JJewelleryUpgradeCost
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("jewellery_upgrade_cost"); } }

        /// <summary>
        /// Cost of raising a jewellery of this rarity from level to level + 1. Same layout as
        /// equip_upgrade_base_cost: keyed by rarity, then an array indexed by level - 1, so level 1
        /// reads element 0. A missing rarity or level throws.
        /// </summary>
        public static int GetSilver(object rarity, object level)
        {
            return (int)_data[rarity.ToString()][System.Convert.ToInt32(level) - 1]["need_money"];
        }

        public static int GetItem(object rarity, object level)
        {
            return (int)_data[rarity.ToString()][System.Convert.ToInt32(level) - 1]["need_item"];
        }
    }
}
