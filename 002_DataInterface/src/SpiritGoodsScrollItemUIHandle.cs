/*
 * Builds one scroll row of the spirit or exploit shop and handles its clicks. Create adds the row
 * prefab to the scroll panel and records the shop type; Awake finds the three cells and tags each
 * icon and exchange button with its cell, so the two shared handlers reach the goods through Tag.
 * The owning shop calls UpdateUI with up to three goods each time its data arrives, and exchange
 * then sends through the open shop's static SendMsg.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the spirit and exploit shops: up to three goods (cells Goods1..Goods3), each with
/// icon, name, count, price, a sold-out mark and an exchange button. Exchange checks level and
/// coins, asks for confirmation, then sends the purchase through the row's shop.
/// </summary>
public class SpiritGoodsScrollItemUIHandle : MonoBehaviour
{
    /// <summary>
    /// Must match the GoodsN cells in the prefab and the three goods per row that the shop slices
    /// its list into.
    /// </summary>
    private const int _CountPerRow = 3;

    private class Cell
    {
        public dfControl Root;
        public dfSprite Icon;
        public dfLabel Name;
        public dfLabel Count;
        public dfLabel Price;
        public dfLabel Limit;
        public dfControl SoldOut;
        public dfControl Debris;
        public dfControl Exchange;
        public ShopGoods Goods;
    }

    private eShopType _shopType;
    private List<Cell> _cells = new List<Cell>();

    public static SpiritGoodsScrollItemUIHandle Create(eShopType shopType, dfScrollPanel scrollPanel)
    {
        dfControl row = scrollPanel.AddPrefab("UIPanel/Shop/SpiritGoodsScrollItem");
        SpiritGoodsScrollItemUIHandle handle = row.AddComponent<SpiritGoodsScrollItemUIHandle>();
        // Set after AddComponent, whose Awake does not need it; only the exchange handler reads
        // it.
        handle._shopType = shopType;
        return handle;
    }

    void Awake()
    {
        for (int i = 1; i <= _CountPerRow; ++i)
        {
            Cell cell = new Cell();
            cell.Root = gameObject.FindCtl("Goods" + i);
            cell.Icon = cell.Root.Find("Icon") as dfSprite;
            cell.Name = cell.Root.Find("Name") as dfLabel;
            cell.Count = cell.Root.Find("Count") as dfLabel;
            cell.Price = cell.Root.Find("Price") as dfLabel;
            cell.Limit = cell.Root.Find("Limit") as dfLabel;
            cell.SoldOut = cell.Root.Find("SoldOut");
            cell.Debris = cell.Root.Find("Debris");
            cell.Exchange = cell.Root.Find("Exchange");
            // The cell itself is the tag, so a handler reaches Goods, which UpdateUI swaps,
            // without needing an index.
            cell.Icon.Tag = cell;
            cell.Exchange.Tag = cell;
            cell.Icon.Click += OnClickIcon;
            cell.Exchange.Click += OnClickExchange;
            _cells.Add(cell);
        }
    }

    void OnDestroy()
    {
        foreach (Cell cell in _cells)
        {
            cell.Icon.Click -= OnClickIcon;
            cell.Exchange.Click -= OnClickExchange;
        }
    }

    /// <summary>Fills the cells in order; cells past the end of goods are hidden.</summary>
    public void UpdateUI(List<ShopGoods> goods)
    {
        for (int i = 0; i < _cells.Count; ++i)
        {
            Cell cell = _cells[i];
            cell.Goods = i < goods.Count ? goods[i] : null;
            // Example: a last row with one goods shows Goods1 and hides Goods2 and Goods3.
            cell.Root.SetVisible(cell.Goods != null);
            if (cell.Goods == null)
            {
                continue;
            }
            ShopGoods g = cell.Goods;
            CommonUtil.SetIcon(cell.Icon, g.objectType, g.attachType);
            cell.Name.SetText(CommonUtil.GetObjectName(g.objectType, g.attachType));
            cell.Count.SetText(g.attachCount);
            cell.Price.SetText(g.price);
            // Object types 10 and 17 are hero and item pieces.
            cell.Debris.SetVisible(g.objectType == 10 || g.objectType == 17);
            // Locked while the player's level is below the goods' open level: at level 20, an open
            // level of 25 shows the Limit text and hides the exchange button.
            bool locked = GameData.PlayerLevel < g.limit;
            cell.Limit.SetVisible(locked);
            cell.Limit.SetText(string.Format(StrDict.GetStr("vip_shop_open_level"), g.limit));
            cell.SoldOut.SetVisible(g.soldOut);
            // Exchange shows only when the goods is neither sold out nor locked.
            cell.Exchange.SetVisible(!g.soldOut && !locked);
        }
    }

    void OnClickIcon(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Cell cell = control.Tag as Cell;
        CommonUtil.ShowInfo(cell.Goods.objectType, cell.Goods.attachType);
    }

    void OnClickExchange(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ShopGoods goods = (control.Tag as Cell).Goods;
        bool spirit = _shopType == eShopType.SpiritShop;
        // Spirit shop goods cost spirit coins; any other shop type is charged in exploit.
        int coins = GameData.GetRoleProperty((int)(spirit ? RolePropertyDef.spiritCoin : RolePropertyDef.exploit));
        // Only affordability is checked here; a balance equal to the price is enough.
        if (coins < goods.price)
        {
            CommonUtil.DisplayHint(spirit ? "notenoughjianghun" : "notenoughexploit");
            return;
        }
        // One unit is bought per exchange.
        goods.buyCount = 1;
        // The confirmation opens over the open shop's panel, so that shop's Instance must exist.
        GameObject shop = spirit ? SpiritShopUIHandle.Instance.gameObject : ExploitShopUIHandle.Instance.gameObject;
        // The callback ignores its order and count and sends the goods' own order and type id with
        // refresh type 0.
        ExchangeTipsPanel.Create(shop, goods, (order, count) =>
        {
            if (spirit)
                SpiritShopUIHandle.SendMsg(eMsgEventID.gsBuySpiritGoods, 0, goods.order, goods.typeID);
            else
                ExploitShopUIHandle.SendMsg(eMsgEventID.eAskBuyGoods, 0, goods.order, goods.typeID);
        });
    }
}
