/*
 * Drives the equipment upgrade panel for one item, the entry in GameData.itemList keyed by ItemID.
 * Create instantiates the prefab and sets ItemID. Start then finds the controls, fills the cost
 * and attribute rows, and registers button and network handlers, which OnDestroy removes. Both
 * buttons send SEND_EQUIP_UPGRADE with is_auto 0 or 1. OnUpgradeResult answers a success with
 * staggered effects and floating per-attribute gains, then refreshes costs and current values. Two
 * static maps pick which attribute ids each armor subtype shows.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EquipUpgradeUIHandler : MonoBehaviour
{
    /// <summary>
    /// For each armor subtype, the attribute ids shown as current values; index i fills the row
    /// AttrPanel/attr{i}. Only the five armor subtypes have entries, so an item of any other
    /// subtype makes the indexer throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<ItemSubType, List<int>> CurAttrMap;
    /// <summary>
    /// Same layout, but these ids key the per-level increases in item_delta_data read by
    /// ShowAddInfo and ShowAddProperty.
    /// </summary>
    private static Dictionary<ItemSubType, List<int>> AddAttrMap;
    /// <summary>
    /// Start overwrites these public control fields by child path, so the prefab hierarchy must
    /// keep those names.
    /// </summary>
    public dfLabel CurCopper;
    public dfLabel CurSilver;
    public dfControl EffectPanel;
    /// <summary>
    /// Key into GameData.itemList; Create sets it right after AddComponent, before Start reads it.
    /// </summary>
    public long ItemID;
    public dfButton UpgradeBtn;
    public dfButton AutoUpgradeBtn;

    /// <summary>
    /// A static constructor runs once before the type is first used, so both maps exist before any
    /// instance's Start.
    /// </summary>
    static EquipUpgradeUIHandler()
    {
        Dictionary<ItemSubType, List<int>> attrMap = new Dictionary<ItemSubType, List<int>>();
        attrMap.Add(ItemSubType.ARMOR_HEAD, new List<int> { 0xbf, 0xc3 });
        attrMap.Add(ItemSubType.ARMOR_ARM, new List<int> { 0xc3, 0xc2 });
        attrMap.Add(ItemSubType.ARMOR_CLOTH, new List<int> { 0xc3, 0xc1 });
        attrMap.Add(ItemSubType.ARMOR_SHOE, new List<int> { 0xc3, 0xc5 });
        attrMap.Add(ItemSubType.ARMOR_BELT, new List<int> { 0xc3, 0xc4 });
        CurAttrMap = attrMap;
        attrMap = new Dictionary<ItemSubType, List<int>>();
        attrMap.Add(ItemSubType.ARMOR_HEAD, new List<int> { 0x47, 0x4b });
        attrMap.Add(ItemSubType.ARMOR_ARM, new List<int> { 0x4b, 0x4a });
        attrMap.Add(ItemSubType.ARMOR_CLOTH, new List<int> { 0x4b, 0x49 });
        attrMap.Add(ItemSubType.ARMOR_SHOE, new List<int> { 0x4b, 0x4d });
        attrMap.Add(ItemSubType.ARMOR_BELT, new List<int> { 0x4b, 0x4c });
        AddAttrMap = attrMap;
    }

    public static EquipUpgradeUIHandler Create(GameObject root, ItemProperty IP)
    {
        // The loaded resource is cast with as, so a missing or non-GameObject prefab yields null
        // here.
        GameObject panel = UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/EquipUI/EquipUpgradePanel")) as GameObject;
        panel.transform.parent = root.transform;
        EquipUpgradeUIHandler handler = panel.AddComponent(typeof(EquipUpgradeUIHandler)) as EquipUpgradeUIHandler;
        handler.ItemID = IP.ID;
        return handler;
    }

    public void OnClickUpgradeBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // At or above TopLevel the click only shows a hint and sends nothing.
        if (GameData.itemList[this.ItemID].Level >= GameData.itemList[this.ItemID].TopLevel)
        {
            CommonUtil.DisplayHint("max_level_reached");
        }
        else
        {
            // is_auto 0 marks a single upgrade; OnUpgradeResult reads is_auto back from the reply
            // to choose the boost effect.
            Dictionary<string, object> dataObj = new Dictionary<string, object>
            {
                { 
                    "equip_id",
                    this.ItemID
                },
                { 
                    "equip_order",
                    GameData.itemList[this.ItemID].EquipOrder
                },
                { 
                    "is_auto",
                    0
                }
            };
            Network.SendCommonMsg(eMsgEventID.SEND_EQUIP_UPGRADE, dataObj);
        }
    }

    public void OnClickAutoUpgradeBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // While the tutorial sits at state index 11, the click only reports completion to the
        // tutorial and sends no upgrade, even at max level.
        if (Tutorial.GetInstance().GetStateIndex() == 11)
        {
            Tutorial.GetInstance().SendStateComplete(0x1c, this.ItemID, string.Empty);
        }
        else if (GameData.itemList[this.ItemID].Level >= GameData.itemList[this.ItemID].TopLevel)
        {
            CommonUtil.DisplayHint("max_level_reached");
        }
        else
        {
            // Only the auto path opens the waiting overlay, but OnUpgradeResult stops it for any
            // reply.
            WaitUIHandle.Start(20, "wait_server_tip_default");
            Dictionary<string, object> dataObj = new Dictionary<string, object>
            {
                { 
                    "equip_id",
                    this.ItemID
                },
                { 
                    "equip_order",
                    GameData.itemList[this.ItemID].EquipOrder
                },
                { 
                    "is_auto",
                    1
                }
            };
            Network.SendCommonMsg(eMsgEventID.SEND_EQUIP_UPGRADE, dataObj);
        }
    }

    /// <summary>
    /// Removing fresh delegate instances works because delegate equality compares target and
    /// method.
    /// </summary>
    private void OnDestroy()
    {
        ((dfControl) this.UpgradeBtn).Click -= new MouseEventHandler(this.OnClickUpgradeBtn);
        ((dfControl) this.AutoUpgradeBtn).Click -= new MouseEventHandler(this.OnClickAutoUpgradeBtn);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_EQUIP_UPGRADE, new MsgHandler.MsgEventHandler(this.OnUpgradeResult));
    }

    public void OnUpgradeResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        // Only response_type 0 plays effects and refreshes; any other reply just closes the
        // overlay.
        if (msg["response_type"].ToInt() == 0)
        {
            // Worked example: old_level 5 and new_level 8 give levelsGained 3.
            int levelsGained = msg["new_level"].ToInt() - msg["old_level"].ToInt();
            // Auto upgrades and single-level gains use UI_Boost_4-2. A manual reply gaining 3
            // levels plays UI_Boost_4.
            if ((((string) msg["is_auto"]) == "1") || (levelsGained <= 1))
            {
                base.StartCoroutine(this.PlayDelayEffect("UI_Boost_4-2", 0.6f, new Vector3(0f, 0.102f, -0.6f)));
            }
            else
            {
                base.StartCoroutine(this.PlayDelayEffect("UI_Boost_4", 0.6f, new Vector3(0f, 0.102f, -0.6f)));
            }
            // The gained-level digits appear after the same 0.6 s delay as the boost effect, lower
            // on the panel.
            base.StartCoroutine(this.PlayLevelEffect(levelsGained, 0.6f, new Vector3(0f, -0.179f, -0.6f)));
            PlayEffect(this.EffectPanel, "UI_weaponUp", new Vector3(0f, 0f, 0f));
            // The floating lines scale with levelsGained. RefreshCurInfo then re-reads costs and
            // values from GameData.
            this.ShowAddProperty(levelsGained);
            this.RefreshCurInfo();
            QuestUIHandle.PopComplete();
        }
    }

    /// <summary>
    /// Adds SelfDestroy so the instance removes itself, then parents it under root at the local
    /// position. Both the immediate and the delayed effects use this.
    /// </summary>
    public static void PlayEffect(dfControl root, string EffectName, Vector3 position)
    {
        GameObject effect = UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadResource(CommonUtil.Strcat("Effect/_UIEffects/{0}", EffectName))) as GameObject;
        effect.AddComponent<SelfDestroy>();
        effect.transform.parent = root.transform;
        effect.transform.localPosition = position;
    }

    public void ShowAddProperty(int AddLevel)
    {
        ItemProperty property = GameData.itemList[this.ItemID];
        // Uses AddAttrMap, so the same subtype rule as CurAttrMap applies.
        List<int> addAttrIds = AddAttrMap[(ItemSubType) property.Config.subType];
        JObject configData = JSONConfigManager.GetConfigData("item_delta_data");
        for (int i = 0; i < addAttrIds.Count; i++)
        {
            StringBuilder builder = new StringBuilder();
            string propertyName = StrDict.GetPropertyName(5, addAttrIds[i]);
            // The per-level delta is multiplied by AddLevel and truncated by the int cast. For
            // example, 2.5 per level over 3 levels gives 7.5 and shows "+7".
            int addValue = (int) (configData[property.Config.typeID.ToString()][addAttrIds[i].ToString()].ToFloat() * AddLevel);
            builder.Append(propertyName);
            builder.Append(" +");
            builder.Append(addValue);
            // Line i starts at 2 s + i × 0.6 s, so two attributes float in at 2.0 s and 2.6 s.
            base.StartCoroutine(this.ShowOnePorperty(builder.ToString(), 2f + (i * 0.6f)));
        }
    }

    /// <summary>
    /// The text is set through the prefab root, which the as-cast needs to be a dfLabel.
    /// </summary>
    private IEnumerator ShowOnePorperty(string text, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        dfControl hintLine = this.EffectPanel.AddPrefab("UIPanel/MingjiangUI/attr_hintfly");
        hintLine.RelativePosition = new Vector3(-90f, 100f, 0f);
        (hintLine as dfLabel).Text = text;
    }

    private IEnumerator PlayDelayEffect(string EffectName, float seconds, Vector3 position)
    {
        yield return new WaitForSeconds(seconds);
        PlayEffect(this.EffectPanel, EffectName, position);
    }

    /// <summary>
    /// Picks the one- or two-digit prefab, then sets each digit as the start frame of that digit's
    /// sprite animation.
    /// </summary>
    private IEnumerator PlayLevelEffect(int level, float seconds, Vector3 position)
    {
        yield return new WaitForSeconds(seconds);
        string effectPath;
        if (level < 10)
        {
            effectPath = "Effect/_UIEffects/UI_LVUP_1digit";
        }
        else
        {
            effectPath = "Effect/_UIEffects/UI_LVUP_2digit";
        }
        GameObject levelUP = UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadResource(effectPath)) as GameObject;
        levelUP.AddComponent<SelfDestroy>();
        levelUP.transform.parent = this.EffectPanel.transform;
        levelUP.transform.localPosition = position;
        NcSpriteAnimation firstDigit = levelUP.transform.Find("num_1").GetComponent<NcSpriteAnimation>();
        // Level 7 sets num_1 to frame 7. Level 12 sets num_1 to frame 1 and num_2 to frame 2.
        if (level < 10)
        {
            firstDigit.m_nStartFrame = level;
        }
        else
        {
            firstDigit.m_nStartFrame = level / 10;
            NcSpriteAnimation secondDigit = levelUP.transform.Find("num_2").GetComponent<NcSpriteAnimation>();
            secondDigit.m_nStartFrame = level % 10;
        }
    }

    /// <summary>
    /// Start calls this after the buttons are looked up, since subscribing needs the controls.
    /// OnDestroy undoes all three subscriptions.
    /// </summary>
    public void RegisterAllEvent()
    {
        ((dfControl) this.UpgradeBtn).Click += new MouseEventHandler(this.OnClickUpgradeBtn);
        ((dfControl) this.AutoUpgradeBtn).Click += new MouseEventHandler(this.OnClickAutoUpgradeBtn);
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_EQUIP_UPGRADE, new MsgHandler.MsgEventHandler(this.OnUpgradeResult));
    }

    /// <summary>
    /// Shows the single-level increase per row, truncated to int, in each AddValue label.
    /// </summary>
    public void ShowAddInfo()
    {
        ItemProperty property = GameData.itemList[this.ItemID];
        List<int> addAttrIds = AddAttrMap[(ItemSubType) property.Config.subType];
        JObject configData = JSONConfigManager.GetConfigData("item_delta_data");
        for (int i = 0; i < addAttrIds.Count; i++)
        {
            dfLabel label = base.gameObject.transform.Find(CommonUtil.Strcat("AttrPanel/attr{0}/AddValue", i)).GetComponent<dfLabel>();
            int addValue = (int) configData[property.Config.typeID.ToString()][addAttrIds[i].ToString()].ToFloat();
            label.Text = CommonUtil.Strcat("+{0}", addValue);
        }
    }

    public void RefreshCurInfo()
    {
        ItemProperty property = GameData.itemList[this.ItemID];
        JObject configData = JSONConfigManager.GetConfigData("equip_upgrade_base_cost");
        // The cost row index is Level - 1, so a level 1 item reads the first entry of its rarity's
        // list. need_item and need_money come from the same row.
        int itemCost = (int) configData[property.Config.rarity.ToString()][property.Level - 1]["need_item"];
        int silverCost = (int) configData[property.Config.rarity.ToString()][property.Level - 1]["need_money"];
        // The owned count of this fixed item type is what gets compared with need_item.
        int itemCountByType = GameData.GetItemCountByType(1090001);
        int silverCoin = GameData.roleProperty.SilverCoin;
        // Both labels read cost/owned, e.g. "30/12" for 30 needed and 12 owned.
        this.CurCopper.Text = string.Format("{0}/{1}", itemCost, itemCountByType);
        this.CurSilver.Text = string.Format("{0}/{1}", silverCost, silverCoin);
        // A label takes the first color when the owned amount is below the cost, otherwise the
        // second. With 12 owned against 30 needed, it takes the first.
        this.CurCopper.Color = (itemCountByType < itemCost) ? ((Color) new Color32(0xff, 0x3a, 0x3a, 0xff)) : ((Color) new Color32(0xff, 0xfc, 0xca, 0xff));
        this.CurSilver.Color = (silverCoin < silverCost) ? ((Color) new Color32(0xff, 0x3a, 0x3a, 0xff)) : ((Color) new Color32(0xff, 0xfc, 0xca, 0xff));
        // Each row's name and current value come from the same attribute id. The value is read
        // from itemData and truncated to int.
        for (int i = 0; i < CurAttrMap[(ItemSubType) property.Config.subType].Count; i++)
        {
            dfLabel label = base.gameObject.transform.Find(CommonUtil.Strcat("AttrPanel/attr{0}/name", i)).GetComponent<dfLabel>();
            label.Text = StrDict.GetPropertyName(5, CurAttrMap[(ItemSubType) property.Config.subType][i]);
            dfLabel valueLabel = base.gameObject.transform.Find(CommonUtil.Strcat("AttrPanel/attr{0}/CurValue", i)).GetComponent<dfLabel>();
            valueLabel.Text = ((int) property.itemData[CurAttrMap[(ItemSubType) property.Config.subType][i]].ToFloat()).ToString();
        }
    }


    /// <summary>
    /// The order matters: controls are found before RefreshCurInfo and ShowAddInfo write to them,
    /// and events are registered last.
    /// </summary>
    private void Start()
    {
        this.UpgradeBtn = base.gameObject.transform.Find("UpgradeBtn").GetComponent<dfButton>();
        this.AutoUpgradeBtn = base.gameObject.transform.Find("AutoUpgradeBtn").GetComponent<dfButton>();
        this.CurCopper = base.gameObject.transform.Find("consume/CurCopper").GetComponent<dfLabel>();
        this.CurSilver = base.gameObject.transform.Find("consume/CurSilver").GetComponent<dfLabel>();
        this.EffectPanel = base.gameObject.transform.Find("effect").GetComponent<dfPanel>();
        dfSprite icon = base.gameObject.transform.Find("Sprite2/icon").GetComponent<dfSprite>();
        CommonUtil.SetIcon(icon, 5, GameData.itemList[this.ItemID].typeID, false);
        this.RefreshCurInfo();
        this.ShowAddInfo();
        this.RegisterAllEvent();
        // The tutorial step gets the auto-upgrade button as its only control and the item id as
        // its only argument.
        dfControl[] tutorialControls = new dfControl[1];
        tutorialControls[0] = this.AutoUpgradeBtn;
        long[] argv = new long[] { this.ItemID };
        Tutorial.GetInstance().ProcessTutorial(15, null, argv, tutorialControls);
    }
}
