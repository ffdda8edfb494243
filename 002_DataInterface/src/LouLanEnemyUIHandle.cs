/*
 * Shows the detail panel for one enemy of a LouLan roster: Create instantiates the prefab,
 * attaches this handler and calls Init, which copies level, name, power, rank, cortege icons and
 * score texts from the chosen EnemyList entry. Awake binds the Close and Fight buttons through
 * enum values stored on each control's Tag, CtlClickHandler dispatches on those tags, and
 * OnDestroy unhooks them. Fight forwards the enemy only while the shared data still has fight
 * chances; otherwise it shows a hint.
 */
using UnityEngine;
using System.Collections.Generic;

public class LouLanEnemyUIHandle : MonoBehaviour
{
    private LouLanData _louLanData;
    private LouLanEnemyInfo _enemyInfo;

    #region UIControl

    private enum eCtlTags
    {
        Close = 0,
        Fight,
    }

    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    /// <summary>
    /// Each control's Tag holds its eCtlTags value so one handler can serve every button, and the
    /// controls are kept in _clickCtls so OnDestroy can remove exactly these subscriptions.
    /// </summary>
    private void Awake()
    {
        Dictionary<eCtlTags, string> ctlName = new Dictionary<eCtlTags, string>()
        {
            {eCtlTags.Close, "Close"},
            {eCtlTags.Fight, "Fight"},
        };

        GameObject parent = gameObject;
        foreach (var ctl in ctlName)
        {
            dfControl dfCtl = parent.FindCtl(ctl.Value);
            dfCtl.Tag = ctl.Key;
            dfCtl.Click += CtlClickHandler;
            _clickCtls.Add(ctl.Key, dfCtl);
        }
    }

    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
                Clear();
                break;

            case eCtlTags.Fight:
                // Reads _louLanData, so Init must have run before Fight is clicked; with zero or
                // fewer chances the enemy is not sent and only the hint appears.
                if (_louLanData.FightChance > 0)
                {
                    LouLanUIHandle.SendMsg(eMsgEventID.eMsg_UI_LouLanModelLoadComplete, 0, _enemyInfo, 0, 0);
                }
                else
                {
                    CommonUtil.DisplayHint("loulan_tip6");
                }
                break;

            default:
                break;
        }
    }

    private void OnDestroy()
    {
        foreach (var dfCtl in _clickCtls.Values)
        {
            dfCtl.Click -= CtlClickHandler;
        }
    }
    #endregion

    #region Initializatwion

    private void Clear()
    {
        GameObjectExtensions.Destroy(this.gameObject, false);
    }

    private void Init(LouLanData louLanData, int enemyIndex)
    {
        _louLanData = louLanData;
        // enemyIndex must be a valid index into EnemyList; the whole data object is kept because
        // the Fight click checks FightChance later.
        _enemyInfo = _louLanData.EnemyList[enemyIndex];

        GameObject parent = gameObject;
        var btn = parent.FindCtl("Fight");
        // The Fight button is usable only while LouLan is open, and it is grayed whenever it ends
        // up disabled.
        btn.SetEnable(_louLanData.IsOpen);
        btn.SetGray(!btn.GetEnable());

        var cortege = _enemyInfo.CortegeList;
        // Cortege entries map to 1-based icon names: entry 0 fills DesPanel/Icon1 and entry 2
        // fills Icon3, so the prefab needs an icon for every entry.
        for (int i = 0; i < cortege.Count; i++)
        {
            var icon = parent.FindCtl(string.Format("DesPanel/Icon{0}", i + 1)) as dfSprite;
            CommonUtil.SetIcon(icon, (int)eAttachType.item, cortege[i]);
        }
        
        // 等级
        var lvLbl = parent.FindCtl("DesPanel/Level") as dfLabel;
        lvLbl.SetText(string.Format("Lv.{0}", _enemyInfo.Level));

        // 名字
        var nameLbl = parent.FindCtl("DesPanel/Name") as dfLabel;
        nameLbl.SetText(_enemyInfo.Name);

        // 战力
        var powerLbl = parent.FindCtl("DesPanel/Power") as dfLabel;
        powerLbl.SetText(_enemyInfo.Power);

        // 排名
        var rank = parent.FindCtl("DesPanel/Rank") as dfLabel;
        rank.SetText(string.Format(StrDict.GetStr("loulan_enemy_rank"), _enemyInfo.Rank));

        var des1 = parent.FindCtl("DesPanel/Des1") as dfLabel;
        var des2 = parent.FindCtl("DesPanel/Des2") as dfLabel;
        // Score texts are filled only while open; when closed both labels are hidden instead.
        if (_louLanData.IsOpen)
        {
            des1.SetText(string.Format(StrDict.GetStr("loulan_enemy_tip1"), _enemyInfo.ChallengeScore, _enemyInfo.WinScore));
            des2.SetText(string.Format(StrDict.GetStr("loulan_enemy_tip2"), _louLanData.Streak, _louLanData.StreakScore));
        }
        else
        {
            des1.SetVisible(false);
            des2.SetVisible(false);
        }
    }

    #endregion

    #region LouLanEnemyUIHandle Create

    public static void Create(GameObject rootGo, LouLanData louLanData, int enemyIndex)
    {
        dfControl parentCtl = rootGo.GetdfControl();
        // On an active object Unity runs Awake during AddComponent, so the buttons are already
        // bound when Init fills in the data.
        dfControl enemyObj = parentCtl.AddPrefabWithPosition("UIPanel/LouLan/EnemyDetail", new Vector3(212, 121, 0));
        LouLanEnemyUIHandle script = enemyObj.AddComponent<LouLanEnemyUIHandle>();
        script.Init(louLanData, enemyIndex);
    }

    #endregion
}
