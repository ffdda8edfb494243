/*
 * Serves growth-fund settings from the JSON passed to SetJson: a list of level/gold tiers under
 * fund_config and the buy conditions under cond_config. SetJson must run before any getter,
 * because every getter reads _data.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JGrowFund
    {
        /// <summary>
        /// Built on the first GetFundConfig call and reused afterwards. SetJson does not clear it,
        /// so it reflects the JSON that was present at that first call.
        /// </summary>
        private static List<JiJin> _fundConfig;
        private static JObject _data = null;


        #region 外部设置

        public static void SetJson(string json)
        {
            _data = JObject.Parse(json);
            Print.P("JGrowFund.SetJson", TimeUtil.GetTime());
        }

        #endregion


        #region 基金信息

        /// <summary>
        /// Each fund_config element supplies level and gold, which become JiJin(level, gold) in
        /// array order.
        /// </summary>
        public static List<JiJin> GetFundConfig()
        {
            if (_fundConfig == null)
            {
                _fundConfig = new List<JiJin>();
                JArray fundArray = _data["fund_config"] as JArray;
                for (int i = 0; i < fundArray.Count; i++)
                {
                    JObject fundObj = fundArray[i] as JObject;
                    int level = (int) fundObj["level"];
                    int gold = (int) fundObj["gold"];
                    _fundConfig.Add(new JiJin(level, gold));
                }
            }
            return _fundConfig;
        }

        #endregion


        #region 条件信息

        /// <summary>
        /// Each condition getter reads cond_config again and casts one of its keys to int.
        /// </summary>
        private static JObject GetCondConfig()
        {
            return _data["cond_config"] as JObject;
        }

        /* 玩家第一次领取完投资后返还的钻石总额 */
        public static int GetTakeTotal()
        {
            JObject root = GetCondConfig();
            return (int) root["total_gold"];
        }

        /* 购买基金活动需要消耗的钻石 */
        public static int GetBuyCost()
        {
            JObject root = GetCondConfig();
            return (int) root["cost_gold"];
        }

        /* 购买基金活动需要的Vip等级 */
        public static int GetBuyVip()
        {
            JObject root = GetCondConfig();
            return (int) root["vip_level"];
        }

        #endregion
    }
}
