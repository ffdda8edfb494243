/*
 * Reads recovery values. GetData maps an eRecoveryConfigIndex to a key name and reads that key as
 * a double; the other two methods read quality-indexed arrays. Keys before expectation come from
 * recovery_config_data, while expectation and later come from equip_upgrade_all_cost. Both sources
 * are fetched from JSONConfigManager on every access.
 */
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JRecoveryConfig
    {
        /// <summary>
        /// GetData indexes this array with the enum's integer value, so the string at position
        /// (int)index is the key read. The entry order must therefore line up with
        /// eRecoveryConfigIndex.
        /// </summary>
        private static string[] _keys = new string[]
        {
            "cortege_experience_to_upgrade_item",
            "cortege_advance_level_to_other",
            "equip_to_debris",
            "cortege_skill_level_to_upgrade_point",
            "cortege_advance_level_to_tokens",
            "cortege_level_to_silver_coin",
            "equip_to_silver",
            "cortege_level_to_experience",
            "cortege_to_debris",
            "talisman_level_to_silver_coin",
            "cortege_advance_level_to_cards",
            "talisman_level_to_experience",
            "cortege_advance_level_to_silver_coin",
            "min_level",
            "equip_level_to_silver_coin",
            "equip_level_to_upgrade_item",
            "cortege_experience_to_upgrade_point",
            "cortege_skill_level_to_silver_coin",
            "equip_refine_to_refine_item",
            "talisman_level_to_item",
            "talisman_intensify_to_silver_coin",
            "talisman_intensify_to_item",
            "expectation",
            "intensify_rate"
        };

        private static JObject _data
        {
            get
            {
                return JSONConfigManager.GetConfigData("recovery_config_data");
            }
        }
        private static JObject _dataEquip
        {
            get
            {
                return JSONConfigManager.GetConfigData("equip_upgrade_all_cost");
            }
        }

        /// <summary>
        /// The source is chosen by enum value, not by key name. Any index whose value is at or past
        /// eRecoveryConfigIndex.expectation reads _dataEquip, and every lower index reads _data.
        /// </summary>
        public static double GetData(eRecoveryConfigIndex index)
        {
            var key = _keys[(int) index];
            if ((int) index >= (int) eRecoveryConfigIndex.expectation)
            {
                return (double)_dataEquip[key];
            }
            return (double)_data[key];
        }

        /// <summary>
        /// quality is 1-based: quality 1 reads element 0 of drawing_quality_to_item_count.
        /// </summary>
        public static int GetDrawingToDebris(int quality)
        {
            JArray itemCounts = null;
            itemCounts = _data["drawing_quality_to_item_count"] as JArray;
            return (int)itemCounts[quality-1];
        }

        /// <summary>
        /// Only ItemSubType.Jewellery selects the jewellery array; every other subtype reads the
        /// talisman array. In both cases quality is 1-based.
        /// </summary>
        public static int GetJewelleryToDebris(ItemSubType subType, int quality)
        {
            JArray itemCounts = null;
            if (subType == ItemSubType.Jewellery)
            {
                itemCounts = _data["jewellery_quality_to_item_count"] as JArray;
            }
            else
            {
                itemCounts = _data["talisman_quality_to_item_count"] as JArray;
            }
            return (int)itemCounts[quality - 1];
        }


    }
}
