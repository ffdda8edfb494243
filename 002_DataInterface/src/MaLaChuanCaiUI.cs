/*
 * Shows one shared info panel for four activities, picking the title sprite and description by
 * activity type, and opens that activity's screen when the player's level allows it. Create adds
 * the prefab and calls Init, which also marks the activity as seen today. The daily badge uses a
 * small file per activity and role under the persistent data path that holds the last view time;
 * GetHotDotState reads it and SetHotDotState overwrites it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MaLaChuanCaiUI: MonoBehaviour {
    public dfControl RootPanel;
    public dfControl GotoBtn;
    public dfSprite TitleBar;
    public dfLabel OpenTime;
    public dfRichTextLabel DescContent;
    private HuoDongType _hdType;
    /// <summary>
    /// Only the four types listed here work, since Init's lookups throw KeyNotFoundException for
    /// any other type.
    /// </summary>
    private static readonly Dictionary<HuoDongType, string> _descDict = new Dictionary<HuoDongType, string>(){
        {HuoDongType.CHUANCAI, "fanbei_desc_content_mlcc"},
        {HuoDongType.ZHANLIPHB, "fanbei_desc_content_top"},
        {HuoDongType.SHACHANG, "fanbei_desc_content_scdb"},
        {HuoDongType.ZHULU, "fanbei_desc_content_zlzy"}
    };
    private static readonly Dictionary<HuoDongType, string> _titleDict = new Dictionary<HuoDongType, string>(){
        {HuoDongType.CHUANCAI, "chuancai_title"},
        {HuoDongType.ZHANLIPHB, "top_title"},
        {HuoDongType.SHACHANG, "shachang_title"},
        {HuoDongType.ZHULU, "zhulu_title"}
    };

    void Start(){
    }

    void OnDestroy(){
        GotoBtn.Click -= OnGoto;
    }

    private void Init(HuoDongType hdType){
        _hdType = hdType;
        GameObject go = gameObject;
        TitleBar = go.FindCtl("TitleBkg") as dfSprite;
        OpenTime = go.FindCtl("OpenTime") as dfLabel;
        DescContent = go.FindCtl("Content/DescContent") as dfRichTextLabel;
        DescContent.Text = _descDict[_hdType];
        GotoBtn = go.FindCtl("Content/Goto");
        GotoBtn.Click += OnGoto;
        // Writing the current time before the list's _HotDot refresh clears this activity's badge
        // for the rest of the server day.
        SetHotDotState(_hdType);
        HuoDongListUI._HotDot();
        TitleBar.SetSpriteName(_titleDict[_hdType]);
        OpenTime.Text = HuoDongListUI.GetOpenTime(_hdType);
    }

    private void OnGoto(dfControl control, dfMouseEventArgs mouseEvent){
        var playerLv = GameData.PlayerLevel;
        var gotoLv = 0;
        // Each case sets its required level and opens the target only when the player meets it;
        // the default case leaves 0, so no hint is shown.
        switch (_hdType) {
        case HuoDongType.CHUANCAI:
            gotoLv = 3;
            if (playerLv >= gotoLv) {
                RecruitHeroUIHandle.Create();
            }
            break;
        case HuoDongType.ZHANLIPHB:
            gotoLv = 13;
            if (playerLv >= gotoLv) {
                HeroRank.Create();
            }
            break;
        case HuoDongType.SHACHANG:
            gotoLv = 10;
            if (playerLv >= gotoLv) {
                Shachangdianbing.CreateShachangdianbing(false);
            }
            break;
        case HuoDongType.ZHULU:
            gotoLv = 18;
            if (playerLv >= gotoLv) {
                ZhuLuViewHandler.Create(false);
            }
            break;
        default:
            break;
        }
        // For example, a level 12 player on ZHANLIPHB gets the hint with 13.
        if (playerLv < gotoLv) {
            CommonUtil.DisplayHint(string.Format(StrDict.GetStr("activity_less_level"), gotoLv));
            return;
        }
    }

    public static bool GetHotDotState(HuoDongType hdType){
        // OpenOrCreate makes an empty file on first use, which reads as length 0 below; the name
        // looks like huodong_ZHULU_ followed by the role ID and .dat.
        var fs = File.Open(Path.Combine(Application.persistentDataPath, string.Format("huodong_{0}_{1}.dat", hdType, GameData.roleProperty.ID)), FileMode.OpenOrCreate);
        var read = new StreamReader(fs);
        var readData = read.ReadToEnd();
        fs.Close();

        // Never viewed yet, so the badge is on.
        if (readData.Length == 0) {
            // 如果文件存储是空的
            return true;
        }

        var lastSaveTime = TimeUtil.ToDateTime(readData.ToInt(), false);
        var currTime = TimeUtil.ToDateTime(TimeUtil.GetServerStandardTimeStamp(), false);

        // Badge off when the stored time falls on today's server date.
        if ((lastSaveTime.Year == currTime.Year) && (lastSaveTime.DayOfYear == currTime.DayOfYear)) {
            return false;
        } else {
            return true;
        }
    }

    public static void SetHotDotState(HuoDongType hdType){
        // StreamWriter opened on a path replaces the file's contents with the new timestamp text.
        var fs = new StreamWriter(Path.Combine(Application.persistentDataPath, string.Format("huodong_{0}_{1}.dat", hdType, GameData.roleProperty.ID)));

        var nowTime = TimeUtil.GetServerStandardTimeStamp();
        fs.Write(nowTime.ToString());

        fs.Close();
    }

    public static void Create(dfPanel contentPanel, dfControl rootPanel, HuoDongType hdType){
        dfControl ma = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/MaLaChuanCai/MaLaChuanCai");
        MaLaChuanCaiUI mlcc = ma.AddComponent<MaLaChuanCaiUI>();
        mlcc.RootPanel = rootPanel;
        mlcc.Init(hdType);
    }
}
