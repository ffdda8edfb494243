/*
 * Shows one opponent in the debris robbing view. Create attaches this component and finds its
 * controls, and ChangeOpponent stores the debris type and the enemy and then redraws. The rob-once
 * and rob-ten buttons check level and energy and pass through RobBefore, which may ask for
 * confirmation, before ending in Rob, which sends the request. Clicking the panel hides it rather
 * than destroying it, so the same component serves the next opponent.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuobaoEnemyInfoPanelBase : MonoBehaviour {

    public dfControl EnemyInfoPanel;
    public dfControl EnemyInfo;

    private dfLabel DebrisName;
    private dfLabel Possibility;
    private dfLabel PlayerName;
    private dfLabel Level;
    private dfSprite EnemyPic1;
    private dfSprite EnemyPic2;
    private dfSprite EnemyPic3;
    private dfButton QiangOnce;
    private dfButton QiangTen;

    private int DebrisTypeId;
    private DuobaoEnemyProperty EnemyData;
    public dfControl MainPanel;

    /// <summary>
    /// Both dictionaries are keyed by the three thresholds listed in RateToStrIndex.
    /// </summary>
    private static readonly Dictionary<int, string> RateToStrDic = new Dictionary<int, string>
    {
        {10,"low_rate"},
        {33,"mid_rate"},
        {100,"high_rate"}
    };
    private static readonly Dictionary<int, Color32> RateToColorDic = new Dictionary<int, Color32>
    {
        {10,new Color32(122,255,122,255)},
        {33,new Color32(95,156,255,255)},
        {100,new Color32(219,68,255,255)}
    };

    /// <summary>
    /// Must stay ascending, because RateToStr and RateToColor let later matches override earlier
    /// ones.
    /// </summary>
    private static readonly List<int> RateToStrIndex = new List<int>{ 10, 33, 100 };

    public static DuobaoEnemyInfoPanelBase Create(dfControl _EnemyInfoPanel, dfControl _EnemyInfo, dfControl MainPanel)
    {
        DuobaoEnemyInfoPanelBase newEnemyInfoPanel = _EnemyInfoPanel.gameObject.AddComponent("DuobaoEnemyInfoPanelBase") as DuobaoEnemyInfoPanelBase;
        newEnemyInfoPanel.EnemyInfoPanel = _EnemyInfoPanel;
        newEnemyInfoPanel.EnemyInfo = _EnemyInfo;
        newEnemyInfoPanel.Init();
        // Assigned after Init, which does not use it; it is needed only when the buy dialog opens.
        newEnemyInfoPanel.MainPanel = MainPanel;
        return newEnemyInfoPanel;
    }
    public void ChangeOpponent(int _DebrisTypeId, DuobaoEnemyProperty _EnemyData)
    {
        this.DebrisTypeId = _DebrisTypeId;
        this.EnemyData = _EnemyData;
        Refresh();
    }


    void Init()
    {
        DebrisName = EnemyInfo.Find("debris_name") as dfLabel;
        Possibility = EnemyInfo.Find("possibility") as dfLabel;
        PlayerName = EnemyInfo.Find("name") as dfLabel;
        Level = EnemyInfo.Find("lvnum") as dfLabel;
        EnemyPic1 = EnemyInfo.Find("enemyPic1") as dfSprite;
        EnemyPic2 = EnemyInfo.Find("enemyPic2") as dfSprite;
        EnemyPic3 = EnemyInfo.Find("enemyPic3") as dfSprite;
        QiangOnce = EnemyInfo.Find("qiangx1") as dfButton;
        QiangTen = EnemyInfo.Find("qiangx10") as dfButton;
        QiangOnce.Click += OnQiangOnce;
        QiangTen.Click += OnQiangTen;

		EnemyInfoPanel.Click += OnClose;
    }

    private void Rob(int type)
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        if (type == 1)
        {
            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("enemy_index", EnemyData.enemyIndex);
			// Only the single rob marks PVP and saves the debris type, the list scroll offset and
			// the enemy index on DuobaoViewBase.
			FightPower.SetInPVP(true);

            DuobaoViewBase.LastSelcetTypeId = DebrisTypeId;
			DuobaoViewBase.LastScrollPositionX = DuobaoViewBase.viewBase.TalismanListScrollPanel.ScrollPosition.x;
            Debug.Log(DuobaoViewBase.LastScrollPositionX);
            DuobaoViewBase.viewBase.LastEnemyIndex = EnemyData.enemyIndex;
			Network.SendCommonMsg((eMsgEventID)eMsgOperate.MSG_REQUEST_PVP_MAKE_SINGLE, sendDic);
        }
        else
        {
            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("enemy_index", EnemyData.enemyIndex);
            Network.SendCommonMsg((eMsgEventID)eMsgOperate.MSG_REQUEST_PVP_MAKE_TEN, sendDic);
        }
    }

    private void RobRemindOK1()
    {
        Rob(1);
    }

    private void RobRemindOK2()
    {
        Rob(2);
    }

    private void RobBefore(int type)
    {
        // Robbing a monster while ProtectTimeData is nonzero needs confirmation. The static OK
        // callback is chosen by type before the box opens and then calls Rob with that type.
        if (DuobaoViewBase.viewBase.ProtectTimeData != 0 && EnemyData.Type == (int)eRivalType.MONSTER)
        {
            MessageBoxUIHandle.ClickOK = RobRemindOK2;
            if (type == 1)
                MessageBoxUIHandle.ClickOK = RobRemindOK1;
            MessageBoxUIHandle.ShowMessageBox("duobao_rob_protect_remind", "tip_title");
        }
        else
        {
            Rob(type);
        }
    }

    void OnQiangOnce(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // A rob needs at least 2 energy; with less, the buy dialog (kind 2) opens under MainPanel
        // instead.
        if (GameData.roleProperty.Energy < 2)
        {
            BuyItemUIHandle.Create(MainPanel.gameObject, 2);
            return;
        }
        else
        {
            RobBefore(1);
        }
    }

    void OnQiangTen(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Ten-rob requires cortege level 12, and the hint appends 12 to the localized text.
        if (GameData.roleCortege.Level < 12)
        {
            string tips = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), 12);
            CommonUtil.DisplayHint(tips);
            return;
        }
        else if (GameData.roleProperty.Energy < 2)
        {
            BuyItemUIHandle.Create(MainPanel.gameObject, 2);
            return;
        }
        else
        {
            RobBefore(2);
        }
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.EnemyInfoPanel.IsVisible = false;
    }

    void OnDestroy()
    {
        QiangOnce.Click -= OnQiangOnce;
        QiangTen.Click -= OnQiangTen;
    }
	
	private void Refresh()
	{
		// The same level-12 rule, plus monster opponents, hides ten-rob; the single button then
		// sits at y 79 instead of 52.
		if (GameData.roleCortege.Level < 12 || EnemyData.Type == (int)eRivalType.MONSTER)
		{
			QiangTen.IsVisible = false;
			QiangOnce.RelativePosition = new Vector3(379.0f,79.0f,0.0f);
		}
		else
		{
			QiangTen.IsVisible = true;
			QiangOnce.RelativePosition = new Vector3(379.0f,52.0f,0.0f);
		}
		this.EnemyInfoPanel.BringToFront();
		DebrisName.Text = CommonUtil.GetObjectName(17, DebrisTypeId);
		Possibility.Text = StrDict.GetStr(RateToStr(EnemyData.rate));
		Possibility.Color = RateToColor(EnemyData.rate);
		PlayerName.Text = EnemyData.Name;
		Level.Text = EnemyData.Level.ToString(); 
		
		CommonUtil.SetIcon(EnemyPic1, 4, EnemyData.CortegeTypeId1, false);
        CommonUtil.SetIcon(EnemyPic2, 4, EnemyData.CortegeTypeId2, false);
        CommonUtil.SetIcon(EnemyPic3, 4, EnemyData.CortegeTypeId3, false);
	}
    
    /// <summary>
    /// Picks the bracket of the highest threshold below rate, with later matches overriding. Rate
    /// 10 stays low_rate because 10 &lt; 10 is false; 20 gives mid_rate, 33 is still mid_rate and
    /// 34 gives high_rate. Any rate up to 10, including 0 or a negative value, is low_rate.
    /// </summary>
    public static string RateToStr(int rate)
    {
        string retStr = RateToStrDic[RateToStrIndex[0]];
        for (int i = 1; i < RateToStrIndex.Count; ++i)
        {
            if (RateToStrIndex[i - 1] < rate)
            {
                retStr = RateToStrDic[RateToStrIndex[i]];
            }
        }
        return retStr;
    }

    public static Color32 RateToColor(int rate)
    {
        // Uses the same brackets as RateToStr, giving the colour shown with that text.
        Color32 retColor = RateToColorDic[RateToStrIndex[0]];
        for (int i = 1; i < RateToStrIndex.Count; ++i)
        {
            if (RateToStrIndex[i - 1] < rate)
            {
                retColor = RateToColorDic[RateToStrIndex[i]];
            }
        }
        return retColor;
    }
}
