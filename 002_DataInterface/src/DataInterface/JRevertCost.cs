/*
 * Costs come from the restore_cost_data array, indexed first by revertType (0-based) and then by
 * quality minus one; revertType 1 with quality 3 reads _data[1][2].
 */
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    /**
     * 还原消耗配置
     */
    public static class JRevertCost
    {
        private static JArray _data { get { return JSONConfigManager.GetArrayConfigData("restore_cost_data"); } }

        public static int GetGold(int revertType, int quality)
        {
            return (int)_data[revertType][(quality-1)]["gold_coin"];
        }

        public static int GetSilver(int revertType, int quality)
        {
            return (int)_data[revertType][(quality-1)]["silver_coin"];
        }
    }
}
