using Newtonsoft.Json.Linq;

namespace DataInterface
{
    /// <summary>
    /// The mystical shop's goods: shop_mystical_common (rows in eShopMysticalCommonField order) and
    /// the time-limited shop_mystical_time (eShopMysticalTimeField order), each keyed by the goods
    /// type id; shop_mystical_refresh_cost is the gold price of each paid refresh in turn.
    /// </summary>
    public static class JShopMystical
    {
        private static JObject _common { get { return JSONConfigManager.GetConfigData("shop_mystical_common"); } }
        private static JObject _limit { get { return JSONConfigManager.GetConfigData("shop_mystical_time"); } }
        private static JArray _refreshCost { get { return JSONConfigManager.GetArrayConfigData("shop_mystical_refresh_cost"); } }

        public static int GetCommonData(int typeId, eShopGoodsProperties field)
        {
            return (int)_common[typeId.ToString()][(int)field];
        }

        public static int GetLimitData(int typeId, eShopGoodsProperties field)
        {
            return (int)_limit[typeId.ToString()][(int)field];
        }

        public static ShopGoods FillCommonData(ShopGoods goods)
        {
            JToken row = _common[goods.typeID.ToString()];
            goods.objectType = (int)row[(int)eShopMysticalCommonField.ObjectType];
            goods.attachType = (int)row[(int)eShopMysticalCommonField.AttachType];
            goods.attachCount = (int)row[(int)eShopMysticalCommonField.AttachCount];
            goods.priceType = (int)row[(int)eShopMysticalCommonField.CoinType];
            goods.price = (int)row[(int)eShopMysticalCommonField.Price];
            return goods;
        }

        public static ShopGoods FillLimitData(ShopGoods goods)
        {
            JToken row = _limit[goods.typeID.ToString()];
            goods.objectType = (int)row[(int)eShopMysticalTimeField.ObjectType];
            goods.attachType = (int)row[(int)eShopMysticalTimeField.AttachType];
            goods.attachCount = (int)row[(int)eShopMysticalTimeField.AttachCount];
            goods.priceType = (int)row[(int)eShopMysticalTimeField.CoinType];
            goods.price = (int)row[(int)eShopMysticalTimeField.Price];
            return goods;
        }

        /// <summary>
        /// order is 1-based; past the end of the list the last price repeats.
        /// </summary>
        public static int GetRefreshCost(int order)
        {
            JArray cost = _refreshCost;
            int index = System.Math.Min(order, cost.Count) - 1;
            return (int)cost[index];
        }
    }
}
