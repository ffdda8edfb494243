/*
 * Drives a refine (intensify) panel for a talisman item: it shows the current level's two
 * attributes, the next level's gains and the material and silver costs, and sends a refine request
 * to the server. Init caches the child controls, loads the two JSON configs, reads quality and
 * type once, calls Refresh, and registers ReceiveResult for the intensify reply. Refine checks
 * level, materials and silver locally before sending, and shows a wait overlay that ReceiveResult
 * closes. A successful reply re-reads the level through Refresh and calls the owner's refresh
 * callback. OnDestroy removes both hooks and, if anything was refined, updates the equipment list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class HorseAndBookRefineHandle : MonoBehaviour
{
	private static Dictionary<ItemSubType, int> RefineAttrMap = new Dictionary<ItemSubType, int>
	{
		{
			ItemSubType.ITEM_SUBTYPE_TALISMAN_ATTACK,
			181
		},
		{
			ItemSubType.ITEM_SUBTYPE_TALISMAN_DEFENCE,
			182
		}
	};
	/// <summary>
	/// Material item type used as the refine cost for quality-1 talismans, per subtype; other
	/// qualities use copies of the talisman itself.
	/// </summary>
	private static Dictionary<ItemSubType, int> RefineCostMap = new Dictionary<ItemSubType, int>
	{
		{
			ItemSubType.ITEM_SUBTYPE_TALISMAN_ATTACK,
			1090021
		},
		{
			ItemSubType.ITEM_SUBTYPE_TALISMAN_DEFENCE,
			1090020
		}
	};
	private long itemID;
	private ItemSubType subtype;
	private int level;
	private int quality;
	private int typeID;
	private ItemProperty itemProperty;
	private bool enableRefine;
	private Newtonsoft.Json.Linq.JObject costConfig;
	private Newtonsoft.Json.Linq.JObject valueConfig;
	private dfControl refineRoot;
	private dfLabel beforeAttr;
	private dfLabel afterAttr;
	private dfLabel attrChange;
	private dfControl refineBtn;
	private dfSprite icon;
	private dfSprite smallIcon;
	private dfLabel costItem;
	private dfLabel costLabel;
	private Action mainRefresh;
	/// <summary>
	/// Set after any successful refine so OnDestroy knows the equipment list needs a refresh.
	/// </summary>
	private bool itemConsumed;
	/// <summary>
	/// Refresh and Refine both compare with ==, so this level is the cap and no higher level is
	/// expected.
	/// </summary>
	private readonly int maxLevel = 30;

	/// <summary>
	/// When enable is true, data comes from GameData.itemList by id and ip may be null; when false,
	/// ip is the only data source and must not be null.
	/// </summary>
	public void Init(long id, Action mRefresh, bool enable, ItemProperty ip = null)
	{
		this.itemID = id;
		this.mainRefresh = mRefresh;
		this.enableRefine = enable;
		this.itemProperty = ip;
		this.refineRoot = base.gameObject.GetComponent<dfControl>();
		dfControl attrPanel = this.refineRoot.Find("AttrPanel");
		this.beforeAttr = (attrPanel.Find("value") as dfLabel);
		dfControl refineResultPanel = this.refineRoot.Find("RefineResult");
		this.afterAttr = (refineResultPanel.Find("value") as dfLabel);
		this.attrChange = (refineResultPanel.Find("change") as dfLabel);
		this.refineBtn = this.refineRoot.Find("RefineBtn");
		this.costLabel = (this.refineRoot.Find("ItemCount") as dfLabel);
		this.icon = (this.refineRoot.Find("icon") as dfSprite);
		this.smallIcon = (this.refineRoot.Find("smallicon") as dfSprite);
		this.costItem = (this.refineRoot.Find("costItem") as dfLabel);
		this.costConfig = JSONConfigManager.GetConfigData("talisman_intensify_cost");
		this.valueConfig = JSONConfigManager.GetConfigData("talisman_intensify_value");
		this.refineBtn.Click += this.Refine;
		if (this.enableRefine)
		{
			this.quality = GameData.itemList[this.itemID].Config.quality;
			this.typeID = GameData.itemList[this.itemID].typeID;
		}
		else
		{
			this.quality = this.itemProperty.Config.quality;
			this.typeID = this.itemProperty.typeID;
		}
		// Refresh must run after the configs, quality and typeID are set, because every cost and
		// attribute lookup depends on them.
		this.Refresh();
		MsgHandler.RegistRequestFun(eMsgRequestType.REQUEST_ITEM_INTENSIFY, new MsgHandler.MsgEventHandler(this.ReceiveResult));
	}

	/// <summary>
	/// Re-reads level and subtype each time, so it shows the new level after a server reply without
	/// needing Init again.
	/// </summary>
	private void Refresh()
	{
		if (this.enableRefine)
		{
			this.level = GameData.itemList[this.itemID].IntensifyLevel;
			this.subtype = (ItemSubType)GameData.itemList[this.itemID].Config.subType;
		}
		else
		{
			this.level = this.itemProperty.IntensifyLevel;
			this.subtype = (ItemSubType)this.itemProperty.Config.subType;
		}
		string propertyName = StrDict.GetPropertyName(5, this.GetAttrName(this.subtype));
		string propertyName2 = StrDict.GetPropertyName(5, this.GetAttrName2(this.subtype));
		CommonUtil.SetIcon(this.icon, 5, this.typeID, false);
		this.beforeAttr.Text = StrDict.GetStr("talisman_refine_level") + this.level + "\n" + propertyName + ": " + this.GetAttr(this.subtype, this.level) + "\n" + propertyName2 + ": " + this.GetAttr2(this.subtype, this.level);
		if (!this.enableRefine)
		{
			this.refineBtn.IsVisible = false;
			this.costLabel.IsVisible = false;
			this.refineRoot.Find("xuantieshi").IsVisible = false;
		}
		// At the cap, the next-level and cost fields are cleared and the button is greyed, and the
		// method returns before any next-level config lookup.
		if (this.level == this.maxLevel)
		{
			this.afterAttr.Text = string.Empty;
			this.attrChange.Text = string.Empty;
			this.costItem.Text = "max_level_reached";
			this.costLabel.Text = "0";
			this.smallIcon.IsVisible = false;
			this.refineBtn.IsGray = true;
			return;
		}
		if (this.quality == 1)
		{
			CommonUtil.SetIcon(this.smallIcon, 5, HorseAndBookRefineHandle.RefineCostMap[this.subtype], false);
			if (this.enableRefine)
			{
				this.costItem.Text = CommonUtil.GetObjectName(5, HorseAndBookRefineHandle.RefineCostMap[this.subtype]) + "x" + this.GetRefineCost(this.subtype, this.level) + "/" + GameData.GetItemCountByType(HorseAndBookRefineHandle.RefineCostMap[this.subtype]);
			}
			else
			{
				this.costItem.Text = string.Empty;
			}
		}
		else
		{
			CommonUtil.SetIcon(this.smallIcon, 5, this.typeID, false);
			if (this.enableRefine)
			{
				// The owned count shown is one less than the player's total of this type.
				this.costItem.Text = CommonUtil.GetObjectName(5, this.typeID) + "x" + this.GetRefineCost(this.subtype, this.level) + "/" + (GameData.GetItemCountByType(this.typeID) - 1);
			}
			else
			{
				this.costItem.Text = string.Empty;
			}
		}
		this.afterAttr.Text = StrDict.GetStr("talisman_refine_level") + (this.level + 1) + "\n" + propertyName + ": " + this.GetAttr(this.subtype, this.level) + "\n" + propertyName2 + ": " + this.GetAttr2(this.subtype, this.level);
		// Shows the gain from this level to the next for each attribute; for example, if the
		// config gives 100 at this level and 120 at the next, it shows (+20).
		this.attrChange.Text = string.Concat(new object[]
		{
			"\n(+",
			this.GetAttr(this.subtype, this.level + 1) - this.GetAttr(this.subtype, this.level),
			")\n(+",
			this.GetAttr2(this.subtype, this.level + 1) - this.GetAttr2(this.subtype, this.level),
			")"
		});
		this.costLabel.Text = this.GetRefineCostSilver(this.subtype, this.level).ToString();
	}

	/// <summary>
	/// A response_type of "0" counts as success; the wait overlay is stopped whatever the result,
	/// matching the Start in Refine.
	/// </summary>
	public void ReceiveResult(Dictionary<string, object> msg)
	{
		if (System.Convert.ToInt32(msg["response_type"] as string) == 0)
		{
			this.itemConsumed = true;
			this.Refresh();
			this.mainRefresh();
		}
		WaitUIHandle.Stop(false);
	}

	/// <summary>
	/// The checks run in order (level cap, materials, silver), and each failure shows a hint and
	/// sends nothing.
	/// </summary>
	public void Refine(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (this.level == this.maxLevel)
		{
			CommonUtil.DisplayHint("max_level_reached");
			return;
		}
		if (this.quality == 1)
		{
			if (GameData.GetItemCountByType(HorseAndBookRefineHandle.RefineCostMap[this.subtype]) < this.GetRefineCost(this.subtype, this.level))
			{
				CommonUtil.DisplayHint(string.Format(StrDict.GetStr("shop_buy_tip1"), CommonUtil.GetObjectName(5, HorseAndBookRefineHandle.RefineCostMap[this.subtype])));
				return;
			}
		}
		else if (GameData.GetItemCountByType(this.typeID) < this.GetRefineCost(this.subtype, this.level))
		{
			CommonUtil.DisplayHint(string.Format(StrDict.GetStr("shop_buy_tip1"), CommonUtil.GetObjectName(5, this.typeID)));
			return;
		}
		if (GameData.roleProperty.SilverCoin < this.GetRefineCostSilver(this.subtype, this.level))
		{
			CommonUtil.DisplayHint("less_silver_tip_title");
			return;
		}
		Dictionary<string, object> request = new Dictionary<string, object>();
		// Always reads from GameData.itemList, so this path depends on the item id being present
		// there, as in the enabled mode.
		request["order"] = GameData.itemList[this.itemID].EquipOrder;
		request["id"] = this.itemID;
		Network.SendCommonMsg(eMsgEventID.TALISMAN_INTENSIFY, request);
		WaitUIHandle.Start(20, "wait_server_tip_default");
	}

	/// <summary>
	/// valueConfig is keyed by subtype number, then quality, then level, and holds an array whose
	/// index 0 is the first attribute; GetAttr2 reads index 1.
	/// </summary>
	private int GetAttr(ItemSubType subtype, int level)
	{
		return System.Convert.ToInt32(this.valueConfig[((int)subtype).ToString()][this.quality.ToString()][level.ToString()][0]);
	}

	private int GetAttr2(ItemSubType subtype, int level)
	{
		return System.Convert.ToInt32(this.valueConfig[((int)subtype).ToString()][this.quality.ToString()][level.ToString()][1]);
	}

	/// <summary>
	/// The property ids come from the subtype's plus_fields array, with index 0 for the first
	/// attribute and 1 for the second, and are passed to StrDict.GetPropertyName.
	/// </summary>
	private int GetAttrName(ItemSubType subtype)
	{
		return System.Convert.ToInt32(this.valueConfig[((int)subtype).ToString()]["plus_fields"][0]);
	}

	private int GetAttrName2(ItemSubType subtype)
	{
		return System.Convert.ToInt32(this.valueConfig[((int)subtype).ToString()]["plus_fields"][1]);
	}

	/// <summary>
	/// costConfig holds an array per subtype indexed by quality minus one, so quality 1 reads index
	/// 0, and each entry is keyed by level with need_item and need_money fields.
	/// </summary>
	private int GetRefineCost(ItemSubType subtype, int level)
	{
		return System.Convert.ToInt32(this.costConfig[((int)subtype).ToString()][this.quality - 1][level.ToString()]["need_item"]);
	}

	private int GetRefineCostSilver(ItemSubType subtype, int level)
	{
		return System.Convert.ToInt32(this.costConfig[((int)subtype).ToString()][this.quality - 1][level.ToString()]["need_money"]);
	}

	private void OnDestroy()
	{
		this.refineBtn.Click -= this.Refine;
		MsgHandler.UnRegistRequestFun(eMsgRequestType.REQUEST_ITEM_INTENSIFY, new MsgHandler.MsgEventHandler(this.ReceiveResult));
		// Only refreshes the list if the current item list is an EquipListUIHandle.
		if (this.itemConsumed)
		{
			EquipListUIHandle equipListUIHandle = ItemListUIHandleBase.itemList as EquipListUIHandle;
			if (equipListUIHandle != null)
			{
				equipListUIHandle.RefreshTalismanList();
			}
		}
	}
}
