/*
 * Looks up per-rarity, per-level upgrade costs in the equip_upgrade_all_cost config, which is
 * fetched from JSONConfigManager on every access.
 */
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JEquipUpgradeAllCost
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("equip_upgrade_all_cost"); } }

        /// <summary>
        /// Both keys are decimal strings of the ints: rarity 3 at level 10 reads
        /// _data["3"]["10"]["need_coin"].
        /// </summary>
        public static int GetNeedCoin(int rarity, int level)
        {
            return (int)_data[rarity.ToString()][level.ToString()]["need_coin"];
        }

        public static int GetNeedItem(int rarity, int level)
        {
            return (int)_data[rarity.ToString()][level.ToString()]["need_item"];
        }
    }
}
