/*
 * Builds a preview of what a player gets back when a cortege card, an equipment item or a talisman
 * is reverted, or when several corteges are resolved. Each public entry point turns the object's
 * level, experience, skill levels, advance level and refine or intensify counts into a list of
 * DisplayItem rewards, using cost tables and percentage rates read through RevertPreviewConfig,
 * and passes that list to ShowPreview. ShowPreview adds the panel prefab to the last active GUI
 * manager, attaches a RevertPreview component, merges duplicate entries and calls Init. Init
 * builds one row per entry and wires the two buttons. The caller's callback runs only from the
 * confirm handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class RevertPreview : MonoBehaviour
{
    /// <summary>
    /// Set by Init and invoked by Comfirm; Cancel closes the panel without calling it.
    /// </summary>
    private Action callback;
    /// <summary>
    /// Both button references are kept so OnDestroy can remove the handlers that Init attached.
    /// </summary>
    private dfControl comfirm;
    private dfControl cancel;

    /// <summary>
    /// Merging must happen before Init, because Init draws one row per list entry and would
    /// otherwise show the same reward twice.
    /// </summary>
    public static void ShowPreview(System.Collections.ArrayList itemList, Action cb)
    {
        dfGUIManager guiManager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject previewPanel = ResourceManager.Instance.LoadResource("UIPanel/LianhunUI/RevertPreview") as GameObject;
        dfControl control = guiManager.AddPrefab(previewPanel);
        var preview = control.gameObject.AddComponent<RevertPreview>();
        itemList = CombineItemList(itemList);
        preview.Init(itemList, cb);
    }

    /// <summary>
    /// Merges entries that share both objectType and attachType, in place. The first occurrence is
    /// kept, later duplicates add their count into it and are removed, so the order of first
    /// appearance is preserved. Example: [ITEM 1090001 x3, CRISTAL x50, ITEM 1090001 x2] becomes
    /// [ITEM 1090001 x5, CRISTAL x50].
    /// </summary>
    private static System.Collections.ArrayList CombineItemList(System.Collections.ArrayList itemList)
    {
        // Outer key is objectType, inner key is attachType, and the value is the first DisplayItem
        // seen for that pair, which receives the merged counts.
        var tempDic = new Dictionary<int, Dictionary<int, DisplayItem>>();
        for (int i = 0; i < itemList.Count; i++)
        {
            DisplayItem item = itemList[i] as DisplayItem;
            if (!tempDic.ContainsKey(item.objectType))
            {
                tempDic.Add(item.objectType, new Dictionary<int, DisplayItem>() { { item.attachType, item } });
            }
            else if (!tempDic[item.objectType].ContainsKey(item.attachType))
            {
                tempDic[item.objectType].Add(item.attachType, item);
            }
            else
            {
                var t_item = tempDic[item.objectType][item.attachType];
                t_item.attachCount += item.attachCount;
                // After RemoveAt the next element shifts into index i, so i is stepped back to
                // keep that element from being skipped.
                itemList.RemoveAt(i);
                i--;
            }
        }
        return itemList;
    }

    /// <summary>
    /// Must run after the prefab is added, since it looks up ListPanel, SureButton and CancelButton
    /// inside the panel's own dfControl.
    /// </summary>
    private void Init(System.Collections.ArrayList itemList, Action cb)
    {
        dfControl mainPanel = this.gameObject.GetComponent<dfControl>();
        dfScrollPanel listPanel = mainPanel.Find("ListPanel") as dfScrollPanel;
        comfirm = mainPanel.Find("SureButton");
        cancel = mainPanel.Find("CancelButton");
        // These subscriptions are matched one for one by the removals in OnDestroy.
        comfirm.Click += Comfirm;
        cancel.Click += Cancel;
        callback = cb;

        // 生成对应数量的Item
        for (int i = 0; i < itemList.Count; i++)
        {
            // Each row is a fresh prefab added to the scroll panel, filled from the entry at the
            // same index.
            dfControl itemPanel = listPanel.AddPrefab("UIPanel/LianhunUI/RevertPreviewItem");
            dfLabel name = itemPanel.Find("Name1").GetComponent<dfLabel>();
            dfSprite debris = itemPanel.Find("Debris1").GetComponent<dfSprite>();
            dfSprite sprite = itemPanel.Find("Sprite1").GetComponent<dfSprite>();
            DisplayItem item = (DisplayItem)itemList[i];
            // The row label reads "name x count", with the count passed through
            // TrasformSliverCount as a string.
            name.Text = CommonUtil.Strcat("{0}x{1}", CommonUtil.GetObjectName(item.objectType, item.attachType), CommonUtil.TrasformSliverCount(item.attachCount.ToString()));
            CommonUtil.SetIcon(sprite, item.objectType, item.attachType, false);
            CommonUtil.SetRewardNameColor(name, item.objectType, item.attachType);
        }
    }

    /// <summary>
    /// Detaches the click handlers so the buttons keep no references to this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        comfirm.Click -= Comfirm;
        cancel.Click -= Cancel;
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so this component still exists while
    /// the callback runs.
    /// </summary>
    private void Comfirm(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
        callback();
    }

    /// <summary>
    /// Closes the preview without invoking the stored callback.
    /// </summary>
    private void Cancel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }

    #region 布阵
    /// <summary>
    /// Reverting keeps the card, so the list is built with Resolve left false and includes the
    /// cortege card itself.
    /// </summary>
    public static void CortegeRevertPreview(CortegeProperty cp, System.Action cb)
    {
        var itemList = GetCortegeRevertPreview(cp);
        ShowPreview(itemList, cb);
    }
    #endregion

    #region 装备

    /// <summary>
    /// Level refunds use the rarity's total upgrade cost up to Level - 1. Each amount is scaled
    /// first by its own percentage rate and then by the EquipExpectation coefficient, and it is
    /// rounded up after each step.
    /// </summary>
    public static void EquipRevertPreview(ItemProperty ip, System.Action cb)
    {
        var itemList = new System.Collections.ArrayList();
        int cost_silver = 0;

        //等级
        float coefficient = (float)DataInterface.JRecoveryConfig.GetData(DataInterface.eRecoveryConfigIndex.EquipExpectation);
        ItemConfig itemConfig = ItemProperty.GetItemConfig(ip.typeID);
        if (ip.Level > 1)
        {
            int upgradeItem = DataInterface.JEquipUpgradeAllCost.GetNeedItem(itemConfig.rarity, ip.Level - 1);
            int upgradeSilver = DataInterface.JEquipUpgradeAllCost.GetNeedCoin(itemConfig.rarity, ip.Level - 1);

            // Worked example: 10 upgrade items at a rate of 50 gives 5, and a coefficient of 0.9
            // then gives CeilToInt(4.5) = 5.
            upgradeItem = Mathf.CeilToInt(upgradeItem * (float)RevertPreviewConfig.equipLevelToUpgradeItem / 100);
            upgradeSilver = Mathf.CeilToInt(upgradeSilver * (float)RevertPreviewConfig.equipLevelToSilver / 100);

            upgradeItem = Mathf.CeilToInt(upgradeItem * coefficient);
            upgradeSilver = Mathf.CeilToInt(upgradeSilver * coefficient);

            if (upgradeItem > 0)
            {
                var item = new DisplayItem();
                item.objectType = (int)ObjectType.ITEM;
                item.attachType = 1090001;
                item.attachCount = upgradeItem;
                itemList.Add(item);
            }

            // Silver is only accumulated here. It is emitted once, after the refine refund, as a
            // single CRISTAL entry.
            cost_silver += upgradeSilver;
        }

        //精炼
        if (ip.IntensifyCount > 0)
        {
            // Refines are refunded from IntensifyCount and their own rate alone. For example, 7
            // refines at a rate of 30 gives CeilToInt(2.1) = 3.
            int cost_refineStuff = Mathf.CeilToInt(ip.IntensifyCount * 1.0f * (float)RevertPreviewConfig.equipRefineToRefineItem / 100);
            if (cost_refineStuff > 0)
            {
                var item = new DisplayItem();
                item.objectType = (int)ObjectType.ITEM;
                item.attachType = 1090002;
                item.attachCount = cost_refineStuff;
                itemList.Add(item);
            }
        }

        // The CRISTAL entry leaves attachType at 0 and is added only when some silver is owed.
        if (cost_silver > 0)
        {
            var silver = new DisplayItem();
            silver.objectType = (int)ObjectType.CRISTAL;
            silver.attachCount = cost_silver;
            itemList.Add(silver);
        }

        // The equipment itself comes back as one ITEM entry with count 1.
        var equip = new DisplayItem();
        equip.objectType = (int)ObjectType.ITEM;
        equip.attachType = ip.typeID;
        equip.attachCount = 1;
        itemList.Add(equip);

        ShowPreview(itemList, cb);
    }

    public static void TalismanRevertPreview(ItemProperty ip, System.Action cb)
    {
        var itemList = new System.Collections.ArrayList();
        float coefficient = 1;

        ItemConfig itemConfig = ItemProperty.GetItemConfig(ip.typeID);
        int cost_silver = 0;
        //兵符 等级
        if (ip.Level > 1)
        {
            // For attack and defense talismans, the exp of every completed level (1 to Level - 1),
            // multiplied by that level's money rate, is summed. The current level's CurExp is then
            // added at the current level's rate. For example, Level 3 sums levels 1 and 2, then
            // adds CurExp times the level 3 rate, before the talismanLevelToSilver percentage is
            // applied.
            if (itemConfig.subType == (int)ItemSubType.TALISMAN_ATTACK
                || itemConfig.subType == (int)ItemSubType.TALISMAN_DEFENSE)
            {
                //兵符等级经验返回
                for (int i = 1; i < ip.Level; i++)
                {
                    cost_silver += DataInterface.JTalismanUpgradeCost.GetExp(itemConfig.subType, itemConfig.rarity, i)
                        * DataInterface.JTalismanUpgradeCost.GetMonyeRate(itemConfig.subType, itemConfig.rarity, i);
                }
                //当前等级经验返回
                cost_silver += ip.CurExp * DataInterface.JTalismanUpgradeCost.GetMonyeRate(itemConfig.subType, itemConfig.rarity, ip.Level);
                //经验转化银两系数
                cost_silver = Mathf.CeilToInt(cost_silver * (float)RevertPreviewConfig.talismanLevelToSilver / 100);
                //兵符升级经验道具
                var exp_item = new DisplayItem();
                // The refund also includes one exp item whose id depends on the subtype; its count
                // stays 1 whatever the amount of exp.
                exp_item.objectType = (int)ObjectType.ITEM;
                if (itemConfig.subType == (int)ItemSubType.TALISMAN_ATTACK)
                {
                    exp_item.attachType = 3071014;
                }
                else if (itemConfig.subType == (int)ItemSubType.TALISMAN_DEFENSE)
                {
                    exp_item.attachType = 3061017;
                }
                exp_item.attachCount = 1;
                itemList.Add(exp_item);
            }
            else if (itemConfig.subType == (int)ItemSubType.TALISMAN_JEWELRY)
            {
                //饰品等级返还
                int cost_item = 0;
                // Jewelry talismans refund silver and an upgrade item from the jewellery cost
                // table for levels 1 to Level - 1, each scaled by its own rate. Subtypes that are
                // neither attack, defense nor jewelry get no level refund.
                for (int i = 1; i < ip.Level; i++)
                {
                    cost_silver += DataInterface.JJewelleryUpgradeCost.GetSilver(itemConfig.rarity, i);
                    cost_item += DataInterface.JJewelleryUpgradeCost.GetItem(itemConfig.rarity, i);
                }
                //升级银两
                cost_silver = Mathf.CeilToInt(cost_silver * (float)RevertPreviewConfig.talismanLevelToSilver / 100);
                //升级道具
                cost_item = Mathf.CeilToInt(cost_item * (float)RevertPreviewConfig.talismanLevelToItem / 100);
                if (cost_item > 0)
                {
                    var upgrade = new DisplayItem();
                    upgrade.objectType = (int)ObjectType.ITEM;
                    upgrade.attachType = 1090016;
                    upgrade.attachCount = cost_item;
                    itemList.Add(upgrade);
                }
            }
        }

        //兵符 强化
        if (ip.IntensifyLevel > 0)
        {
            // Intensify totals come from the all-cost table, looked up by subtype, quality and the
            // current IntensifyLevel. The silver and item parts are each rounded up after their
            // own rate is applied.
            ItemSubType subType = (ItemSubType)itemConfig.subType;
            int cost_silver_inten = DataInterface.JTalismanIntensifyAllCost.GetMoney(subType, itemConfig.quality, ip.IntensifyLevel);
            int cost_item_inten = DataInterface.JTalismanIntensifyAllCost.GetItem(subType, itemConfig.quality, ip.IntensifyLevel);
            //强化银两返回
            cost_silver_inten = Mathf.CeilToInt(cost_silver_inten * (float)RevertPreviewConfig.talismanIntensifyToSilver / 100);
            //兵符强化道具返回
            cost_item_inten = Mathf.CeilToInt(cost_item_inten * (float)RevertPreviewConfig.talismanIntensifyToItem / 100);
            cost_silver += cost_silver_inten;
            int id = 0;
            // Quality 1 maps to a fixed item id for defense or attack and stays 0 for any other
            // subtype; other qualities use the config's typeID. The entry is added even when its
            // count is 0. If the id equals the talisman's own id, CombineItemList folds it into
            // the talisman row added below.
            if (itemConfig.quality == 1)
            {
                if (subType == ItemSubType.TALISMAN_DEFENSE)
                    id = 1090020;
                else if (subType == ItemSubType.TALISMAN_ATTACK)
                    id = 1090021;
            }
            else id = itemConfig.typeID;
            itemList.Add(new DisplayItem((int)ObjectType.ITEM, id, cost_item_inten));
        }

        // This total includes both the level refund and the intensify refund.
        if (cost_silver > 0)
        {
            var silver = new DisplayItem();
            silver.objectType = (int)ObjectType.CRISTAL;
            silver.attachCount = cost_silver;
            itemList.Add(silver);
        }

        var talisman = new DisplayItem();
        talisman.objectType = (int)ObjectType.ITEM;
        talisman.attachType = ip.typeID;
        talisman.attachCount = 1;
        itemList.Add(talisman);

        ShowPreview(itemList, cb);
    }

    /// <summary>
    /// Each cortege contributes its revert items without its card, plus debris: the rarity's spirit
    /// value times the CortegeToDebris rate, rounded up per cortege. For example, 25 at a rate of
    /// 50 gives 13 per cortege, so two such corteges give 26. An empty list yields a single debris
    /// entry with count 0. Duplicates across corteges are merged later by ShowPreview.
    /// </summary>
    public static void CortegeResolvePreview(List<CortegeProperty> cps, System.Action cb)
    {
        var itemList = new System.Collections.ArrayList();
        int debris = 0;
        foreach (CortegeProperty cp in cps)
        {
            var cortegeToItems = GetCortegeRevertPreview(cp, true);
            foreach (var item in cortegeToItems)
            {
                itemList.Add(item);
            }
            int cortegeToDebris = DataInterface.JResolveCortege.GetSpirit(cp.Config.rarity);
            double rate = DataInterface.JRecoveryConfig.GetData(DataInterface.eRecoveryConfigIndex.CortegeToDebris);
            debris += (int)System.Math.Ceiling(cortegeToDebris * rate / 100);
        }

        itemList.Add(new DisplayItem((int)ObjectType.CARD, (int)CardType.DEBRIS, debris));
        ShowPreview(itemList, cb);
    }

    /// <summary>
    /// Reads five JSON config tables on each call. Level, skill and advance refunds add into one
    /// silver total, and the item refunds are appended as separate entries.
    /// </summary>
    private static System.Collections.ArrayList GetCortegeRevertPreview(CortegeProperty cp, bool Resolve = false)
    {
        var ExpTableArr = JSONConfigManager.GetArrayConfigData("cortege_experience");
        var CostTableArr1 = JSONConfigManager.GetArrayConfigData("skill_enhance_cost_learned");
        var CostTableArr2 = JSONConfigManager.GetArrayConfigData("skill_enhance_cost_protogenic");
        JObject AdvanceTableJObj1 = JSONConfigManager.GetConfigData("cortege_advance_need_other");
        var AdvanceTableArr2 = JSONConfigManager.GetArrayConfigData("cortege_advance_need");

        var itemList = new System.Collections.ArrayList();
        int level = cp.Level, tempUpgradeSilver = 0, upgradeSilver = 0;
        //计算等级返回
        if (level > 1)
        {
            int upgradeExp = 0;
            // Row j of the experience table is treated as the cost of leaving level j + 1, so rows
            // 0 to level - 2 are summed. Silver per row is need_exp times silver_rate.
            for (int j = 0; j < level - 1; j++)
            {
                upgradeExp += Convert.ToInt32(ExpTableArr[j]["need_exp"]);
                tempUpgradeSilver += Convert.ToInt32(ExpTableArr[j]["need_exp"]) * Convert.ToInt32(ExpTableArr[j]["silver_rate"]);
            }
            //返还倍率
            upgradeExp = Mathf.CeilToInt((upgradeExp + cp.CurExp) * (float)RevertPreviewConfig.cortegeLevelToExp / 100);
            // Current exp is counted toward the exp refund only, not toward silver.
            upgradeSilver = Mathf.CeilToInt(tempUpgradeSilver * (float)RevertPreviewConfig.cortegeLevelToSilver / 100);

            // The exp refund becomes an item count by integer division, and any remainder is
            // dropped. For example, 10000 exp gives 10000 / 4500 = 2 items, and no entry is added
            // when the result is 0.
            int expItemLv3Rate = 4500;
            int expItemCount = upgradeExp  /  expItemLv3Rate;
            if (expItemCount > 0)
            {
                DisplayItem expItem = new DisplayItem();
                expItem.objectType = (int)ObjectType.ITEM;
                expItem.attachType = 1090005;
                expItem.attachCount = expItemCount;
                itemList.Add(expItem);
            }
        }
        //计算技能第一形态返回
        if (cp.AwakeSkillLevel > 1)
        {
            // The learned skill table is summed for rows 0 to AwakeSkillLevel - 2. The protogenic
            // table below is summed the same way for TalentSkillLevel, and both use the same skill
            // silver rate.
            int temp_Silver = 0;
            for (int j = 0; j < cp.AwakeSkillLevel - 1; j++)
            {
                temp_Silver += Convert.ToInt32(CostTableArr1[j]["silver_coin"]);
            }
            upgradeSilver += Mathf.CeilToInt(temp_Silver * (float)RevertPreviewConfig.cortegeSkillLevelToSilver / 100);
        }
        //计算技能第二形态返回
        if (cp.TalentSkillLevel > 1)
        {
            int temp_Silver = 0;
            for (int j = 0; j < cp.TalentSkillLevel - 1; j++)
            {
                temp_Silver += Convert.ToInt32(CostTableArr2[j]["silver_coin"]);
            }
            upgradeSilver += Mathf.CeilToInt(temp_Silver * (float)RevertPreviewConfig.cortegeSkillLevelToSilver / 100);
        }

        //计算进阶返回
        if (cp.AdvanceLevel > 0)
        {
            int temp_Silver = 0, upgradeToken = 0, upgradeCard = 0;
            // Advance levels start from 0, so rows 0 to AdvanceLevel - 1 are summed; levels and
            // skill levels instead start from 1.
            for (int j = 0; j < cp.AdvanceLevel; j++)
            {
                temp_Silver += Convert.ToInt32(AdvanceTableArr2[j]["silver_coin"]);
                upgradeToken += Convert.ToInt32(AdvanceTableArr2[j]["tokens"]);
                upgradeCard += Convert.ToInt32(AdvanceTableArr2[j]["cards"]);

                // The per-cortege entry at index j is either the string "0" for no extra item, or
                // an object whose object_type, attach_type and attach_count are added unscaled.
                var advanceNeed = AdvanceTableJObj1[cp.typeID.ToString()][j];
                if (!advanceNeed.ToString().Equals("0"))
                {
                    var needItem = advanceNeed as JObject;
                    //等阶道具
                    var t_item = new DisplayItem();
                    t_item.objectType = (int)needItem["object_type"];
                    t_item.attachType = (int)needItem["attach_type"];
                    t_item.attachCount = (int)needItem["attach_count"];
                    itemList.Add(t_item);
                }
            }
            //转化系数
            temp_Silver = Mathf.CeilToInt(temp_Silver * (float)RevertPreviewConfig.cortegeAdvanceLevelToSilver / 100);
            // Tokens and cards each use their own percentage rate and are rounded up. A zero
            // result adds no entry.
            upgradeToken = Mathf.CeilToInt(upgradeToken * (float)RevertPreviewConfig.cortegeAdvanceLevelToTokens / 100);
            upgradeCard = Mathf.CeilToInt(upgradeCard * (float)RevertPreviewConfig.cortegeAdvanceLevelToCards / 100);

            upgradeSilver += temp_Silver;
            if (upgradeToken > 0)
            {
                var upgradeTokenItem = new DisplayItem();
                upgradeTokenItem.objectType = (int)ObjectType.ITEM;
                upgradeTokenItem.attachType = 1090003;
                upgradeTokenItem.attachCount = upgradeToken;
                itemList.Add(upgradeTokenItem);
            }
            if (upgradeCard > 0)
            {
                var upgradeCardItem = new DisplayItem();
                upgradeCardItem.objectType = (int)ObjectType.CARD;
                // This card entry shares CARD and typeID with the cortege card appended when
                // Resolve is false, so CombineItemList merges them. For example, 3 advance cards
                // plus the returned card show as one row of 4.
                upgradeCardItem.attachType = cp.typeID;
                upgradeCardItem.attachCount = upgradeCard;
                itemList.Add(upgradeCardItem);
            }
        }
        //总体银两返回
        if (upgradeSilver > 0)
        {
            // Sums the level, both skill forms and the advance silver into one entry.
            var itemSilver = new DisplayItem();
            itemSilver.objectType = (int)ObjectType.CRISTAL;
            itemSilver.attachCount = upgradeSilver;
            itemList.Add(itemSilver);
        }
        //统领重铸时不需要返回统领卡片
        if (!Resolve)
        {
            // Resolve skips the cortege card, so only revert previews return the card itself.
            var item = new DisplayItem();
            item.objectType = (int)ObjectType.CARD;
            item.attachType = cp.typeID;
            item.attachCount = 1;
            itemList.Add(item);
        }
        return itemList;
    }

    /// <summary>
    /// Each property reads JRecoveryConfig again on every access, with no caching. Call sites treat
    /// the values as percentages and divide them by 100.
    /// </summary>
    private class RevertPreviewConfig
    {
        //统领经验
        public static double cortegeLevelToExp { get { return DataInterface.JRecoveryConfig.GetData(
                DataInterface.eRecoveryConfigIndex.CortegeLevelToExperience); } }
        //统领银两
        public static double cortegeLevelToSilver { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.CortegeLevelToSilverCoin); } }
        //统领技能等级
        public static double cortegeSkillLevelToSilver { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.CortegeSkillLevelToSilverCoin); } }
        //统领进阶银两
        public static double cortegeAdvanceLevelToSilver { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.CortegeAdvanceLevelToSilverCoin); } }
        //统领进阶神威
        public static double cortegeAdvanceLevelToTokens { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.CortegeAdvanceLevelToTokens); } }
        //统领进阶卡片
        public static double cortegeAdvanceLevelToCards { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.CortegeAdvanceLevelToCards); } }

        //装备等级银两
        public static double equipLevelToSilver { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.EquipLevelToSilverCoin); } }
        //装备升级道具
        public static double equipLevelToUpgradeItem { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.EquipLevelToUpgradeItem); } }
        //装备精炼道具
        public static double equipRefineToRefineItem { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.EquipRefineToRefineItem); } }
        //兵符等级经验
        public static double talismanLevelToExp { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.TalismanLevelToExperience); } }
        //兵符等级银两
        public static double talismanLevelToSilver { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.TalismanLevelToSilverCoin); } }
        //兵符升级道具
        public static double talismanLevelToItem { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.TalismanLevelToItem); } }
        //兵符强化银两
        public static double talismanIntensifyToSilver { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.TalismanIntensifyToSilverCoin); } }
        //兵符强化道具
        public static double talismanIntensifyToItem { get { return DataInterface.JRecoveryConfig.GetData
                (DataInterface.eRecoveryConfigIndex.TalismanIntensifyToItem); } }
    }

    /// <summary>
    /// The pair objectType and attachType identifies a reward, and attachCount is its quantity.
    /// Silver entries leave attachType at 0.
    /// </summary>
    public class DisplayItem
    {
        public int attachType;
        public int objectType;
        public int attachCount;

        public DisplayItem()
            : this(0, 0, 0)
        {
        }

        /// <summary>
        /// Argument order is objectType, attachType, attachCount, which differs from the order in
        /// which the fields are declared.
        /// </summary>
        public DisplayItem(int objectType, int attachType, int attachCount)
        {
            this.objectType = objectType;
            this.attachType = attachType;
            this.attachCount = attachCount;
        }
    }
    #endregion

}
