/*
 * Drives the lineup screen: it shows the equipped heroes, their equipment, fates and cheer slots,
 * and reacts to clicks and server replies. Create builds the view and stores the role, hero, cheer
 * and equipment dictionaries. Unity's Start then sizes the layout, prepares fate data, builds the
 * hero list and cheer slots, subscribes click and server-response handlers, and opens the first
 * panel. SwitchPanel is the router for all panels: it clears the selection, the model and suit
 * effects, then shows the add-hero panel, the bagua fate overview, or one hero via ChangeCurHero.
 * CurHeroIndex (list position) and CurOrder (equip order, the key into every dictionary) are
 * shared by all handlers. Server handlers redraw the affected parts, and OnDestroy removes each
 * subscription that RegisterAllEvent added.
 */
using System.Linq;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Added to the view object by Create; the public data fields must be assigned before Unity calls
/// Start, which reads them all.
/// </summary>
public class LineupUIHandle : MonoBehaviour {
    #region 成员变量

    private SlideHeroUtil slideHero;

    /// <summary>
    /// X position that RemoveSelectedState puts every hero cell back to. ChangeCurHero first
    /// records the selected cell's own x here, then shifts that cell right by paddingPositionX.
    /// Example: a cell at 27 moves to 32 while selected and returns to 27 on the next clear.
    /// </summary>
    public float IconPositionX = 27f;
    /// <summary>
    /// Horizontal offset added to the selected hero cell so it stands out from the column.
    /// </summary>
    public float paddingPositionX = 5f;

    //ui控件
    private dfControl HeroInfoPanel;
    private dfControl FateInfoPanel;
    private dfControl AddHeroPanel;
    private dfControl UpgradeListPanel;
    private dfControl SeatSprite;
    /// <summary>
    /// Found lazily by HotDotLineUp, or set directly when InitHeroList adds the bagua cell.
    /// </summary>
    private dfButton baGuaButton;
    private dfControl currentHeroButton;

    private HeroModel CurModel;
    private HeroModel BeforeModel;
    private HeroModel NextModel;

    private bool IsOpenCheer;
    /// <summary>
    /// Position of the selected entry in the hero list, matching the cell Tag (1 is the
    /// protagonist). -1 means the add-hero panel and -2 the bagua panel. OnPutOnCortegeResult sets
    /// -3 so that SwitchPanel's same-index guard cannot skip the reselection.
    /// </summary>
    private int CurHeroIndex;
    /// <summary>
    /// Copy of CurOrder kept so that OnPutOnCortegeResult can clear fate data for the hero shown
    /// before a replacement.
    /// </summary>
    public int currentHeroFateIndex;
    /// <summary>
    /// Equip order of the shown hero, read from the cell TabIndex. It keys EquipCortegeList and
    /// EquipItemList, and it differs from CurHeroIndex because the list is sorted by damage scope.
    /// </summary>
    private int CurOrder;

    /// <summary>
    /// Created in Start. RemoveAllSuitEffect destroys its entries, and OnOpenDialog and
    /// OnCloseDialog hide and show them around dialogs.
    /// </summary>
    private List<GameObject> SuitEffectlist;//套装特效对象集合

    public bool IsSelf;

    public GameObject LineupView;//阵型ui

    public RoleProperty RoleProperty;//玩家信息 如战斗力
    /// <summary>
    /// Keyed by equip order from 1 to Count; order 1 is the protagonist. GetSortedList and
    /// RefreshAllFateDetail read every key in that range.
    /// </summary>
    public Dictionary<int, CortegeProperty> EquipCortegeList;//上阵英雄
    public Dictionary<int, CortegeProperty> CheerCortegeList;//阵法
    /// <summary>
    /// Equip order, then equipment slot index (1 to LineupConfig.EquipCount), then the item in that
    /// slot; a missing slot key means the slot is empty.
    /// </summary>
    public Dictionary<int, Dictionary<int, ItemProperty>> EquipItemList;//装备

    public CallBackVoid FightBack;//回到战斗的回调

    /// <summary>
    /// Set by OnShowUpgradeList when an upgrade qualifies for the equipment tutorial;
    /// OnCloseUpgradeList reads it.
    /// </summary>
    private bool triggerEquipUpgradeTutorial = false;

    #endregion

    #region 静态方法
    /// <summary>
    /// 在战斗科技树打开阵型界面时调用
    /// </summary>
    /// <param name="RoleProperty"></param>
    /// <param name="EquipCortegeList"></param>
    /// <param name="CheerCortegeList"></param>
    /// <param name="EquipItemList"></param>
    /// <param name="IsSelf"></param>
    /// <param name="FightBack"></param>
    /// 
    public static long initAllFateConfigData = 0;
    /// <summary>
    /// Creates the view first and only then adds the component and assigns its fields. Unity calls
    /// Start later, so every field is in place when Start reads it. IsSelf defaults to true, and
    /// FightBack may be null when the screen is not opened from a fight.
    /// </summary>
    public static void Create(RoleProperty RoleProperty,
        Dictionary<int, CortegeProperty> EquipCortegeList,
        Dictionary<int, CortegeProperty> CheerCortegeList,
        Dictionary<int, Dictionary<int, ItemProperty>> EquipItemList,
        bool IsSelf = true, CallBackVoid FightBack = null) {

        // The view object becomes LineupView; OnClickCloseBtn later destroys it through
        // ViewController.DestroyView.
        GameObject viewObject = ViewController.CreateView("UIPanel/LineupView/LineupView", null);
        LineupUIHandle handle = viewObject.AddComponent<LineupUIHandle>();

        handle.LineupView = viewObject;
        handle.RoleProperty = RoleProperty;
        handle.EquipCortegeList = EquipCortegeList;
        handle.CheerCortegeList = CheerCortegeList;
        handle.EquipItemList = EquipItemList;
        handle.IsSelf = IsSelf;
        handle.FightBack = FightBack;
    }

    #endregion

    #region 方法

    /// <summary>
    /// Shows the bagua red dot and its effect object only on the player's own lineup with cheer
    /// slots open. The dot is shown when CommonUtil.HasZhuZhenFree reports true and the bagua panel
    /// is not already open (CurHeroIndex -2); otherwise both are hidden.
    /// </summary>
    public void HotDotLineUp() {
        if (!IsOpenCheer || !IsSelf) {
            return;
        }
        //八卦红点
        if (baGuaButton == null) {
            // Looked up by path on first use in case InitHeroList has not cached the bagua button
            // yet.
            baGuaButton = LineupView.gameObject.transform.Find("HeroListPanel/HeroList/bagua/bagua").gameObject.GetComponent<dfButton>();
        }
        if (CommonUtil.HasZhuZhenFree() && CurHeroIndex != -2) {
            CommonUtil.HotDotTip(baGuaButton, new Vector2(100f, 0f)).SetVisible(true);
            LineupView.FindGo("HeroListPanel/HeroList/bagua/bagua/UI_bagua").SetActive(true);
        } else {
            CommonUtil.HotDotTip(baGuaButton, new Vector2(100f, 0f)).SetVisible(false);
            LineupView.FindGo("HeroListPanel/HeroList/bagua/bagua/UI_bagua").SetActive(false);
        }
    }

    /// <summary>
    /// 切换视图处理
    /// </summary>
    /// <param name="BtnType">按钮类型</param>
    /// <param name="HeroIndex">英雄列表index</param>
    private void SwitchPanel(string BtnType, int HeroIndex) {
        // Selecting the entry that is already shown does nothing. Callers that must force a redraw
        // set CurHeroIndex to a value no cell uses first.
        if (CurHeroIndex == HeroIndex) {
            return;
        }
        // For lock cells HeroIndex is the slot number stored in the cell Tag. It indexes
        // EquipOrderOpenLevel for the level shown in the hint, and the panel does not change.
        if (BtnType == "lock") {
            CommonUtil.DisplayHint(String.Format(StrDict.GetStr("open_less_level"), LineupConfig.EquipOrderOpenLevel[HeroIndex]));
            return;
        }
        // Every panel is hidden first, so only the branch below decides what is visible.
        HeroInfoPanel.IsVisible = false;
        FateInfoPanel.IsVisible = false;
        AddHeroPanel.IsVisible = false;
        SeatSprite.IsVisible = false;
        // Also destroys the current hero model, so ChangeCurHero can create a new one without
        // leaving the old one behind.
        RemoveSelectedState();
        RemoveAllSuitEffect(); //销毁特效对象
        // BtnType is the clicked cell's name. "AddHero" and "bagua" have their own branches;
        // "HeroCell{n}", "HeroCell" and the empty string used by tutorials all take the default
        // branch with HeroIndex as the list position.
        switch (BtnType) {
            case "AddHero":
                CurHeroIndex = -1;
                AddHeroPanel.IsVisible = true;
                SeatSprite.IsVisible = true;
                break;
            case "bagua":
                CurHeroIndex = -2;
                RefreshAllFateDetail();
                FateInfoPanel.IsVisible = true;
                break;
            default:
                HeroInfoPanel.IsVisible = true;
                SeatSprite.IsVisible = true;
                ChangeCurHero(HeroIndex);
                break;
        }
        // CurOrder still holds the last shown hero's order when the add-hero or bagua panel opens,
        // so the button dots keep that hero's state.
        HotDotLineUp();
        RefreshButtonHotDot(CurOrder);
    }

    /// <summary>
    ///删除套装特效对象
    /// </summary>
    private void RemoveAllSuitEffect() {
        // Destroys each effect object and then empties the list, so later calls with the same list
        // do not touch destroyed objects.
        for (var i = 0; i < SuitEffectlist.Count; i++) {
            GameObject.Destroy(SuitEffectlist[i]);
        }
        SuitEffectlist.RemoveRange(0, SuitEffectlist.Count);
    }

    /// <summary>
    /// 清除选中状态
    /// </summary>
    private void RemoveSelectedState() {
        // Visits every cell in the hero column, including add, lock and bagua cells, to hide the
        // selection frame and background and restore the x position.
        List<dfControl> controls = LineupView.FindCtl("HeroListPanel/HeroList").FindAll();
        for (int i = 0; i < controls.Count; i++) {
            dfControl control = controls[i];
            control.Find("selected").IsVisible = false;
            control.Find("selectBkg").IsVisible = false;
            control.SetRelativePositionX(IconPositionX);
        }
        //销毁英雄模型
        if (CurModel) {
            Destroy(CurModel.gameObject);
        }
    }

    /// <summary>
    /// 改变当前卡牌
    /// </summary>
    /// <param name="index"></param>
    private void ChangeCurHero(int index) {

        // List position Count + 1 is one step past the last equipped hero. Stepping right from the
        // last hero therefore opens the bagua panel. Example: with 4 equipped heroes, position 5
        // redirects to SwitchPanel("bagua", -2).
        if (index == EquipCortegeList.Count + 1) { //八卦
            RemoveAllSuitEffect(); //销毁特效对象
            SwitchPanel("bagua", -2);
            return;
        }

        CurHeroIndex = index;
        // Equipped hero cells are named HeroCell1, HeroCell2, and so on, in sorted list order by
        // InitHeroList, so the position maps straight to a cell name.
        dfControl heroControl = LineupView.FindCtl(CommonUtil.Strcat("HeroListPanel/HeroList/HeroCell{0}", index));
        heroControl.Find("selected").IsVisible = true;
        heroControl.Find("selectBkg").IsVisible = true;

        // Records the cell's resting x before the shift, so RemoveSelectedState can put every cell
        // back at this value.
        IconPositionX = heroControl.RelativePosition.x;
        heroControl.SetRelativePositionX(IconPositionX + paddingPositionX);

        // The cell TabIndex holds the hero's equip order. Every refresh below and every button
        // handler uses this order as its dictionary key, not the list position.
        CurOrder = heroControl.TabIndex;
        currentHeroFateIndex = CurOrder;
        //刷新装备列表
        RefreshEquipList(EquipItemList[CurOrder]);
        //刷新羁绊信息
        RefreshFateInfo(CurOrder);
        //刷新属性信息
        RefreshPropertyInfo(CurOrder);
        //刷新基本信息
        RefreshBaseInfo(CurOrder);

        // The model is built from the base type ID in the hero's config, not from its own typeID.
        int baseTypeID = CortegeProperty.GetCortegeConfig(EquipCortegeList[CurOrder].typeID).baseTypeID;

        //利用heroinfo创建模型
        HeroModel model = HeroModel.CreateByTypeID(baseTypeID);
        CurModel = model;
        model.SetLayer("GUI");
        model.gameObject.transform.parent = LineupView.FindCtl("HeroInfoPanel/TouchPanel").gameObject.transform;
        model.SetLocalPosition(new Vector3(0.549f, -0.985f, 3.196f));
        model.SetLocalRotation(new Vector3(0, 160f, 0));
        model.SetLocalScale(new Vector3(0.6f, 0.6f, 0.6f));

        // The model is expected to contain a child named "Shadow(Clone)"; its transform is set to
        // match the model's placement.
        GameObject ShadowObj = model.gameObject.FindGo("Shadow(Clone)");
        ShadowObj.SetLocalPosition(new Vector3(0.24f, -0.034f, 0.53f));
        ShadowObj.SetLocalRotation(new Vector3(0f, 0f, 0f));
        ShadowObj.SetLocalScale(new Vector3(0.8f, 0.3f, 0.3f));

        // The left arrow is hidden at list position 1, because GetSortedList always puts the
        // protagonist first.
        LineupView.FindCtl("HeroInfoPanel/LeftButton").IsVisible = (index != 1);
        // Order 1 is the protagonist, who cannot be swapped out or upgraded here, so both buttons
        // are hidden for it.
        if (CurOrder == 1) { //主角
            LineupView.FindCtl("HeroInfoPanel/HeroButtons/ChangeHeroButton").IsVisible = false;
            LineupView.FindCtl("HeroInfoPanel/HeroButtons/UpgradeCortegeButton").IsVisible = false;
        } else {
            LineupView.FindCtl("HeroInfoPanel/HeroButtons/ChangeHeroButton").IsVisible = true;
            LineupView.FindCtl("HeroInfoPanel/HeroButtons/UpgradeCortegeButton").IsVisible = true;
        }

        // With cheer slots open, the right arrow stays visible on the last hero, because one more
        // step leads to the bagua panel.
        if (!IsOpenCheer) {
            LineupView.FindCtl("HeroInfoPanel/RightButton").IsVisible = (index != EquipCortegeList.Count);
        }

        #region tutorial
        // Callbacks for tutorial step 8. The first opens the enhancement screen for the current
        // hero; when that screen finishes, it runs step 11, whose callback closes the lineup
        // screen and its view. The second callback runs auto-equip exactly as the button does.
        Tutorial.CallbackFunc[] funcs = new Tutorial.CallbackFunc[] {
            (_attr)=>{
                //打开强化界面
                QianghuaUIHandle.CreateQianghua(LineupView.FindCtl("root_panel"), EquipCortegeList[CurOrder].ID, () => {
                    //强化结束  点击英雄详情关闭按钮
                    Tutorial.CallbackFunc[] funcsLocal = new Tutorial.CallbackFunc[] {
                        (_attr2)=>{
                            //关上lineup面板
                            GameObject.Destroy(this.gameObject);
                            ViewController.DestroyView();
                        }
                    };
                    Tutorial.GetInstance().ProcessTutorial(11,funcsLocal,null,LineupView.FindCtl("CloseBtn"));
                });
            },
            (_attr)=>{
                //打开一键装备
                OnClickAutoEquipButton(null,null);
            }
        };
        // The two controls passed after null are the targets the tutorial points at for its steps:
        // the auto-enhance button and the close button.
        Tutorial.GetInstance().ProcessTutorial(8,funcs,null, LineupView.FindCtl("HeroInfoPanel/HeroButtons/AutoEnhanceButton"),LineupView.FindCtl("CloseBtn"));
        #endregion
    }

    /// <summary>
    /// 根据ui上slider类型，向左或向右滑动
    /// </summary>
    /// <param name="flag">滑动方向</param>
    private void RefreshSlideResult(int flag) {
        // Flags 0 and 1 both step left and flag 2 steps right; the result is clamped to the range
        // 0 to LineupConfig.EquipCortegeCount. Example: CurHeroIndex 1 with flag 0 gives 0, and
        // with flag 2 gives 2. Any other flag does nothing.
        switch (flag) {
            case 0:
            case 1:
                ChangeCurHero(CurHeroIndex - 1 < 0 ? 0 : CurHeroIndex - 1);
                break;
            case 2:
                ChangeCurHero(CurHeroIndex + 1 > LineupConfig.EquipCortegeCount ? LineupConfig.EquipCortegeCount : CurHeroIndex + 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 初始化阵法列表
    /// </summary>
    private void InitCheerList() {
        // Cheer slots are numbered from 1. Text and glyph sprites that never change are written
        // once here, and RefreshCheerList then fills in who occupies each slot.
        for (int i = 1; i <= LineupConfig.CheerCortegeCount; i++) {
            dfLabel propLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/property", i));
            propLabel.Text = LineupConfig.CheerEffectPropertyMap[i];
            dfLabel valueLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/value", i));
            valueLabel.Text = CommonUtil.Strcat("+{0}", LineupConfig.CheerEffectValueMap[i]);
            dfSprite sprite = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/char", i));
            // Each slot gets the glyph sprite named after its own number.
            sprite.SpriteName = CommonUtil.Strcat("baguazi_{0}", i);
        }
        RefreshCheerList();
    }

    /// <summary>
    /// 刷新阵法列表
    /// </summary>
    private void RefreshCheerList() {
        // Redraws every cheer slot from CheerCortegeList, so it can run again after any lineup
        // change.
        for (int i = 1; i <= LineupConfig.CheerCortegeCount; i++) {
            dfSprite heroIcon = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/HeroIcon", i));
            dfControl lockSprite = LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/lock", i));
            dfLabel nameLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/HeroName", i));
            dfLabel propLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/property", i));
            dfLabel valueLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/value", i));

            // An occupied slot shows the hero's icon and its name in quality colour and hides the
            // bonus text. An empty slot shows the bonus property and value instead and sets the
            // icon sprite name to the literal "null".
            if (CheerCortegeList.ContainsKey(i)) {
                int typeId = CheerCortegeList[i].Config.typeID;
                CommonUtil.SetIcon(heroIcon, 4, typeId);
                int quality = CommonUtil.GetQuality(4, typeId);
                nameLabel.IsVisible = true;
                nameLabel.Text = CommonUtil.GetObjectName(4, typeId);
                nameLabel.SetQualityColor(quality);
                propLabel.IsVisible = false;
                valueLabel.IsVisible = false;
            } else {
                propLabel.IsVisible = true;
                valueLabel.IsVisible = true;
                nameLabel.IsVisible = false;
                heroIcon.SpriteName = "null";
            }
            // Slots numbered above the role's unlocked cheer count show the lock. Example: with
            // RoleProperty.CheerCortegeCount 2, slots 3 and up are locked whether or not they are
            // occupied.
            lockSprite.IsVisible = i > RoleProperty.CheerCortegeCount;
        }
    }

    /// <summary>
    /// 刷新英雄装备列表
    /// </summary>
    /// <param name="EquipList">卡牌ID-装备列表</param>
    private void RefreshEquipList(Dictionary<int, ItemProperty> EquipList) {
        // Suit effects belong to the previous hero's equipment, so they are cleared before the
        // slots are redrawn.
        RemoveAllSuitEffect();
        // Loop index i is 0-based, while the control names and dictionary keys use slot i + 1.
        for (int i = 0; i < LineupConfig.EquipCount; i++) {
            dfSprite iconSprite = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}/empty/icon", i + 1));
            dfSprite nameBgSprite = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}/namebg", i + 1));
            dfLabel nameLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}/namebg/Name", i + 1));
            dfControl hotdot = LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}/jiao", i + 1));

            if (EquipList.ContainsKey(i + 1)) {
                int typeid = EquipList[i + 1].Config.typeID;
                CommonUtil.SetIcon(iconSprite, 5, typeid);
                nameLabel.Text = CommonUtil.GetObjectName(5, typeid);
                nameLabel.SetQualityColor(EquipList[i + 1].Config.quality);
                nameBgSprite.IsVisible = true;
                iconSprite.IsVisible = true;
                // On the player's own lineup, an equipped item gets a red dot only in slots 1 to 5
                // (i <= 4), and only when its Level is below its TopLevel.
                if (IsSelf) {
                    CommonUtil.HotDotTip(hotdot, new Vector2(88f, -10f)).SetVisible(i <= 4 &&
                        EquipList[i + 1].Level < EquipList[i + 1].TopLevel);
                }
            } else {
                iconSprite.SpriteName = "None";
                nameBgSprite.IsVisible = false;
                iconSprite.IsVisible = false;
                // An empty slot gets a red dot when the bag holds an unequipped item for that slot
                // (see HasBetterEquip); other players' lineups never show it.
                CommonUtil.HotDotTip(hotdot, new Vector2(88f, -10f)).SetVisible(IsSelf && HasBetterEquip(i + 1));
            }
        }
        // Level badges are drawn in a separate pass over the same slots.
        RefreshEquipLevel(EquipList);
    }

    /// <summary>
    /// 判断背包中是否有可装备到该位置的装备
    /// 
    /// 不能查数据，否则切英雄时消耗会很大。所以暂时放在主界面获取，并保存。
    /// 
    /// </summary>
    public static bool HasBetterEquip(int EquipIndex) {
        // Scans GameData.itemListOrder in order and returns true at the first item that is
        // unequipped (EquipOrder 0), fits this slot index, and has a config topLevel above 1. An
        // empty list gives false. It only checks that such an item exists, not that it is better
        // than the equipped one.
        for (int i = 0; i < GameData.itemListOrder.Count; i++) {
            var item = GameData.itemListOrder[i];
            if (item.EquipOrder == 0 && item.EquipIndex == EquipIndex &&
                item.Config.topLevel > 1) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 刷新装备等级
    /// </summary>
    /// <param name="EquipList">卡牌ID-装备列表</param>
    private void RefreshEquipLevel(Dictionary<int, ItemProperty> EquipList) {
        // A slot's level badge is shown with the item Level only when the slot holds an item;
        // otherwise the whole badge is hidden.
        for (int i = 0; i < LineupConfig.EquipCount; i++) {
            dfSprite levelbgSprite = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}/levelbg", i + 1));
            dfLabel levelLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}/levelbg/Label", i + 1));
            if (EquipList.ContainsKey(i + 1)) {
                levelLabel.Text = EquipList[i + 1].Level.ToString();
                levelbgSprite.IsVisible = true;
            } else {
                levelbgSprite.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// 刷新卡牌信息
    /// </summary>
    /// <param name="order">装备顺序</param>
    private void RefreshBaseInfo(int order) {

        // The order must be a key in EquipCortegeList; every caller passes CurOrder or an order
        // taken from a hero cell.
        CortegeProperty cp = EquipCortegeList[order];

        dfSprite quality = (dfSprite)LineupView.FindCtl("HeroInfoPanel/BaseInfo/quality");
        // The quality frame sprite is looked up by config quality. It is hidden for order 1, the
        // protagonist.
        quality.SpriteName = LineupConfig.CateToSprite[cp.Config.quality];
        quality.IsVisible = order != 1; //1主角不需要显示这个部分

        dfLabel level = (dfLabel)LineupView.FindCtl("HeroInfoPanel/BaseInfo/level");
        level.Text = cp.Level.ToString();

        dfLabel name = (dfLabel)LineupView.FindCtl("HeroInfoPanel/BaseInfo/name");
        // The protagonist shows the role name in a fixed colour. Other heroes show their base
        // type's name, coloured by quality 0 to 3; any other quality keeps the label's previous
        // colour.
        if (order == 1) {
            name.Text = RoleProperty.Name;
            name.Color = new Color32(255, 53, 158, 255);
        } else {
            name.Text = CommonUtil.GetObjectName(4, cp.Config.baseTypeID);
            switch (cp.Config.quality) {
                case 0:
                    name.Color = new Color32(255, 243, 190, 255);
                    break;
                case 1:
                    name.Color = new Color32(255, 53, 158, 255);
                    break;
                case 2:
                    name.Color = new Color32(255, 176, 52, 255);
                    break;
                case 3:
                    name.Color = new Color32(106, 202, 255, 255);
                    break;
                default:
                    break;
            }
        }
        // The first AdvanceLevel stars are filled and the rest, up to MaxAdvanceLevel, are empty.
        // Example: AdvanceLevel 2 with a maximum of 5 fills stars 1 and 2 and empties stars 3 to
        // 5.
        for (int i = 0; i < cp.AdvanceLevel; i++) {
            dfSprite star = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/BaseInfo/star/{0}", i + 1));
            star.SpriteName = "xingxing";
        }
        for (int i = cp.AdvanceLevel; i < LineupConfig.MaxAdvanceLevel; i++) {
            dfSprite star = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/BaseInfo/star/{0}", i + 1));
            star.SpriteName = "star_bkg";
        }
    }

    /// <summary>
    /// 英雄属性
    /// </summary>
    /// <param name="order">装备顺序</param>
    private void RefreshPropertyInfo(int order) {
        // The hero's cortegeData is treated as a Dictionary<int, object> keyed by the property IDs
        // in LineupConfig.PropertyList; label n shows PropertyList[n - 1].
        CortegeProperty cp = EquipCortegeList[order];
        for (int i = 0; i < LineupConfig.PropertyCount; i++) {
            dfLabel label = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/DetailInfo/PropertyInfo/property{0}/value", i + 1));
            label.Text = ((Dictionary<int, object>)cp.cortegeData)[LineupConfig.PropertyList[i]].ToString();
        }

        // The power banner always shows the whole team's fight capacity from RoleProperty, not the
        // selected hero's.
        dfLabel powerValue = (dfLabel)LineupView.FindCtl("HeroInfoPanel/banner/PowerValue");
        powerValue.Text = RoleProperty.TeamFightCapacity.ToString();
    }

    /// <summary>
    /// 刷新按钮上的Hotdot
    ///     英雄升级
    ///     可装备
    ///     升级装备
    ///     可升级 技能
    /// </summary>
    /// <param name="order"></param>
    private void RefreshButtonHotDot(int order) {
        // Order 0 means no hero has been shown yet, so the hero-based checks are skipped. The
        // upgrade dot shows when the hero's level is below the role cortege level.
        dfControl btn_upgrade = LineupView.FindCtl("HeroInfoPanel/HeroButtons/UpgradeCortegeButton");
        if (order != 0) {
            CommonUtil.HotDotTip(btn_upgrade, new Vector2(158f, -10f)).SetVisible(
                EquipCortegeList[order].Level < GameData.roleCortege.Level);
        }

        dfControl btn_skill = LineupView.FindCtl("HeroInfoPanel/DetailInfo/ViewSkillButton");
        // limitList is indexed by a skill's current level and gives the unlock condition for the
        // next level. Type 1 compares AdvanceLevel, type 2 compares Level, and a value of 0 means
        // no requirement. Levels at or beyond the list length count as maxed.
        var allLimits = HeroShengJiUIHandle.limitList;

        bool show = false;
        // Awake skill check. Example: AwakeSkillLevel 2 with limitList[2] of type 2 and value 30
        // shows the dot for a hero at level 35 but not at level 25.
        if (order != 0 && EquipCortegeList[order].AwakeSkillID != 0 &&
            EquipCortegeList[order].AwakeSkillLevel < allLimits.Count()
            ) {
            var unlock = allLimits[EquipCortegeList[order].AwakeSkillLevel];
            if (unlock.type == 1) {
                if (unlock.value == 0 || EquipCortegeList[order].AdvanceLevel >= unlock.value) {
                    show = true;
                }
            } else if (unlock.type == 2) {
                if (unlock.value == 0 || EquipCortegeList[order].Level >= unlock.value) {
                    show = true;
                }
            }
        }
        // The talent skill uses the same test; either skill can turn the dot on, and neither turns
        // it off.
        if (order != 0 && EquipCortegeList[order].TalentSkillID != 0 &&
            EquipCortegeList[order].TalentSkillLevel < allLimits.Count()
            ) {
            var unlock = allLimits[EquipCortegeList[order].TalentSkillLevel];
            if (unlock.type == 1) {
                if (unlock.value == 0 || EquipCortegeList[order].AdvanceLevel >= unlock.value) {
                    show = true;
                }
            } else if (unlock.type == 2) {
                if (unlock.value == 0 || EquipCortegeList[order].Level >= unlock.value) {
                    show = true;
                }
            }
        }
        CommonUtil.HotDotTip(btn_skill, new Vector2(147f, -10f)).SetVisible(show);
    }

    /// <summary>
    /// Writes the current hero's fates, taken from FateInfo.AllFateConfig by typeID, into the fixed
    /// fate labels. Fates beyond FateCount are not shown, and unused labels are hidden. Active
    /// fates are green and the rest grey.
    /// </summary>
    private void RefreshFateInfo(int order) {

        // FateInfo's new-active state is cleared before the IsActiveFate checks; on the player's
        // own lineup, showFateNewActive is called after them.
        FateInfo.clearNewActive();

        int typeId = EquipCortegeList[order].typeID;
        List<FateInfo> fateList = FateInfo.AllFateConfig[typeId];
        for (int i = 0; i < LineupConfig.FateCount; i++) {
            dfLabel fateName = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/DetailInfo/FateInfo/fate{0}", i + 1));
            if (i < fateList.Count) {
                fateName.IsVisible = true;
                fateName.Text = StrDict.GetStr("FATE_NAME_" + fateList[i].FateIndex);
                if (FateInfo.IsActiveFate(fateList[i], order)) {
                    fateName.Color = new Color32(85, 200, 40, 0);
                } else {
                    fateName.Color = new Color32(153, 153, 153, 0);
                }
            } else {
                fateName.IsVisible = false;
            }
        }
        if (IsSelf) {
            FateInfo.showFateNewActive(LineupView);
        }

    }

    /// <summary>
    /// Rebuilds the bagua fate list with one FateDetail entry per equipped hero, using orders 1 to
    /// Count. When clear is true (Start's first call), each hero's pass ends with clearNewActive
    /// instead of showFateNewActive.
    /// </summary>
    private void RefreshAllFateDetail(bool clear = false) {

        FateInfo.clearNewActive();

        //换英雄，和装备上变化时，都会刷新羁绊等级，放到这里，
        //但是在第一次打开时，到底会刷新一次，以后都不刷新了

        dfScrollPanel scrollList = (dfScrollPanel)LineupView.FindCtl("FateInfoPanel/FateDetailList");
        // Old entries are removed first, so each call redraws the whole list from the current
        // lineup.
        scrollList.RemoveAllControl();
        for (int i = 1; i <= EquipCortegeList.Count; i++) {
            int typeId = EquipCortegeList[i].typeID;
            List<FateInfo> fateList = FateInfo.AllFateConfig[typeId];
            dfControl fateDetail = scrollList.AddPrefab("UIPanel/LineupView/FateDetail");

            // Heroes with four or fewer fates get a compact entry: the content is 130 high and the
            // entry 221, with the content and split line moved to match.
            if (fateList.Count <= 4) {
                fateDetail.Height = 130f + 91f;
                fateDetail.Find("content").Height = 130f;
                fateDetail.Find("content").SetRelativePosition(new Vector3(12f, 76f, 0));
                fateDetail.Find("split").SetRelativePosition(new Vector3(6f, 208f, 0));
            }

            dfLabel heroName = (dfLabel)fateDetail.Find("HeroName");

            // EquipOrder 1 is the protagonist, who is shown under the role name instead of a hero
            // name.
            if (EquipCortegeList[i].EquipOrder == 1) {
                heroName.Text = RoleProperty.Name;
            } else {
                heroName.Text = CommonUtil.GetObjectName(4, EquipCortegeList[i].typeID);
            }

            // Each fate's description is joined inside one div and written into the entry's
            // rich-text content label.
            StringBuilder detail = new StringBuilder();
            detail.Append("<div>");
            for (int j = 0; j < fateList.Count; j++) {
                FateInfo fateEvent = fateList[j];

                int equipOrder = EquipCortegeList[i].EquipOrder;
                bool isActive = FateInfo.IsActiveFate(fateEvent, equipOrder);
                detail.Append(FateInfo.GetOneFateDesc(fateEvent, equipOrder, isActive));

            }
            // This check runs once per hero, inside the outer loop.
            if (clear) {
                FateInfo.clearNewActive();
            } else if (IsSelf) {
                FateInfo.showFateNewActive(LineupView);
            }
            detail.Append("</div>");
            dfRichTextLabel fateDetailLabel = (dfRichTextLabel)fateDetail.Find("content");
            fateDetailLabel.Text = detail.ToString();
        }

    }

    /// <summary>
    /// 根据数量，初始化所有卡牌
    /// </summary>
    private void InitHeroList() {

        // Rebuilds the hero column in this order: add-hero cells (own lineup only), equipped
        // heroes in sorted order, lock cells (own lineup only), then the bagua cell when cheer
        // slots are open. Click handlers are removed from the old cells before they are destroyed,
        // and added to every new cell at the end.
        dfScrollPanel heroListPanel = (dfScrollPanel)LineupView.FindCtl("HeroListPanel/HeroList");
        List<dfControl> heros = heroListPanel.FindAll();
        for (int i = 0; i < heros.Count; i++) {
            dfControl hero = heros[i];
            hero.Click -= OnClickHeroCell;
        }

        heroListPanel.RemoveAllControl(); //把所有控件从滑动面板移除，销毁
        if (IsSelf) {
            // One add-hero cell is added for each unlocked slot that has no hero. Example: 5
            // unlocked and 3 equipped give 2 cells, each with Tag "-1" and TabIndex -1.
            int notCortegeCount = RoleProperty.CortegeCount - EquipCortegeList.Count; //还未上阵的卡牌数
            for (int j = 0; j < notCortegeCount; j++) {
                dfControl heroCell = heroListPanel.AddPrefab("UIPanel/LineupView/HeroCell");
                heroCell.Find("AddHero").IsVisible = true;
                heroCell.name = "AddHero";
                heroCell.Tag = "-1";
                heroCell.TabIndex = -1;
            }
        }
        // The array has EquipCortegeCount entries; positions past the last equipped hero are null
        // and are skipped below.
        CortegeProperty[] cpArray = GetSortedList(EquipCortegeList);

        var allLimits = HeroShengJiUIHandle.limitList;
        for (int i = 0; i < LineupConfig.EquipCortegeCount; i++) {
            if (cpArray[i] != null) {
                dfControl heroCell = heroListPanel.AddPrefab("UIPanel/LineupView/HeroCell");
                dfSprite heroIcon = (dfSprite)heroCell.Find("HeroIcon");

                heroCell.FindCtl("HeroIcon/levelbg").IsVisible = true;
                dfLabel hloevl = (dfLabel)heroCell.FindCtl("HeroIcon/levelbg/Label");
                hloevl.Text = cpArray[i].Level.ToString();

                var typeSprite = (dfSprite)heroCell.FindCtl("HeroIcon/type");
                typeSprite.IsVisible = true;
                typeSprite.SpriteName = LineupConfig.TypeToSprite[cpArray[i].Config.category];

                int typeId = CortegeProperty.GetCortegeConfig(cpArray[i].typeID).baseTypeID;
                CommonUtil.SetIcon(heroIcon, 4, typeId);
                // TabIndex holds the equip order, and Tag and the name hold the list position from
                // 1. Positions count equipped heroes only, so the names match ChangeCurHero's
                // lookup even though add-hero cells come first.
                heroCell.TabIndex = cpArray[i].EquipOrder;
                heroCell.Tag = (i + 1).ToString();
                heroCell.name = CommonUtil.Strcat("HeroCell{0}", i + 1);

                bool showhotdot = false;
                // Stops at the first slot needing attention: an item in slots 1 to 5 below its
                // TopLevel, or an empty slot with a fitting item in the bag. Either one shows the
                // cell's dot.
                for (int j = 0; j < LineupConfig.EquipCount; j++) {
                    Dictionary<int, ItemProperty> heroEquips = EquipItemList[cpArray[i].EquipOrder];
                    if (heroEquips.ContainsKey(j + 1)) {
                        int itemTypeId = heroEquips[j + 1].Config.typeID;
                        if (IsSelf && j <= 4 && heroEquips[j + 1].Level < heroEquips[j + 1].TopLevel) {
                            CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                            showhotdot = true;
                            break;
                        }
                    } else if (IsSelf && HasBetterEquip(j + 1)) {
                        CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                        showhotdot = true;
                        break;
                    }
                }
                // The checks below run only when no dot is shown yet, and they skip position 0,
                // the protagonist. They test hero level against the role level, then the awake and
                // talent skill unlocks with the same rules as RefreshButtonHotDot.
                if (!showhotdot && i != 0 && cpArray[i].Level < GameData.roleCortege.Level) {
                    CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                    showhotdot = true;
                }
                if (!showhotdot && i != 0 && cpArray[i].AwakeSkillID != 0 &&
                    cpArray[i].AwakeSkillLevel < allLimits.Count()
                    ) {

                    var unlock = allLimits[cpArray[i].AwakeSkillLevel];
                    if (unlock.type == 1) {
                        if (unlock.value == 0 || cpArray[i].AdvanceLevel >= unlock.value) {
                            CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                            showhotdot = true;
                        }
                    } else if (unlock.type == 2) {
                        if (unlock.value == 0 || cpArray[i].Level >= unlock.value) {
                            CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                            showhotdot = true;
                        }
                    }
                }
                if (!showhotdot && i != 0 && cpArray[i].TalentSkillID != 0 &&
                    cpArray[i].TalentSkillLevel < allLimits.Count()
                    ) {

                    var unlock = allLimits[cpArray[i].TalentSkillLevel];
                    if (unlock.type == 1) {
                        if (unlock.value == 0 || cpArray[i].AdvanceLevel >= unlock.value) {
                            CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                            showhotdot = true;
                        }
                    } else if (unlock.type == 2) {
                        if (unlock.value == 0 || cpArray[i].Level >= unlock.value) {
                            CommonUtil.HotDotTip(heroCell, new Vector2(88f, -10f)).SetVisible(true);
                            showhotdot = true;
                        }
                    }
                }
            }
        }
        if (IsSelf) {
            // Lock cells fill the remaining slots, and each Tag is the slot number. Example:
            // EquipCortegeCount 6 and CortegeCount 4 give tags "5" and "6", which SwitchPanel uses
            // to index EquipOrderOpenLevel.
            for (int i = 0; i < LineupConfig.EquipCortegeCount - RoleProperty.CortegeCount; i++) {
                dfControl heroCell = heroListPanel.AddPrefab("UIPanel/LineupView/HeroCell");
                heroCell.Find("lock").IsVisible = true;
                heroCell.name = "lock";
                heroCell.Tag = (i + 1 + RoleProperty.CortegeCount).ToString();
            }
        }

        if (IsOpenCheer) {//八卦
            // The bagua cell gets Tag "-2" and starts with its effect and dot off; HotDotLineUp
            // later decides whether to show them.
            dfControl BtnbaGua = heroListPanel.AddPrefab("UIPanel/LineupView/bagua");
            BtnbaGua.name = "bagua";
            BtnbaGua.Tag = "-2";
            BtnbaGua.TabIndex = -1;
            BtnbaGua.gameObject.FindGo("bagua/UI_bagua").SetActive(false);
            baGuaButton = BtnbaGua.gameObject.FindGo("bagua").gameObject.GetComponent<dfButton>();
            CommonUtil.HotDotTip(baGuaButton, new Vector2(100f, 0f)).SetVisible(false);
        }


        // Every cell now in the column gets the click handler, including add, lock and bagua
        // cells.
        List<dfControl> heroControls = heroListPanel.FindAll();
        for (int i = 0; i < heroControls.Count; i++) {
            dfControl heroControl = heroControls[i];
            heroControl.Click += OnClickHeroCell;
        }
    }

    /// <summary>
    /// 主角固定在首位，其余按攻击范围从小到大排序
    /// </summary>
    /// <param name="EquipCortegeList"></param>
    /// <returns></returns>
    public static CortegeProperty[] GetSortedList(Dictionary<int, CortegeProperty> EquipCortegeList) {
        // Insertion sort: slot 0 always holds order 1 (the protagonist), and orders 2 to Count are
        // inserted by ascending Config.baseDamageScope. Each insert walks down from the end, skips
        // null slots, and moves larger entries up one place. Example: [P, A(3)] plus B(1) gives
        // [P, B, A]. On equal scope the walk stops, so the lower order stays first.
        CortegeProperty[] targetCP = new CortegeProperty[LineupConfig.EquipCortegeCount];
        targetCP[0] = EquipCortegeList[1];

        for (int i = 2; i <= EquipCortegeList.Count; i++) {
            CortegeProperty currCP = EquipCortegeList[i];
            float range = currCP.Config.baseDamageScope;
            int j;
            for (j = LineupConfig.EquipCortegeCount - 1; j >= 1; j--) {

                if (targetCP[j] == null) {
                    continue;
                }

                if (targetCP[j].Config.baseDamageScope > range) {
                    targetCP[j + 1] = targetCP[j];
                } else {
                    break;
                }

            }
            targetCP[j + 1] = EquipCortegeList[i];
        }

        return targetCP;
    }

    /// <summary>
    /// Returns the skillRange of the skill definition for the hero's normal skill.
    /// </summary>
    private float GetAttackRange(CortegeProperty cp) {
        int skillId = cp.Config.normalSkillID;
        float skillRange = NordeRen.Scripts.FightHandler.HeroController.GetSkillDef(skillId).skillRange;
        return skillRange;
    }

    #endregion

    #region ui控件相应

    /// <summary>
    /// ui控件响应
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void OnClickAddHeroPanel(dfControl control, dfMouseEventArgs mouseEvent) {
        // Opens the hero picker to fill order Count + 1, the next free equip order.
        AllCortegeList.Create(gameObject, EquipCortegeList.Count + 1, AllCortegeList.OpenType.ChangeCortege);
    }

    private void OnClickHeroCell(dfControl control, dfMouseEventArgs mouseEvent) {
        // Clicking an add-hero cell while the add panel is showing opens the picker. If the panel
        // is not showing yet, the click only switches to it.
        if (control.Tag.ToInt() == -1 && AddHeroPanel.IsVisible) {
            OnOpenDialog();
            AllCortegeList.Create(gameObject, EquipCortegeList.Count + 1, AllCortegeList.OpenType.ChangeCortege);
        }
        // The cell name serves as the button type, and the Tag as the list position or special
        // index.
        SwitchPanel(control.name, control.Tag.ToInt());
    }

    /// <summary>
    /// Suit effects are hidden first, and OnCloseDialog shows them again. An icon sprite named
    /// "None" marks an empty slot (RefreshEquipList sets it), and the slot index comes from
    /// TabIndex (RegisterAllEvent sets it).
    /// </summary>
    private void OnClickEquip(dfControl control, dfMouseEventArgs mouseEvent) {
        OnOpenDialog();
        dfSprite iconSprite = control.transform.Find("empty/icon").GetComponent<dfSprite>();
        if (iconSprite.SpriteName == "None") {
            if (IsSelf) {
                // On the player's own lineup, an empty slot opens the equipment picker, filtered
                // by the slot index cast to ItemSubType and by the hero's type.
                AllEquipList.Create(gameObject, CurOrder, (ItemSubType)control.TabIndex, EquipCortegeList[CurOrder].typeID, OnCloseDialog);
            }
        } else if (control.TabIndex <= 5) { //除肌体外的装备
            if (IsSelf) {
                EquipMainUIHandler.Create(LineupView.FindGo("root_panel"), EquipItemList[CurOrder][control.TabIndex],
                    EquipMainUIHandler.eOpenType.lineup, EquipItemList[CurOrder], OnCloseDialog, true, EquipCortegeList[CurOrder].typeID);
            } else {
                EquipMainUIHandler.Create(LineupView.FindGo("root_panel"), EquipItemList[CurOrder][control.TabIndex],
                    EquipMainUIHandler.eOpenType.lookonly, EquipItemList[CurOrder], OnCloseDialog, true, 0);
            }
        } else {
            if (IsSelf) {
                long equipid = EquipItemList[CurOrder][control.TabIndex].ID;
                int isObtain = 3;
                int typeId = EquipItemList[CurOrder][control.TabIndex].typeID;
                CommonUtil.InitItemInfoUIHandle(isObtain, equipid, typeId, false, OnCloseDialog, null, EquipCortegeList[CurOrder].typeID);
            } else {
                CommonUtil.InitItemInfoUIHandle(4, 0, 0, false, OnCloseDialog, EquipItemList[CurOrder][control.TabIndex]);
            }
        }
    }

    /// <summary>
    /// Opens the hero picker to replace the hero at the current equip order.
    /// </summary>
    private void OnClickChangeHeroButton(dfControl control, dfMouseEventArgs mouseEvent) {
        OnOpenDialog();
        AllCortegeList.Create(gameObject, CurOrder, AllCortegeList.OpenType.ChangeCortege);
    }

    /// <summary>
    /// TabIndex is the cheer slot number. Unlocked slots open the cheer picker; locked ones show
    /// the level from CheerOrderOpenLevel. Other players' lineups ignore the click.
    /// </summary>
    private void OnClickCheerOrder(dfControl control, dfMouseEventArgs mouseEvent) {
        if (!IsSelf) {
            return;
        }
        int cheerOrder = control.TabIndex;
        if (cheerOrder <= RoleProperty.CheerCortegeCount) {
            AllCortegeList.Create(gameObject, cheerOrder, AllCortegeList.OpenType.ChangeCheerCortege);
        } else {
            CommonUtil.DisplayHint(String.Format(StrDict.GetStr("open_less_level"), LineupConfig.CheerOrderOpenLevel[cheerOrder]));
        }
    }

    /// <summary>
    /// ui控件按钮响应
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    #region 按钮

    #region 左边上方按钮
    private void OnClickAutoEquipButton(dfControl control = null, dfMouseEventArgs mouseEvent = null) {
        // Shows the wait indicator, then sends the request with the current equip order.
        // OnAutoEquipResult stops the indicator when the reply arrives.
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Network.SendCommonMsg(eMsgEventID.MsgAutoPutonReq, new Dictionary<string, object>{
            {"order", CurOrder},
        });
    }

    /// <summary>
    /// The reply is handled by OnAutoUpgradeResult, which also stops the wait indicator.
    /// </summary>
    private void OnClickAutoEnhanceButton(dfControl control, dfMouseEventArgs mouseEvent) {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Network.SendCommonMsg(eMsgEventID.MsgAutoUpgradeEquipReq, new Dictionary<string, object>{
            {"order", CurOrder},
        });
        // The power popup is held back here and released in OnCloseUpgradeList, after the upgrade
        // summary is closed, or when no summary is shown.
        FightPower.popBlockOn();
    }

    /// <summary>
    /// The enhancement screen is attached to root_panel and calls OnCloseDialog when closed, so the
    /// hero list is rebuilt.
    /// </summary>
    private void OnClickUpgradeCortegeButton(dfControl control, dfMouseEventArgs mouseEvent) {
        OnOpenDialog();
        QianghuaUIHandle.CreateQianghua(LineupView.FindCtl("root_panel"), EquipCortegeList[CurOrder].ID, OnCloseDialog);
    }
    #endregion

    #region 中间主模型

    /// <summary>
    /// The selection is cleared before the step. A step past the last hero ends in the bagua panel
    /// (see ChangeCurHero).
    /// </summary>
    private void OnClickLeftButton(dfControl control, dfMouseEventArgs mouseEvent) {
        RemoveSelectedState();
        ChangeCurHero(CurHeroIndex - 1);
    }
    private void OnClickRightButton(dfControl control, dfMouseEventArgs mouseEvent) {
        RemoveSelectedState();
        ChangeCurHero(CurHeroIndex + 1);
    }
    /// <summary>
    /// Opens the hero detail screen on tab 3. The player's own heroes are passed by ID; other
    /// players' heroes are passed as the object with the owner's role name.
    /// </summary>
    private void OnClickViewSkillButton(dfControl control, dfMouseEventArgs mouseEvent) {
        OnOpenDialog();
        if (IsSelf) {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder].ID, OnCloseDialog, 3);
        } else {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder], OnCloseDialog, 3, true, RoleProperty.Name);
        }
    }

    /// <summary>
    /// Tapping the model opens the same tab-3 hero screen as the skill button.
    /// </summary>
    private void OnClickTouchPanel(dfControl control = null, dfMouseEventArgs mouseEvent = null) {
        OnOpenDialog();
        if (IsSelf) {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder].ID, OnCloseDialog, 3);
        } else {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder], OnCloseDialog, 3, true, RoleProperty.Name);
        }
    }
    #endregion

    #region 底部按钮

    /// <summary>
    /// Property block: opens the hero screen on tab 1.
    /// </summary>
    private void OnClickPropertyInfo(dfControl control, dfMouseEventArgs mouseEvent) {
        OnOpenDialog();
        if (IsSelf) {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder].ID, OnCloseDialog, 1);
        } else {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder], OnCloseDialog, 1, true, RoleProperty.Name);
        }
    }
    /// <summary>
    /// Fate block: opens the hero screen on tab 2.
    /// </summary>
    private void OnClickFateInfo(dfControl control, dfMouseEventArgs mouseEvent) {
        OnOpenDialog();
        if (IsSelf) {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder].ID, OnCloseDialog, 2);
        } else {
            HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder], OnCloseDialog, 2, true, RoleProperty.Name);
        }
    }

    #endregion

    /// <summary>
    /// Destroys the component's object and the view, then calls FightBack at most once.
    /// </summary>
    private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent) {
        GameObject.Destroy(this.gameObject);
        ViewController.DestroyView();
        if (FightBack != null) { //是否返回战斗
            FightBack();
            FightBack = null; //没有的话两个弹出，bug。
        }
    }

    /// <summary>
    /// Hides the upgrade summary and releases the fight-power popup held by
    /// OnClickAutoEnhanceButton. If the summary flagged the equipment tutorial, extra tutorial 12
    /// step 11 starts for the current order.
    /// </summary>
    private void OnCloseUpgradeList(dfControl control, dfMouseEventArgs mouseEvent) {
        UpgradeListPanel.IsVisible = false;
        FightPower.popBlockOff();
        if (triggerEquipUpgradeTutorial) {
            Tutorial.GetInstance().ProcessExtra(12, 11, null, new long[] { CurOrder }, LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList")));
        }
    }

    #endregion

    #endregion

    #region 回调相应

    /// <summary>
    /// Hides the suit effects so they do not show above the dialog.
    /// </summary>
    private void OnOpenDialog() {
        for (var i = 0; i < SuitEffectlist.Count; i++) {
            SuitEffectlist[i].SetActive(false);
        }
    }

    /// <summary>
    /// Shows the effects again, then rebuilds the hero list and the button dots, because the dialog
    /// may have changed heroes or equipment. Finally it runs tutorial step 70, pointing at the
    /// close button.
    /// </summary>
    private void OnCloseDialog() {
        for (var i = 0; i < SuitEffectlist.Count; i++) {
            SuitEffectlist[i].SetActive(true);
        }

        InitHeroList();
        RefreshButtonHotDot(CurOrder);

        Tutorial.GetInstance().ProcessTutorial(70, null, null, LineupView.FindCtl("CloseBtn"));
    }

    /// <summary>
    /// 服务器返回一键装备操作结果function
    /// </summary>
    /// <param name="msg"></param>
    private void OnAutoEquipResult(Dictionary<string, object> msg) {
        // The wait indicator stops whatever the result, and tutorial step 13 is processed even
        // when the request failed.
        WaitUIHandle.Stop(false);
        // A response_type of 0 means success; the current hero's slots, stats, fates and the hero
        // list are redrawn.
        if (msg["response_type"].ToInt() == 0) {
            RefreshEquipList(EquipItemList[CurOrder]);
            RefreshPropertyInfo(CurOrder);
            RefreshFateInfo(CurOrder);
            InitHeroList();
            QuestUIHandle.PopComplete();
        }

        // Tutorial step 13's first callback opens the equipment screen for the item in slot 1 of
        // the current hero, fetched from GameData.itemList by its ID. The other four callbacks are
        // empty.
        Tutorial.CallbackFunc[] funcs = new Tutorial.CallbackFunc[]{
            (_attr)=>{
                EquipMainUIHandler.Create(LineupView.FindGo("root_panel"),GameData.itemList[EquipItemList[CurOrder][1].ID],
                    EquipMainUIHandler.eOpenType.lineup, EquipItemList[CurOrder], OnCloseDialog);
            },
            null,
            null,
            null,
            null
        };
        Tutorial.GetInstance().ProcessTutorial(13, funcs);
    }

    /// <summary>
    /// 服务器返回一键强化操作结果function
    /// </summary>
    /// <param name="msg"></param>
    private void OnAutoUpgradeResult(Dictionary<string, object> msg) {
        // On success, the boost effect plays after 1.5 s and the summary shows after 2 s, while
        // the weapon effect and the redraws happen at once. On failure, the power popup block is
        // released here, because no summary will do it.
        WaitUIHandle.Stop(false);
        if (msg["response_type"].ToInt() == 0) {
            StartCoroutine(PlayDelayEffect("UI_Boost_4-2", 1.5f));
            StartCoroutine(OnShowUpgradeList(msg, 2f));

            EquipUpgradeUIHandler.PlayEffect(LineupView.FindCtl("HeroInfoPanel/EffectPanel"), "UI_weaponUp", new Vector3(0, 0, 0));

            RefreshPropertyInfo(CurOrder);
            RefreshEquipList(EquipItemList[CurOrder]);
            InitHeroList();
        } else {
            FightPower.popBlockOff();
        }
    }

    /// <summary>
    /// After the delay, all five summary rows are hidden and then filled in order, one row per
    /// entry in upgrade_list, each with its old level, new level and icon.
    /// </summary>
    private IEnumerator OnShowUpgradeList(
        Dictionary<string, object> msg, float seconds) {
        yield return new WaitForSeconds(seconds);

        for (int i = 0; i < 5; i++) {
            LineupView.FindCtl(CommonUtil.Strcat("UpgradeListPanel/LVup{0}", i + 1)).IsVisible = false;
        }

        int upgradeCount = 0;
        foreach (Dictionary<string, object> upgrade in msg["upgrade_list"].ToMsg().Values) {

            int typeId = upgrade["type_id"].ToInt();
            int oldLevel = upgrade["old_level"].ToInt();
            int newLevel = upgrade["new_level"].ToInt();
            int costItem = upgrade["cost_item"].ToInt();
            int costMoney = upgrade["cost_money"].ToInt();

            upgradeCount++;
            var controlPanel = LineupView.FindCtl(CommonUtil.Strcat("UpgradeListPanel/LVup{0}", upgradeCount));
            controlPanel.IsVisible = true;

            dfLabel level1Lb = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("UpgradeListPanel/LVup{0}/level1", upgradeCount));
            level1Lb.Text = oldLevel.ToString();

            dfLabel level2Lb = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("UpgradeListPanel/LVup{0}/level2", upgradeCount));
            level2Lb.Text = newLevel.ToString();

            dfSprite iconSprite = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("UpgradeListPanel/LVup{0}/icon", upgradeCount));
            CommonUtil.SetIcon(iconSprite, 5, typeId);

            //触发装备升级的新手引导
            if (Tutorial.GetInstance().GetExtraIndex(12) && newLevel >= 50 && GameData.roleCortege.Level >= 38) {
                triggerEquipUpgradeTutorial = true;
            }
        }

        // With at least one upgrade, the totals are shown: total_cost_item in the copper_num label
        // and total_cost_money in the sivler_num label. With none, the popup block is released
        // now, since OnCloseUpgradeList will not run.
        if (upgradeCount > 0) {
            var consumeIcon1Count = msg["total_cost_item"].ToInt();
            var consumeIcon2Count = msg["total_cost_money"].ToInt();

            dfLabel consumeLbTemp = (dfLabel)LineupView.FindCtl("UpgradeListPanel/UpgradeConsume/copper_num");
            consumeLbTemp.Text = consumeIcon1Count.ToString();

            consumeLbTemp = (dfLabel)LineupView.FindCtl("UpgradeListPanel/UpgradeConsume/sivler_num");
            consumeLbTemp.Text = consumeIcon2Count.ToString();

            UpgradeListPanel.IsVisible = true;
        } else {
            FightPower.popBlockOff();
        }
    }


    /// <summary>
    /// Waits the given number of seconds, then plays the named effect on the hero effect panel.
    /// </summary>
    private IEnumerator PlayDelayEffect(string EffectName, float seconds) {
        yield return new WaitForSeconds(seconds);
        EquipUpgradeUIHandler.PlayEffect(LineupView.FindCtl("HeroInfoPanel/EffectPanel"), EffectName, new Vector3(0, 0, 0));
    }

    /// <summary>
    /// 服务器返回卡牌穿装备操作结果function
    /// </summary>
    /// <param name="msg"></param>
    private void OnPutOnEquipResult(Dictionary<string, object> msg) {
        // On success, the current hero's slots, stats and fates are redrawn, the list is rebuilt,
        // and completed quests pop.
        if (msg["response_type"].ToInt() == 0) {
            RefreshEquipList(EquipItemList[CurOrder]);
            RefreshPropertyInfo(CurOrder);
            RefreshFateInfo(CurOrder);
            InitHeroList();
            QuestUIHandle.PopComplete();
        }
    }

    /// <summary>
    /// Shared by the upgrade, add-exp, sell, refine and temp-package-out replies, each of which
    /// must carry equip_id. The current hero's panels are redrawn only if the item belongs to
    /// CurOrder; the hero list is always rebuilt.
    /// </summary>
    private void OnUpgradeEquipResult(Dictionary<string, object> msg) {
        if (msg["response_type"].ToInt() == 0 && msg.ContainsKey("equip_id")) {
            long equipid = msg["equip_id"].ToLong();
            if (CurOrder == GameData.itemList[equipid].EquipOrder) {
                RefreshEquipList(EquipItemList[CurOrder]);
                RefreshPropertyInfo(CurOrder);
            }
            InitHeroList();
        }
    }

    /// <summary>
    /// Advancing changes stars and stats but not the list, so only the base info and properties are
    /// redrawn.
    /// </summary>
    private void OnAdvanceCortegeResult(Dictionary<string, object> msg) {
        if (msg["response_type"].ToInt() == 0) {
            RefreshBaseInfo(CurOrder);
            RefreshPropertyInfo(CurOrder);
        }
    }

    /// <summary>
    /// Upgrading changes level and stats, and the level badge in the list, so the list is rebuilt
    /// too.
    /// </summary>
    private void OnUpgradeCortegeResult(Dictionary<string, object> msg) {
        if (msg["response_type"].ToInt() == 0) {
            RefreshBaseInfo(CurOrder);
            RefreshPropertyInfo(CurOrder);
            InitHeroList();
        }
    }

    /// <summary>
    /// 服务器返回英雄上阵操作消息
    /// </summary>
    /// <param name="msg"></param>
    private void OnPutOnCortegeResult(Dictionary<string, object> msg) {
        // The list is rebuilt first, so the new hero already has a cell; its equip order is read
        // from GameData.cortegeList using the returned cortege_id.
        if (msg["response_type"].ToInt() == 0) {
            InitHeroList();
            long cortegeId = msg["cortege_id"].ToLong();
            int order = GameData.cortegeList[cortegeId].EquipOrder;
            //清空上阵前buff数据
            if (currentHeroFateIndex != 0 && EquipCortegeList.ContainsKey(currentHeroFateIndex)) {
                int typeId = EquipCortegeList[currentHeroFateIndex].typeID;
                FateInfo.clearCortegeFate(typeId);
            }

            //选中刚上阵的英雄
            List<dfControl> heros = LineupView.FindCtl("HeroListPanel/HeroList").FindAll();
            for (int i = 0; i < heros.Count; i++) {
                dfControl hero = heros[i];
                // The cell whose TabIndex equals the new hero's order is selected. CurHeroIndex is
                // set to -3 first so the same-index guard in SwitchPanel cannot skip it.
                if (hero.TabIndex == order) { //和装备顺序一样。
                    //重置当前位置
                    CurHeroIndex = -3;
                    SwitchPanel("HeroCell", hero.Tag.ToInt()); //几个景位置，面板上有1.2.3...
                }
            }
            // Cheer slots are redrawn because the slot views depend on the current lineup data.
            RefreshCheerList();
            QuestUIHandle.PopComplete();
        }
    }

    /// <summary>
    /// 服务器返回阵法上阵成功消息
    /// </summary>
    /// <param name="msg"></param>
    private void OnChangeCheerOrderResult(Dictionary<string, object> msg) {
        // Only the slot named by the hero's CheerOrder is redrawn, using CheerCortegeList, which
        // must already hold that slot; the full fate overview is then rebuilt.
        if (msg["response_type"].ToInt() == 0) {
            long cortegeId = msg["cortege_id"].ToLong();
            int cheerOrder = GameData.cortegeList[cortegeId].CheerOrder;
            dfSprite heroIcon = (dfSprite)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/HeroIcon", cheerOrder));
            dfControl lockSprite = LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/lock", cheerOrder));

            int typeId = CheerCortegeList[cheerOrder].Config.typeID;
            CommonUtil.SetIcon(heroIcon, 4, typeId);
            heroIcon.IsVisible = true;
            lockSprite.IsVisible = false;

            dfLabel nameLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/HeroName", cheerOrder));
            dfLabel propLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/property", cheerOrder));
            dfLabel valueLabel = (dfLabel)LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}/value", cheerOrder));
            propLabel.IsVisible = false;
            valueLabel.IsVisible = false;

            int quality = CommonUtil.GetQuality(4, typeId);
            nameLabel.IsVisible = true;
            nameLabel.Text = CommonUtil.GetObjectName(4, typeId);
            nameLabel.SetQualityColor(quality);

            RefreshAllFateDetail();

        }
    }

    /// <summary>
    /// 被销毁时的回调事件
    /// </summary>
    void OnDestroy() {

        // Mirrors RegisterAllEvent: each click handler and each server-response handler added
        // there is removed here, so no callback reaches this destroyed component.
        for (int i = 0; i < LineupConfig.EquipCount; i++) {
            LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}", (i + 1))).Click -= OnClickEquip;
        }

        for (int i = 0; i < LineupConfig.CheerCortegeCount; i++) {
            dfControl cheerNode = LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}", (i + 1)));
            cheerNode.Click -= OnClickCheerOrder;
            cheerNode.TabIndex = i + 1;
        }

        // Hero cells are taken from the column as it stands now, because InitHeroList may have
        // replaced them since Start.
        List<dfControl> heros = LineupView.FindCtl("HeroListPanel/HeroList").FindAll();
        for (int i = 0; i < heros.Count; i++) {
            dfControl hero = heros[i];
            hero.Click -= OnClickHeroCell;
        }

        LineupView.FindCtl("AddHeroPanel").Click -= OnClickAddHeroPanel;
        LineupView.FindCtl("CloseBtn").Click -= OnClickCloseBtn;

        LineupView.FindCtl("HeroInfoPanel/HeroButtons/ChangeHeroButton").Click -= OnClickChangeHeroButton;
        LineupView.FindCtl("HeroInfoPanel/HeroButtons/AutoEquipButton").Click -= OnClickAutoEquipButton;
        LineupView.FindCtl("HeroInfoPanel/HeroButtons/AutoEnhanceButton").Click -= OnClickAutoEnhanceButton;
        LineupView.FindCtl("HeroInfoPanel/DetailInfo/ViewSkillButton").Click -= OnClickViewSkillButton;
        LineupView.FindCtl("HeroInfoPanel/HeroButtons/UpgradeCortegeButton").Click -= OnClickUpgradeCortegeButton;
        LineupView.FindCtl("HeroInfoPanel/LeftButton").Click -= OnClickLeftButton;
        LineupView.FindCtl("HeroInfoPanel/RightButton").Click -= OnClickRightButton;
        LineupView.FindCtl("HeroInfoPanel/TouchPanel").Click -= OnClickTouchPanel;
        LineupView.FindCtl("HeroInfoPanel/DetailInfo/PropertyInfo").Click -= OnClickPropertyInfo;
        LineupView.FindCtl("HeroInfoPanel/DetailInfo/FateInfo").Click -= OnClickFateInfo;
        LineupView.FindCtl("UpgradeListPanel/close").Click -= OnCloseUpgradeList;

        // OnUpgradeEquipResult is removed from all five request types it was registered for; a
        // handler added in RegisterAllEvent needs a matching line here.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgAutoPutonReq, OnAutoEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgAutoUpgradeEquipReq, OnAutoUpgradeResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgPutOnEquipReq, OnPutOnEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgPutOnCortegeReq, OnPutOnCortegeResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgChangeCheerOrderReq, OnChangeCheerOrderResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgUpgradeCortegeReq, OnUpgradeCortegeResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgUpgradeEquipReq, OnUpgradeEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgAddEquipExpReq, OnUpgradeEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgSellEquipReq, OnUpgradeEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgRefineEquipReq, OnUpgradeEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgTempPackageOutReq, OnUpgradeEquipResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgAdvanceCortegeReq, OnAdvanceCortegeResult);
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    private void RegisterAllEvent() {

        // Equipment slot TabIndex is set to the slot number (1 to EquipCount); OnClickEquip uses
        // it as the slot key.
        for (int i = 0; i < LineupConfig.EquipCount; i++) {
            dfControl btnEquip = LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}", (i + 1)));
            btnEquip.Click += OnClickEquip;
            btnEquip.TabIndex = i + 1; //装备位置
        }

        // Cheer slot TabIndex is set to the slot number for OnClickCheerOrder.
        for (int i = 0; i < LineupConfig.CheerCortegeCount; i++) {
            dfControl cheerNode = LineupView.FindCtl(CommonUtil.Strcat("FateInfoPanel/SlotList/slot{0}", (i + 1)));
            cheerNode.Click += OnClickCheerOrder;
            cheerNode.TabIndex = i + 1;
        }

        LineupView.FindCtl("AddHeroPanel").Click += OnClickAddHeroPanel;
        LineupView.FindCtl("CloseBtn").Click += OnClickCloseBtn;

        LineupView.FindCtl("HeroInfoPanel/HeroButtons/ChangeHeroButton").Click += OnClickChangeHeroButton;
        LineupView.FindCtl("HeroInfoPanel/HeroButtons/AutoEquipButton").Click += OnClickAutoEquipButton;
        LineupView.FindCtl("HeroInfoPanel/HeroButtons/UpgradeCortegeButton").Click += OnClickUpgradeCortegeButton;
        LineupView.FindCtl("HeroInfoPanel/HeroButtons/AutoEnhanceButton").Click += OnClickAutoEnhanceButton;

        LineupView.FindCtl("HeroInfoPanel/DetailInfo/ViewSkillButton").Click += OnClickViewSkillButton;
        LineupView.FindCtl("HeroInfoPanel/LeftButton").Click += OnClickLeftButton;
        LineupView.FindCtl("HeroInfoPanel/RightButton").Click += OnClickRightButton;
        LineupView.FindCtl("HeroInfoPanel/TouchPanel").Click += OnClickTouchPanel;
        LineupView.FindCtl("HeroInfoPanel/DetailInfo/PropertyInfo").Click += OnClickPropertyInfo;
        LineupView.FindCtl("HeroInfoPanel/DetailInfo/FateInfo").Click += OnClickFateInfo;

        LineupView.FindCtl("UpgradeListPanel/close").Click += OnCloseUpgradeList;


        // Each server reply type is routed to its handler. OnUpgradeEquipResult serves several
        // equipment replies, and OnDestroy removes them all.
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgAutoPutonReq, OnAutoEquipResult); //一键装备的响应
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgAutoUpgradeEquipReq, OnAutoUpgradeResult); //一键升级的响应
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgPutOnEquipReq, OnPutOnEquipResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgPutOnCortegeReq, OnPutOnCortegeResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgChangeCheerOrderReq, OnChangeCheerOrderResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgUpgradeCortegeReq, OnUpgradeCortegeResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgUpgradeEquipReq, OnUpgradeEquipResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgAddEquipExpReq, OnUpgradeEquipResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgSellEquipReq, OnUpgradeEquipResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgRefineEquipReq, OnUpgradeEquipResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgTempPackageOutReq, OnUpgradeEquipResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgAdvanceCortegeReq, OnAdvanceCortegeResult);
    }

    /// <summary>
    /// 查找需要的ui控件
    /// </summary>
    private void FindControls() {
        // Caches the panels that SwitchPanel toggles; it must run before the first SwitchPanel
        // call. The hero action buttons are shown only on the player's own lineup.
        HeroInfoPanel = LineupView.FindCtl("HeroInfoPanel");
        FateInfoPanel = LineupView.FindCtl("FateInfoPanel");
        AddHeroPanel = LineupView.FindCtl("AddHeroPanel");
        UpgradeListPanel = LineupView.FindCtl("UpgradeListPanel");
        SeatSprite = LineupView.FindCtl("seat");
        LineupView.FindCtl("HeroInfoPanel/HeroButtons").IsVisible = IsSelf;
    }

    /// <summary>
    /// 启动时调用
    /// </summary>
    void Start() {

        // Height that matches a 1280-wide reference for the current screen aspect. Example:
        // 1920x1080 gives 1280 / 1.777… = 720, and the hero column is 0.9305556 × 720 ≈ 670 high.
        float curHigh = 1280 / ((float)Screen.width / Screen.height);
        LineupView.FindCtl("AddHeroPanel/bg").Height = curHigh;
        LineupView.FindCtl("HeroListPanel").Height = curHigh;
        LineupView.FindCtl("HeroListPanel/HeroList").Height = curHigh * 0.9305556f;
        LineupView.FindCtl("HeroListPanel/HeroList").RelativePosition = new Vector3(0, 24, 0);

        var old = LineupView.FindCtl("bg");
        // The background keeps its x and y position but is set to z 6.
        old.transform.position = new Vector3(old.transform.position.x, old.transform.position.y, 6f);

        // LineupConfig is initialised before the first lookup in any of its tables, and FateInfo
        // gets the lineup data before any fate is checked.
        LineupConfig.init();
        FateInfo.SetData(EquipCortegeList, CheerCortegeList, EquipItemList);
        // HasCalAllFate is a static flag on FateInfo, so the full fate pass with clear=true runs
        // only on the first opening.
        if (!FateInfo.HasCalAllFate) {
            RefreshAllFateDetail(true);
            FateInfo.HasCalAllFate = true;
        }
        if (IsSelf) {
            // On the player's own lineup, cheer slots open when the player level reaches the level
            // for slot 1; other players' lineups always show them.
            IsOpenCheer = (GameData.PlayerLevel >= LineupConfig.CheerOrderOpenLevel[1]);
        } else { //敌人不需要权限判断
            IsOpenCheer = true;
        }
        // The effect list must exist before InitHeroList and SwitchPanel reach RemoveAllSuitEffect
        // or the dialog callbacks.
        SuitEffectlist = new List<GameObject>();
        FindControls();
        InitHeroList();
        InitCheerList();
        RegisterAllEvent();

        // The first view is the add-hero panel when the player has free unlocked slots (read from
        // GameData.roleProperty); otherwise it is list position 1, the protagonist. CurHeroIndex
        // starts at 0, so this first switch passes the same-index guard.
        if (IsSelf && GameData.roleProperty.CortegeCount - EquipCortegeList.Count > 0) {
            SwitchPanel("AddHero", -1);
        } else {
            SwitchPanel("HeroCell", 1);
        }

        #region tutorial
        // Tutorial step 6 callbacks, in order: open the hero picker for the next order, select
        // list position 4, open the hero screen on tab 3, select list position 2.
        Tutorial.CallbackFunc[] funcs = new Tutorial.CallbackFunc[]{
            (_attr)=>{
                AllCortegeList.Create(gameObject, EquipCortegeList.Count + 1, AllCortegeList.OpenType.ChangeCortege);
            },
            (_attr)=>{
                SwitchPanel(string.Empty,4);
            },
            (_attr)=>{
                HeroUIHandle.CreateHeroUI(EquipCortegeList[CurOrder].ID, OnCloseDialog, 3);
            },
            (_attr)=>{
                SwitchPanel(string.Empty,2);
            }

        };
        Tutorial.GetInstance().ProcessTutorial(6,funcs,null,
            LineupView.FindCtl("HeroInfoPanel/DetailInfo/FateInfo"),
            LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}",7)),
            LineupView.FindCtl("HeroListPanel/HeroList/HeroCell2/AddHero"));

        // The bagua dot is set once the hero list exists. The fate tutorial that follows (extra
        // 10, step 2) reuses the same callbacks and targets.
        HotDotLineUp();

        //缘分新手引导
        Tutorial.GetInstance().ProcessExtra(10,2,funcs,null,
            LineupView.FindCtl("HeroInfoPanel/DetailInfo/FateInfo"),
            LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}",7)),
            LineupView.FindCtl("HeroListPanel/HeroList/HeroCell2/AddHero"));

        //战棋大师   
        if(Tutorial.GetInstance().GetExtraIndex(777) && GameData.roleCortege.Level == 38){
            // At role level exactly 38 with extra tutorial 777 pending, each order 1 to 6 is
            // checked for a slot-7 item of quality 1. For a match, the cell with that TabIndex is
            // selected, callback 3 is replaced with a click on slot 7, and extra step 70 runs.
            for(int i = 1;i <= 6;i++){
                if(GameData.EquipItemList[i].ContainsKey(7)
                    && GameData.EquipItemList[i][7].Config.quality == 1){
                        for(int j = 1;j <= 6;j++){
                            dfControl heroControl = LineupView.FindCtl(CommonUtil.Strcat("HeroListPanel/HeroList/HeroCell{0}",j));
                            if(heroControl.TabIndex == i){
                                SwitchPanel(string.Empty,j);
                            }
                        }
                        funcs[3] = (_attr)=>{
                             //打开强化装备界面
                             LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}",7)).DoClick();
                            };
                        Tutorial.GetInstance().ProcessExtra(777,70,funcs,null);
                }
            }
        }
        //4阶青龙碎片装备引导
        if(Tutorial.GetInstance().GetExtraIndex(777) && GameData.roleCortege.Level == 31){
            // At role level exactly 31 with extra tutorial 777 pending, each order 1 to 6 that has
            // an item in slot 1 gets its cell selected, callback 3 replaced with a click on slot
            // 1, and extra step 80 run.
            for(int i = 1;i <= 6;i++){
                if(GameData.EquipItemList[i].ContainsKey(1)){
                        for(int j = 1;j <= 6;j++){
                            dfControl heroControl = LineupView.FindCtl(CommonUtil.Strcat("HeroListPanel/HeroList/HeroCell{0}",j));
                            if(heroControl.TabIndex == i){
                                SwitchPanel(string.Empty,j);
                            }
                        }
                        funcs[3] = (_attr)=>{
                             //打开强化装备界面
                             LineupView.FindCtl(CommonUtil.Strcat("HeroInfoPanel/EquipList/Equip{0}",1)).DoClick();
                            };
                        Tutorial.GetInstance().ProcessExtra(777,80,funcs,null);
                }
            }
        }
        #endregion
    }

    #endregion
}
