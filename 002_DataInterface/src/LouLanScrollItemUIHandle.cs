/*
 * Builds one row of a scrolling list from a prefab, either a ranking entry or a prize tier. Create
 * adds the matching prefab to the panel, attaches this component and calls Init, which fills
 * labels and sprites from the data object and, for prize rows, hooks icon clicks. The click
 * handler turns the clicked control's tag back into a prize list index to show that item's
 * details, and OnDestroy detaches every handler recorded in _clickCtls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DataInterface;

public class LouLanScrollItemUIHandle : MonoBehaviour 
{
    /// <summary>
    /// The ordinal of Icon1 to Icon4 (0 to 3) doubles as the index into the prize list, so their
    /// order must match the Icon1, Icon2… slot numbering.
    /// </summary>
    private enum eCtlTags
    {
        Icon1,
        Icon2,
        Icon3,       
        Icon4,     
        
        EndPrize,

        EndTopList
    }

    private LouLanTopInfo _louLanTopInfo = null;
    private LouLanPrize _louLanPrize = null;
    
    /// <summary>
    /// Board background for ranks 1 to 3; _topListBkgSpriteNames1 holds the matching rank badge.
    /// </summary>
    private Dictionary<int, string> _topListBkgSpriteNames = new Dictionary<int, string>()
    {
        {1, "first_place_panel"}, 
        {2, "second_place_panel"},
        {3, "third_place_panel"}
    };

    private Dictionary<int, string> _topListBkgSpriteNames1 = new Dictionary<int, string>()
    {
        {1, "z-1"}, 
        {2, "z-2"},
        {3, "z-3"}
    };

    /// <summary>
    /// Records every control whose Click was subscribed, so OnDestroy can unsubscribe the same set.
    /// </summary>
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

	void Awake () 
	{
	
	}
    
    private void Init(object info, bool isTopList)
    {
        GameObject uiPrefab = gameObject;
        Dictionary<eCtlTags, string> clickCtlNames;
        if (isTopList)
        {
            // Ranking rows register no click controls, so the loop at the end subscribes nothing
            // for them.
            clickCtlNames = new Dictionary<eCtlTags, string>();

            _louLanTopInfo = (LouLanTopInfo)info;

            // 排名
            dfSprite rankStprite = uiPrefab.FindCtl("RankSprite") as dfSprite;
            dfSprite boardSprite = uiPrefab.FindCtl("backBoard") as dfSprite;
            int rank = _louLanTopInfo.Rank;
            dfLabel rankLbl = uiPrefab.FindCtl("Rank") as dfLabel;
            // Rank 2 shows badge "z-2" on board "second_place_panel" and hides the number label;
            // rank 7 hides the badge and prints the formatted rank instead. Only keys 1 to 3
            // exist, so a rank below 1 would make the indexer throw KeyNotFoundException.
            if (rank <= 3)
            {
                rankStprite.SetSpriteName(_topListBkgSpriteNames1[rank]);
                boardSprite.SetSpriteName(_topListBkgSpriteNames[rank]);
                rankLbl.SetVisible(false);
            }
            else
            {
                rankLbl.SetText(string.Format(StrDict.GetStr("loulan_rank"), rank));
                rankStprite.SetVisible(false);
            }

            // 头像
            dfSprite iconSprite = uiPrefab.FindCtl("Icon") as dfSprite;
            CommonUtil.SetIcon(iconSprite, 4, _louLanTopInfo.ShowType, false);
            
            // 姓名
            dfLabel nameLbl = uiPrefab.FindCtl("Name") as dfLabel;
            nameLbl.SetText(_louLanTopInfo.Name);

            // 联盟
            dfLabel unionLbl = uiPrefab.FindCtl("Union") as dfLabel;
            unionLbl.SetText(_louLanTopInfo.Name);

            // 等级
            dfLabel levelLbl = uiPrefab.FindCtl("Level") as dfLabel;
            levelLbl.SetText(string.Format("Lv{0}", _louLanTopInfo.Level));

            // 积分
            dfLabel pointLbl = uiPrefab.FindCtl("Point") as dfLabel;
            pointLbl.SetText(_louLanTopInfo.Score);
        }
        else
        {
            clickCtlNames = new Dictionary<eCtlTags, string>()
            {
                {eCtlTags.Icon1, "Icon1"}, 
                {eCtlTags.Icon2, "Icon2"},
                {eCtlTags.Icon3, "Icon3"}
            };

            _louLanPrize = (LouLanPrize)info;
            GameObject goUiPrefab = gameObject;
            
            dfLabel lblTitle = goUiPrefab.FindCtl("Title") as dfLabel;
            // A tier covering one rank shows a single number; a range such as 4 to 10 uses the
            // two-argument format.
            if (_louLanPrize.BeginRank == _louLanPrize.EndRank)
            {
                lblTitle.SetText(string.Format(StrDict.GetStr("loulan_rank"), _louLanPrize.BeginRank));
            }
            else
            {
                lblTitle.SetText(string.Format(StrDict.GetStr("loulan_rank2"), _louLanPrize.BeginRank, _louLanPrize.EndRank));
            }

            List<PrizeTable> prizeList = _louLanPrize.PrizeList;
            // Prize i fills the slots suffixed i + 1, so a list of three prizes fills
            // Icon1/Des1/Count1 through Icon3/Des3/Count3.
            for (int i = 0; i < prizeList.Count; i++)
            {
                int type = prizeList[i].objectType;
                int attachType = prizeList[i].attachType;

                int uiId = i + 1;                
                dfSprite iconSprite = goUiPrefab.FindCtl(string.Format("Icon{0}", uiId)) as dfSprite;
                CommonUtil.SetIcon(iconSprite, type, attachType, false);
                
                dfLabel desLbl = goUiPrefab.FindCtl(string.Format("Des{0}", uiId)) as dfLabel;
                desLbl.SetText(CommonUtil.GetObjectName(type, attachType));

                dfLabel countLbl = goUiPrefab.FindCtl(string.Format("Count{0}", uiId)) as dfLabel;
                countLbl.SetText(prizeList[i].attachCount);
            }
        }

        foreach (var kv in clickCtlNames)
        {
            dfControl clickCtl = uiPrefab.FindCtl(kv.Value);
            // The tag carries the enum value so the shared handler can tell which icon was
            // clicked.
            clickCtl.Tag = kv.Key;
            clickCtl.Click += CtlClickHandler;
            // Add throws on a repeated key, so Init is meant to run once per component.
            _clickCtls.Add(kv.Key, clickCtl);
        }
    }
    
    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;

        Print.P("CtlClickHandler", tag);
        
        switch (tag)
        {
            case eCtlTags.Icon1:
            case eCtlTags.Icon2:
            case eCtlTags.Icon3:
            case eCtlTags.Icon4:
                {
                    // Icon2 gives index 1, the prize drawn into slot 2 by Init; the bound check
                    // skips slots with no prize.
                    int index = (int)tag;
                    if (index < _louLanPrize.PrizeList.Count)
                    {
                        PrizeTable itm = _louLanPrize.PrizeList[index];
                        CommonUtil.ShowInfo(itm.objectType, itm.attachType);
                    }
                }
                break;
            default:
                break;
        }
    }

    void OnDestroy()
    {
        // Removing the handlers keeps destroyed rows from being called back by controls that
        // outlive them.
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    // 公共构建方法
    public static void Create(dfScrollPanel fatherScp, object info, bool isTopList)
    {
        dfControl itemControl;
        if (isTopList)
        { 
            itemControl = fatherScp.AddPrefab("UIPanel/LouLan/TopItem");
        }
        else
        {
            itemControl = fatherScp.AddPrefab("UIPanel/LouLan/PrizeItem");
        }

        // Init runs straight after AddComponent because the component needs the data before
        // anything reads its fields.
        LouLanScrollItemUIHandle newItem = itemControl.AddComponent<LouLanScrollItemUIHandle>();
        newItem.Init(info, isTopList);
    }
}
