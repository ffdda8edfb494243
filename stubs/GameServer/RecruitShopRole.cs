// The role's state for recruiting (tavern slots, faction recruit), the shops, the item exchange and the merchant.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Role
    {
        public RecruitSlot[] RecruitSlots = { new RecruitSlot(), new RecruitSlot(), new RecruitSlot() };
        public int RecruitPickCount;
        public int ZyzjScore, ZyzjPayCount;
        public int ZyzjCortege;
        public long ZyzjChanceDay;
        public Dictionary<int, bool> ZyzjTakenPrizes = new Dictionary<int, bool>();
        // token type -> limit type -> item index -> count bought
        public Dictionary<int, Dictionary<int, Dictionary<int, int>>> TokenBought = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
        // vip shop goods id -> count bought
        public Dictionary<int, int> VipShopBought = new Dictionary<int, int>();
        public List<ShopGoodsState> SpiritGoods = new List<ShopGoodsState>();
        public List<ExchangeSlot> ExchangeSlots = new List<ExchangeSlot>();
        public List<MerchantGoods> MerchantGoods = new List<MerchantGoods>();
        public int MerchantRefreshCount;
        public long MerchantCloseTime;
    }

    // A tavern slot: the hero waiting in it (0: none) and when it came; IsFirst until the slot's first seek.
    public class RecruitSlot
    {
        public int CortegeTypeId;
        public long PickTime;
        public bool IsFirst = true;
        public int PickCount;
    }

    public class ShopGoodsState
    {
        public int Order, TypeId;
        public bool SoldOut;
    }

    // One row of the item exchange: what the player gives, what he gets, and the rerolls left.
    public class ExchangeSlot
    {
        public int Source, Cost1, Cost2, Dest;
        public int Chance;
        public bool FreeSourceRefresh = true, FreeDestRefresh = true;
    }

    public class MerchantGoods
    {
        public int ObjectType, AttachType, AttachCount, CoinType, Price, BuyChance;
    }
}
