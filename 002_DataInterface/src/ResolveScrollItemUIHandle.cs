/*
 * Builds one row of the resolve or revert scroll list. Create picks the hero or equip prefab by
 * the runtime type of the data, adds this component and calls Init. Init hands display to
 * HeroInfoSlot or EquipInfoSlot, then sets up the right-side control. In revert mode a button
 * makes the item the revert target and closes the select panel. Otherwise a checkbox selects or
 * unselects the item's ID on ResolveAltarUIHandle.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// 熔炼数据模板
/// </summary>
public class ResolveScrollItemUIHandle : MonoBehaviour
{
    private dfControl _btnRevert;
    private dfCheckbox _cbxResolve;

    //装备|符咒  基本视图
    private dfLabel _lblName;
    private dfLabel _lblLevel;
    private dfSprite _sprIcon;
    private dfLabel _lblPower;
    private dfSprite _sprStar;
    private dfLabel _lblEquipOnDesc;
    private dfLabel _lblEquipOn;

    //信息
    private CortegeProperty _cp = null;
    private ItemProperty _ip = null;
    private long _id;//熔炼ID;
    private bool _isClick;//用于区分是否由点击引起;

    #region Behavior Handle
    void Awake()
    {

    }
    #endregion

    private void Init(object info, eAltarType altarType)
    {
        GameObject srcGo = gameObject;
        dfControl ctl = GameObjectExtensions.GetdfControl(gameObject);
        // Exact type match: only CortegeProperty takes the hero path, and any other object is cast
        // to ItemProperty.
        Type infoType = info.GetType();
        if (infoType == typeof(CortegeProperty))
        {
            _cp = (CortegeProperty)info;
            _id = _cp.ID;
            //侍魂
            HeroInfoSlot slot = ctl.AddComponent<HeroInfoSlot>();
            slot.HeroInfo = _cp;
            slot.MainPanel = ctl;
            slot.FindControls();
            slot.InitOneHero(false);
        }
        else
        {
            //被动|符咒|装备|宝石
            _ip = (ItemProperty)info;
            _id = _ip.ID;
            EquipInfoSlot slot = ctl.AddComponent<EquipInfoSlot>();
            slot.MainPanel = ctl;
            slot.ItemInfo = _ip;
            slot.FindControls();
            slot.ShowInfo(true, false);

        }

        //复用的按钮,都是右侧
        _btnRevert = srcGo.FindCtl("SelectPanel/SelectButton");
        _cbxResolve = srcGo.FindCtl("SelectPanel/CheckBox") as dfCheckbox;
        // The button shows only in revert mode and the checkbox only otherwise; both get handlers
        // either way.
        _btnRevert.SetVisible(altarType == eAltarType.revert);
        _btnRevert.Click += CtlClickHandler;
        _cbxResolve.SetVisible(altarType != eAltarType.revert);
        // The initial state comes from the altar and is set before CheckChanged is hooked, so it
        // does not call back into the altar.
        _cbxResolve.SetChecked(ResolveAltarUIHandle.Instance.CheckResolveItemSelected(_id));
        _cbxResolve.CheckChanged += CbxChangeHandler;
    }


    #region 控件事件响应
    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        // Passes the hero if this row holds one, otherwise the item.
        object info = _cp;
        if (info == null)
            info = _ip;

        ResolveAltarUIHandle.Instance.SelecteRevertItem(info);
        // Choosing a revert target also closes the whole select panel.
        ResolveSelectUIHandle.Instance.Clear();
    }

    //熔炼物品选择
    private void CbxChangeHandler(dfControl ctl, bool value)
    {
        // If the altar refuses the selection, the box is unchecked again. _isClick marks that
        // reset so the resulting unchecked event skips UnSelecteResolveItem for an ID that was
        // never selected.
        if (value)
        {
            if (!ResolveAltarUIHandle.Instance.SelecteResolveItem(_id))
            {
                _isClick = true;
                (ctl as dfCheckbox).SetChecked(false);
            }
        }
        else
        {
            if (_isClick)
                _isClick = false;
            else
                ResolveAltarUIHandle.Instance.UnSelecteResolveItem(_id);
        }
    }
    #endregion

    //移除控件事件响应
    private void OnDestroy()
    {
        _btnRevert.Click -= CtlClickHandler;
        _cbxResolve.CheckChanged -= CbxChangeHandler;
    }

    #region Static Operate


    //创建
    public static void Create(dfScrollPanel fatherScp, object info, eAltarType altarType)
    {
        dfControl srcGo = null;
        Type infoType = info.GetType();
        if (infoType == typeof(CortegeProperty))
        {
            srcGo = fatherScp.AddPrefab("UIPanel/LianhunUI/LIANHUN_HeroItemPanel");
        }
        else if (infoType == typeof(ItemProperty))
        {
            srcGo = fatherScp.AddPrefab("UIPanel/LianhunUI/LIANHUN_EquipItemPanel");
        }

        // Any type other than the two above gets an error log and no row.
        if (srcGo == null)
        {
            Print.Ef("object info type is wrong, type=[{0}] in ResolveScrollItemUIHandle.Create",
                infoType.Name);
            return;
        }

        ResolveScrollItemUIHandle scpItemUI = srcGo.AddComponent<ResolveScrollItemUIHandle>();
        scpItemUI.Init(info, altarType);
    }

    #endregion
}
