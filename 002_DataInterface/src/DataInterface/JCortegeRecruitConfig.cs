/*
 * Holds recruitment and sell settings parsed from the JSON passed to SetJson: open levels, loop
 * count and per-quality sell values, all returned as ints. Every getter except GetSpiritCount
 * reads _data, so SetJson must run before them. GetSpiritCount reads recovery_cortege_config
 * through JResolveCortege instead.
 */
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JCortegeRecruitConfig
    {
        /// <summary>
        /// Stays null until SetJson runs, and each later SetJson call replaces it completely.
        /// </summary>
        private static JObject _data = null;


        #region 外部设置

        public static void SetJson(string json)
        {
            _data = JObject.Parse(json);
        }

        #endregion


        #region Level Open

        /**
         * 第二次抽侍魂功能开放等级
         */
        public static int Get2ndOpenLevel()
        {
            return (int) _data["second_order_open_level"];
        }

        /**
         * 第三次抽侍魂功能开放Vip等级
         */
        public static int Get3rdOpenVipLevel()
        {
            return (int) _data["third_order_open_vip_level"];
        }

        /**
         * 轮回侍魂回数
         */
        public static int GetMainLoop()
        {
            return (int) _data["main_loop"];
        }

        #endregion


        #region Spirit

        /**
         * 不同级别侍魂合成得到侍魂数量
         */
        public static int GetSpiritCount(int rarity)
        {
            // Does not read the JSON set here; the value comes from the rarity-keyed config read
            // by JResolveCortege.
            return JResolveCortege.GetSpirit(rarity);
        }

        #endregion


        #region Sell

        /// <summary>
        /// quality is 1-based: quality 1 reads cortege_config[0], and quality 3 reads
        /// cortege_config[2].
        /// </summary>
        private static JObject GetSellConfig(int quality)
        {
            JArray sellConfigs = (JArray) _data["cortege_config"];
            return (JObject) sellConfigs[quality - 1];
        }

        /**
         * 单次出售等待时间
         */
        public static int GetWaitHours(int quality)
        {
            JObject sellConfig = GetSellConfig(quality);
            return (int) sellConfig["wait_hours"];
        }

        /**
         * 侍魂价值
         */
        public static int GetPrice(int quality)
        {
            JObject sellConfig = GetSellConfig(quality);
            return (int) sellConfig["price"];
        }

        /**
         * 侍魂价值最低保留值
         */
        public static int GetMinPrice(int quality)
        {
            JObject sellConfig = GetSellConfig(quality);
            return (int) sellConfig["min_price"];
        }

        #endregion
    }
}
