/*
 * Renders one goods entry in the VIP shop's scroll list and handles taps on its icon and exchange
 * button. Create adds the item prefab to a scroll panel, attaches this component and calls
 * UpdateUI. UpdateUI binds the child controls on its first run, then sets texts, icons and lock
 * overlays from a VipShopGoods record. The record stays in _goods so the click handler can use it
 * later. The icon shows item info, while the exchange button checks purchase chances and currency
 * and opens a confirmation box, whose callbacks send a buyGoods request through
 * VipShopUIHandle.SendMsg.
 */
using UnityEngine;
using System.Collections.Generic;

public class VipShopScrollItemUIHandle : MonoBehaviour
{
    enum eCtlTags
    {
        Icon,
        Exchange
    }

    /// <summary>
    /// Goods last passed to UpdateUI, read by the click handler and both purchase callbacks, so
    /// UpdateUI must run before any click.
    /// </summary>
    private VipShopUIHandle.VipShopGoods _goods;

    bool _inited = false;
    /// <summary>
    /// Controls that got a Click subscription, keyed by tag; OnDestroy walks this to unsubscribe.
    /// </summary>
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    private dfLabel _lblName;
    private dfLabel _lblCount;
    private dfLabel _lblLeftChance;
    private dfLabel _lblPrice;
    private dfLabel _lblLimit;
    private dfSprite _sprIcon;
    private dfSprite _sprCoinType;
    private dfControl _ctlDisable;
    private dfControl _ctlDebris;
    private dfControl _ctlSoldOut;
    private dfControl _ctlExchange;

    /// <summary>
    /// Maps a price currency to the sprite name of the price icon. UpdateUI looks up goods.coinType
    /// with the indexer, so every currency a goods record can carry needs an entry here.
    /// </summary>
    public static readonly Dictionary<MysticalCoinType, string> CoinTypeIconName = new Dictionary<MysticalCoinType, string>
    {
        {MysticalCoinType.Silver, "silver" },
        {MysticalCoinType.Gold, "gold" },
        {MysticalCoinType.Spirit, "soul" },
        {MysticalCoinType.Exploit, "exploit_icon" }
    };

    /// <summary>
    /// Role property holding the player's balance in each currency; the exchange click compares
    /// that balance with the price.
    /// </summary>
    public static readonly Dictionary<MysticalCoinType, RolePropertyDef> CoinTypeRoleProperty = new Dictionary<MysticalCoinType, RolePropertyDef>
    {
        {MysticalCoinType.Silver, RolePropertyDef.silverCoin },
        {MysticalCoinType.Gold, RolePropertyDef.goldCoin},
        {MysticalCoinType.Spirit, RolePropertyDef.spiritCoin},
        {MysticalCoinType.Exploit, RolePropertyDef.exploit}
    };

    /// <summary>
    /// String keys for the hint shown when a currency other than gold is short; gold opens the
    /// charge tip instead.
    /// </summary>
    public static readonly Dictionary<MysticalCoinType, string> CoinTypeLackDesc = new Dictionary<MysticalCoinType, string>
    {
        {MysticalCoinType.Silver, "notenoughsilver" },
        {MysticalCoinType.Gold, "notenoughgoldcoin" },
        {MysticalCoinType.Spirit, "notenoughjianghun" },
        {MysticalCoinType.Exploit, "notenoughexploit" }
    };

    private void Awake()
    {
    }

    /// <summary>
    /// Binds child controls by path under this object. The guard makes it run once per instance; a
    /// second pass would add another Click subscription to each control and hit a duplicate key in
    /// _clickCtls.
    /// </summary>
    private void InitCtls()
    {
        if (_inited)
            return;

        _inited = true;
        var ctlsDict = new Dictionary<eCtlTags, string>
        {
            {eCtlTags.Icon, "Goods/Icon"},
            {eCtlTags.Exchange, "Exchange"},
        };
        var rootGo = gameObject;
        foreach(var item in ctlsDict)
        {
            var ctl = rootGo.FindCtl(item.Value);
            // The tag is read back in CtlClickHandler to tell which control was clicked.
            ctl.Tag = item.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(item.Key, ctl);
        }

        _ctlExchange = _clickCtls[eCtlTags.Exchange];
        _lblName = rootGo.FindCtl("Name") as dfLabel;
        _lblCount = rootGo.FindCtl("Goods/Count") as dfLabel;
        _lblLeftChance = rootGo.FindCtl("Goods/LeftCount") as dfLabel;
        _lblPrice = rootGo.FindCtl("Price/Value") as dfLabel;
        _lblLimit = rootGo.FindCtl("Limit") as dfLabel;
        _sprIcon = rootGo.FindCtl("Goods/Icon") as dfSprite;
        _sprCoinType = rootGo.FindCtl("Price/Icon") as dfSprite;
        _ctlDisable = rootGo.FindCtl("Disable");
        _ctlDebris = rootGo.FindCtl("Goods/Debris");
        _ctlSoldOut = rootGo.FindCtl("SoldOut");
    }

    /// <summary>
    /// Accepts any object but works only with VipShopGoods; other input is logged and leaves the
    /// display unchanged. It can be called again to refresh the same item with new data.
    /// </summary>
    public void UpdateUI(object info)
    {
        var goods = info as VipShopUIHandle.VipShopGoods;
        if (null == goods)
        {
            Print.E("VipShopScrollItemUIHandle null goods");
            return;
        }

        _goods = goods;
        InitCtls();

        _lblName.SetText(GameScriptProxy.Instance.commonProxy.GetObjectName(goods.objectType, goods.attachType));
        _lblCount.SetText(goods.attachCount);
        _lblPrice.SetText(goods.price);

        // neededVipLevel is the lowest VIP level, counting up from 0 through consecutive keys of
        // limitChance, whose chance count is positive. For example {0:0, 1:0, 2:3} gives 2, while
        // {0:0, 1:0} runs past the last key to 2 and falls back to 17, as does an empty map.
        // Without vipLimit it stays 0, so VIP never locks the goods.
        int neededVipLevel = 0;
        if (goods.vipLimit)
        {
            for (; _goods.limitChance.ContainsKey(neededVipLevel); ++neededVipLevel)
            {
                if (_goods.limitChance[neededVipLevel] > 0)
                {
                    break;
                }
            }
            if (!_goods.limitChance.ContainsKey(neededVipLevel))
            {
                neededVipLevel = 17;
            }
        }

        bool lockByLevel = GameScriptProxy.Instance.gameDataProxy.PlayerLevel < goods.openLevel;
        bool lockByVip = neededVipLevel > GameScriptProxy.Instance.gameDataProxy.GetRoleProperty((int)RolePropertyDef.vipLev);
        bool isLock = lockByLevel || lockByVip;
        // True when VIP-limited goods have no chances left, for example buyChance 3 and buyCount
        // 3.
        bool needLimitCount = goods.vipLimit && !(goods.buyChance > goods.buyCount);
        
        _ctlSoldOut.SetVisible(false);
        _lblLeftChance.SetVisible(!isLock && goods.vipLimit);
        // Clamped at 0 so the label never shows a negative count; buyChance 2 with buyCount 3
        // shows 0.
        int leftChance = goods.buyChance - goods.buyCount;
        if (leftChance < 0)
        {
            Print.P("VipShop LeftChance < 0.", _goods.typeId, leftChance);
            leftChance = 0;
        }
        _lblLeftChance.SetText(string.Format(StrDict.GetStr("vip_shop_left_chance"), leftChance));
        // The disable overlay covers both the used-up and the locked case, while the lock text and
        // the hidden exchange button below apply only to locks.
        _ctlDisable.SetVisible(needLimitCount || isLock);
        
        _lblLimit.SetVisible(isLock);
        // When both locks apply, the level message wins and shows openLevel.
        var limitStr = lockByLevel ? "vip_shop_open_level" : "vip_shop_open_vip_level";
        var limitStrParam = lockByLevel ? goods.openLevel : neededVipLevel;
        _lblLimit.SetText(string.Format(StrDict.GetStr(limitStr), limitStrParam));
        GameScriptProxy.Instance.commonProxy.SetIcon(_sprIcon, goods.objectType, goods.attachType);
        _sprCoinType.SetSpriteName(CoinTypeIconName[goods.coinType]);

        // Object types 10 and 17 get the debris marker; the exchange click also sends these two
        // types to the quantity box.
        var showDebris = goods.objectType == 10 || goods.objectType == 17;
        _ctlDebris.SetVisible(showDebris);

        _ctlExchange.SetVisible(!isLock);
    }

    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        // Tag holds the eCtlTags value set in InitCtls.
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Icon:
                {
                    GameScriptProxy.Instance.commonProxy.ShowInfo(_goods.objectType, _goods.attachType);
                }
                break;
            case eCtlTags.Exchange:
                {
                    // With chances used up, a VIP tip is shown instead of buying. It carries the
                    // chance count for the next VIP level (VIP 3 reads key 4), or 0 when that key
                    // is absent.
                    if (_goods.vipLimit && _goods.buyCount >= _goods.buyChance)
                    {
                        int neededVip = 0;
                        var nextVip = 1 + GameScriptProxy.Instance.gameDataProxy.GetRoleProperty((int)RolePropertyDef.vipLev);
                        if (_goods.limitChance.ContainsKey(nextVip))
                            neededVip = _goods.limitChance[nextVip];
                        GameScriptProxy.Instance.commonProxy.CreateVipUpTipsBox(eShopType.VipShop, VipShopUIHandle.Instance.gameObject, StrDict.GetStr("shop_buy_tip_32"), _goods.buyChance, neededVip);
                        return;
                    }
                    //检查是否物品不足
                    var property = GameScriptProxy.Instance.gameDataProxy.GetRoleProperty((int)CoinTypeRoleProperty[_goods.coinType]);
                    if (property >= _goods.price)
                    {
                        // usePatch picks the box that lets the player choose a quantity: object
                        // types 17 and 10, and type 5 when its item config marks it stackable.
                        var usePatch = false;
                        if (17 == _goods.objectType || 10 == _goods.objectType)
                        {
                            usePatch = true;
                        }
                        else if (5 == _goods.objectType)
                        {
                            var itemConfig = ItemProperty.GetItemConfig(_goods.attachType);
                            usePatch = (1 == itemConfig.canStack);
                        }

                        if (usePatch)
                        {
                            // Quantity cap for the box: the remaining chances for VIP-limited
                            // goods, otherwise 0.
                            var limit = 0;
                            if (_goods.vipLimit)
                            {
                                limit = _goods.buyChance - _goods.buyCount;
                            }
                            // The quantity box takes a CommonCoinType, so silver maps to Silver
                            // and every other currency to Gold; the single-buy box below gets the
                            // raw MysticalCoinType value.
                            int coinType = (int)CommonCoinType.Gold;
                            if (MysticalCoinType.Silver == _goods.coinType)
                            {
                                coinType = (int)CommonCoinType.Silver;
                            }

                            GameScriptProxy.Instance.commonProxy.CreateExchangePatchBox(
                                VipShopUIHandle.Instance.gameObject, _goods.shopType,
                                coinType, _goods.price, limit,
                                _goods.objectType, _goods.attachType, _goods.attachCount, SureCallback2);
                        }
                        else
                        {
                            GameScriptProxy.Instance.commonProxy.CreateExchangeTipsBox(
                                VipShopUIHandle.Instance.gameObject, _goods.shopType,
                                (int)_goods.coinType, _goods.price,
                                _goods.objectType, _goods.attachType, _goods.attachCount, SureCallback, null);
                        }
                    }
                    else
                    {
                        // Not enough currency: gold opens the charge tip, other currencies show
                        // their hint from CoinTypeLackDesc.
                        if (_goods.coinType == MysticalCoinType.Gold)
                        {
                            GameScriptProxy.Instance.commonProxy.ShowChargeTip();
                        }
                        else
                        {
                            GameScriptProxy.Instance.commonProxy.DisplayHint(CoinTypeLackDesc[_goods.coinType], 255, 255, 255);
                        }
                    }
                    
                }
                break;
        }
    }

    /// <summary>
    /// Confirm callback of the quantity box; it forwards the chosen count so the shop can multiply
    /// the shown prize by it. buyOrder is not read.
    /// </summary>
    void SureCallback2(int buyOrder = 0, int buyCount = 1)
    {
        VipShopUIHandle.SendMsg(VipShopUIHandle.eRequestType.buyGoods, _goods.typeId, buyCount);
    }

    /// <summary>
    /// Confirm callback of the single-buy box; SendMsg gets its default count of 1.
    /// </summary>
    void SureCallback(object info)
    {
        VipShopUIHandle.SendMsg(VipShopUIHandle.eRequestType.buyGoods, _goods.typeId);
    }

    /// <summary>
    /// Removes the handlers added in InitCtls; if UpdateUI never ran, the dictionary is empty and
    /// the loop does nothing.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    /// <summary>
    /// Adds the item prefab to the panel, attaches this component and fills it with info at once.
    /// </summary>
    public static VipShopScrollItemUIHandle Create(dfScrollPanel scrPnl, object info)
    {
        const string ScrollPanelItemPath = "UIPanel/Shop/VipShopScrollItem";
        var prefab = scrPnl.AddPrefab(ScrollPanelItemPath);
        var itemHandle = prefab.AddComponent<VipShopScrollItemUIHandle>();
        itemHandle.UpdateUI(info);
        return itemHandle;
    }
}
