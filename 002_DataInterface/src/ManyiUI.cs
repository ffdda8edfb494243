/*
 * Drives a panel with five boss slots. Create opens it at most once through a static guard, Start
 * looks up its controls and asks the server for boss status, and the registered reply handler
 * redraws each slot as waiting, fighting or defeated. The stored status dictionary is shared
 * state: UpdateUI reads it, the one-second countdown callbacks decrement times inside it, and
 * JoinFight adds keys to it before handing it on. When a countdown reaches zero it sends a fresh
 * status request, so the cycle of request, reply and redraw repeats while the panel is open.
 * OnDestroy detaches every hook from Start and clears the guard so the panel can be opened again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Added at runtime by Create, which sets ManYi in the same call, so ManYi is set before Unity runs
/// Start; if ManYi were still null, Start would return without wiring anything and OnDestroy would
/// then fail on the missing controls.
/// </summary>
public class ManyiUI : MonoBehaviour
{
    public GameObject ManYi;
    dfControl ManYiPanel;
    dfControl GoBack;
    dfControl DesBtn;
    dfControl StartPanel;
    dfLabel StartTime;
    dfButton SkillBtn;
    dfControl NorPanel;
    dfControl WesPanel;
    dfControl SouPanel;
    dfControl EasPanel;
    dfControl CenPanel;
    dfControl Tip;
    dfControl PriceIconPanel1;
    dfControl PriceIconPanel2;

    dfControl RankPrize;
    dfControl Not_Top_Tip;

    /// <summary>
    /// Number of boss slots; every loop runs from 1 to this value inclusive, matching the integer
    /// keys of bossComponent and the string keys "1" to "5" of the server's boss status.
    /// </summary>
    private const int _BossCount = 5;

    /// <summary>
    /// Widgets of each boss slot keyed by boss index 1 to 5, filled once in Start and read by
    /// UpdateUI, the countdown callbacks and OnDestroy.
    /// </summary>
    Dictionary<int, ManYibossStatus> bossComponent = new Dictionary<int, ManYibossStatus>();

	/// <summary>
	/// Static guard shared by all instances: Create sets it and OnDestroy clears it, so a second
	/// Create while the panel exists does nothing.
	/// </summary>
	public static bool showFlag = false;

    public static void Create()
    {
        if (showFlag) return;
        GameObject go = ViewController.CreateView("UIPanel/ManyiUI/Manyi");
        go.AddComponent<ManyiUI>();
        go.GetComponent<ManyiUI>().ManYi = go;

		showFlag = true;
    }

    /// <summary>
    /// inFightScene is assigned even when Create returns early, so an already open panel still gets
    /// the new value; CloseView reads it to choose between loading the main city scene and
    /// destroying the view.
    /// </summary>
    public static void ShowManyiView(bool flag)
    {
        Create();
        inFightScene = flag;
    }

    private JArray topTenPrize;

    /// <summary>
    /// Static so a result stored before the panel opens is still there when Start runs;
    /// ShowAttackPrize shows it once and sets it back to null.
    /// </summary>
    public static Dictionary<string, object> AttackBossResult = null;
    /// <summary>
    /// Player's rank per boss, 0 meaning no rank; UpdateUI rewrites every entry on each successful
    /// status reply and UpdatePrize picks the best one.
    /// </summary>
    public static Dictionary<ManyizhiluanBoss, int> ManYiRank = new Dictionary<ManyizhiluanBoss, int>
    {
        {ManyizhiluanBoss.east,0},
        {ManyizhiluanBoss.north,0},
        {ManyizhiluanBoss.south,0},
        {ManyizhiluanBoss.west,0},
        {ManyizhiluanBoss.center,0}
    };

    /// <summary>
    /// String-table key per boss for the rank tip, which UpdatePrize formats with the rank number.
    /// </summary>
    public static Dictionary<ManyizhiluanBoss, string> RankTip = new Dictionary<ManyizhiluanBoss, string> 
    {
        {ManyizhiluanBoss.east,"east_rank"},
        {ManyizhiluanBoss.north,"north_rank"},
        {ManyizhiluanBoss.south,"south_rank"},
        {ManyizhiluanBoss.west,"west_rank"},
        {ManyizhiluanBoss.center,"center_rank"}
    };
    
    void Start() {
        if (ManYi == null) return;
        
        // All lookups go by control names in the prefab, so renaming a control there breaks the
        // matching line here.
        ManYiPanel = ManYi.FindCtl("ManYiPanel");
        GoBack = ManYiPanel.Find("GoBack");
        DesBtn = ManYiPanel.Find("DesBtn");
        StartPanel = ManYiPanel.Find("StartPanel");
        StartTime = ManYiPanel.Find("StartTime").GetComponent<dfLabel>();
        NorPanel = ManYiPanel.Find("NorPanel");
        WesPanel = ManYiPanel.Find("WesPanel");
        SouPanel = ManYiPanel.Find("SouPanel");
        EasPanel = ManYiPanel.Find("EasPanel");
        CenPanel = ManYiPanel.Find("CenPanel");

        RankPrize = ManYiPanel.Find("RankPrice");
        SkillBtn = ManYiPanel.Find("SkillButton") as dfButton;
        Tip = RankPrize.Find("tip");
        PriceIconPanel1 = RankPrize.Find("PriceIconPanel1");
        PriceIconPanel2 = RankPrize.Find("PriceIconPanel2");
        Not_Top_Tip = RankPrize.Find("Not_Top_Tip");

        // Every handler attached in Start is detached one by one in OnDestroy; a new subscription
        // needs a matching removal there.
        GoBack.Click += Close;
        DesBtn.Click += GameDes;
        SkillBtn.Click += SkillOpen;

        ManYi.FindCtl("ManYiPanel/attack_reward_info/Panel/sure").Click += ClosePrizePanel;

        MainFrameUIHandle.Create(ManYiPanel.gameObject, 2);
        // Registered before RefreshManYiStatus sends the first request, so the first reply reaches
        // DealWithManYibossStatus.
        MsgHandler.RegistRequestFun(eMsgRequestType.Request_ManYiInfo, DealWithManYibossStatus);

        // Indexed by rank minus one; each element is itself an array of prize entries with
        // object_type, attach_type and attach_count.
        topTenPrize = JSONConfigManager.GetArrayConfigData("manyizhiluan_top_ten_prize");

        // The switch maps each index to a panel through enum casts, and bossPanel is dereferenced
        // right after, so each index 1 to 5 needs a matching enum case.
        for (int i = 1; i <= _BossCount; i++)
        {
            dfControl bossPanel = null;
            switch (i)
            {
                case ((int)ManyizhiluanBoss.east):
                    bossPanel = EasPanel;
                    break;
                case ((int)ManyizhiluanBoss.west):
                    bossPanel = WesPanel;
                    break;
                case ((int)ManyizhiluanBoss.south):
                    bossPanel = SouPanel;
                    break;
                case ((int)ManyizhiluanBoss.north):
                    bossPanel = NorPanel;
                    break;
                case ((int)ManyizhiluanBoss.center):
                    bossPanel = CenPanel;
                    break;
                    
            }
            ManYibossStatus ma = new ManYibossStatus();
            ma.MainPanel = bossPanel;
            ma.WaitPanel = bossPanel.Find("WaitPanel");
            ma.FightPanel = bossPanel.Find("FightPanel");
            ma.EndPanel = bossPanel.Find("EndPanel");

            ma.WNPCIcon = ma.WaitPanel.Find("NPCIcon").GetComponent<dfSprite>();
            ma.WNPCName = ma.WaitPanel.Find("NPCName").GetComponent<dfLabel>();
            ma.WArriveTime = ma.WaitPanel.Find("ArriveTime").GetComponent<dfLabel>();

            ma.ETopName = ma.EndPanel.Find("TopName").GetComponent<dfLabel>();
            ma.ETopDamage = ma.EndPanel.Find("TopDamage").GetComponent<dfLabel>();
            ma.EBossIcon = ma.EndPanel.Find("BossIcon").GetComponent<dfSprite>();
            ma.EBossName = ma.EndPanel.Find("BossName").GetComponent<dfLabel>();
            ma.ECheckBtn = ma.EndPanel.Find("CheckBtn").GetComponent<dfControl>();
            // Both the defeated-state check button and the fight button go to JoinFight, which
            // finds the boss by the Tag that UpdateUI writes on each button.
            ma.ECheckBtn.Click += JoinFight;

            ma.FHPBar = ma.FightPanel.Find("HPBar").GetComponent<dfSprite>();
            ma.FNPCName = ma.FightPanel.Find("NPCName").GetComponent<dfLabel>();
            ma.FBossIcon = ma.FightPanel.Find("BossIcon").GetComponent<dfSprite>();
            ma.FNPCIcon = ma.FightPanel.Find("NPCIcon").GetComponent<dfSprite>();
            ma.FHPPoint = ma.FightPanel.Find("HPPoint").GetComponent<dfLabel>();
            ma.FBossName = ma.FightPanel.Find("BossName").GetComponent<dfLabel>();
            ma.FFightBtn = ma.FightPanel.Find("FightBtn");
            ma.FFightBtn.Click += JoinFight;

            bossComponent.Add(i, ma);
        }

        // Sends the status request with a wait indicator, then shows the popup for any attack
        // result stored before the panel opened.
        RefreshManYiStatus();
        ShowAttackPrize();
        AudioController.PlayFightingMusic();

        Tutorial.GetInstance().ProcessExtra(9, 1, null, null, new dfControl[] { SkillBtn });

    }

    void ClosePrizePanel(dfControl control, dfMouseEventArgs args)
    {
        ManYiPanel.Find("attack_reward_info").IsVisible = false;
    }

    /// <summary>
    /// Fills the popup from AttackBossResult: the boss name comes from the detail view's name map
    /// keyed by its current fight tag, the damage is wrapped in a red span inside the localized
    /// text, and reputation and silver are read from the attack_damage_prize dictionary.
    /// </summary>
    void ShowAttackPrize()
    {
        if (AttackBossResult != null)
        {
            ManYiPanel.Find("attack_reward_info").IsVisible = true;
            dfLabel title = ManYi.FindCtl("ManYiPanel/attack_reward_info/Panel/Panel/bossname") as dfLabel;
            string bossName = CommonUtil.GetObjectName((int)ObjectType.Mount, ManyiDetail.BossNameMap[ManyiDetail.FightDetailTag]);
            title.Text = string.Format(StrDict.GetStr("manyiattackprize2"), bossName);
            dfRichTextLabel dmg = ManYi.FindCtl("ManYiPanel/attack_reward_info/Panel/Panel/damage") as dfRichTextLabel;
            string _dmg = string.Format("<span style=\"color:red;\">{0}</span>", AttackBossResult["damage"] as string);
            dmg.Text = string.Format(StrDict.GetStr("manyiattackprize"), _dmg);

            Dictionary<string, object> awards = AttackBossResult["attack_damage_prize"] as Dictionary<string, object>;
            dfLabel count1 = ManYi.FindCtl("ManYiPanel/attack_reward_info/Panel/Panel/count1") as dfLabel;
            count1.Text = awards["reputation"] as string;
            dfLabel count2 = ManYi.FindCtl("ManYiPanel/attack_reward_info/Panel/Panel/count2") as dfLabel;
            count2.Text = awards["silver"] as string;
            // Clearing the static result makes the popup show only once per attack, not on every
            // later opening of the panel.
            AttackBossResult = null;
        }
    }

    /// <summary>
    /// Only stores the message; ShowAttackPrize consumes it the next time Start runs.
    /// </summary>
    static void DealWithManyiAttachBossResult(Dictionary<string, object> msg)
    {
        AttackBossResult = msg;

    }


    /// <summary>
    /// Last server status keyed by boss index as a string; the countdown callbacks decrement
    /// next_generate_time in place and JoinFight adds boss_tag and left_count to the entries.
    /// </summary>
    Dictionary<string, object> bossStatus;
    int leftAttackCount;

    /// <summary>
    /// Keeps the reply's boss_status dictionary and the remaining attack count for UpdateUI and
    /// JoinFight; a reply without either key throws here.
    /// </summary>
    void UpdateData(Dictionary<string, object> msg)
    {
        Print.P(msg);
        bossStatus = msg["boss_status"] as Dictionary<string, object>;
        leftAttackCount = MsgValueExtensions.ToInt(msg["left_attack_count"]);

    }

    /// <summary>
    /// Redraws all slots from bossStatus, refreshes ranks and prizes, then decides whether the
    /// global start countdown runs. It expects every index "1" to "5" in bossStatus, each with
    /// is_produced and is_alive, or the lookups throw.
    /// </summary>
    void UpdateUI()
    {
        for (int i = 1; i <= _BossCount; i++)
        {
            string bossName = string.Empty;
            string NPCName = string.Empty;
            int bossType = 0;
            int NPCType = 0;
            // Boss and NPC object ids are fixed per slot index; names and icons are looked up from
            // them below.
            switch (i)
            {
                case 2:
                    bossType = 120044166;//英布
                    NPCType = 120013053;
                    break;
                case 4:
                    bossType = 110044161;//黥布
                    NPCType = 110013028;
                    break;
                case 3:
                    bossType = 110044162;//吴广
                    NPCType = 110013020;
                    break;
                case 1:
                    bossType = 120044167;//chenshe
                    NPCType = 120013057;
                    break;
                case 5:
                    bossType = 110021071;
                    NPCType = 110022074;
                    break;

            }
            bossName = CommonUtil.GetObjectName((int)ObjectType.Mount, bossType);
            NPCName = CommonUtil.GetObjectName((int)ObjectType.Mount, NPCType);
            ManYibossStatus ma = bossComponent[i];
            // All three state panels are hidden first and each check below turns back on only the
            // ones that apply; the checks are independent, so more than one can end up visible.
            ma.WaitPanel.IsVisible = false;
            ma.FightPanel.IsVisible = false;
            ma.EndPanel.IsVisible = false;

            Dictionary<string, object> boss = bossStatus[i.ToString()] as Dictionary<string, object>;

            //max boss
            if (i == (int)ManyizhiluanBoss.center)
            {
                // Only the center slot is hidden as a whole until its boss is produced; the other
                // slots stay visible and show their waiting panel instead.
                ma.MainPanel.SetVisible(MsgValueExtensions.ToBool(boss["is_produced"]));
            }
            // Not yet produced: show the waiting panel and start this boss's one-second countdown.
            if (!MsgValueExtensions.ToBool(boss["is_produced"]))
            {
                ma.WaitPanel.IsVisible = true;
                CommonUtil.SetIcon(ma.WNPCIcon, (int)ObjectType.Mount, NPCType);
                ma.WNPCName.Text = NPCName;
                WaitStartTimer(i);

            }

            // The fight panel's names and icons are filled for every state, so they are ready
            // whenever the panel becomes visible.
            CommonUtil.SetIcon(ma.FNPCIcon, (int)ObjectType.Mount, NPCType);
            ma.FNPCName.Text = NPCName;
            CommonUtil.SetIcon(ma.FBossIcon, (int)ObjectType.Mount, bossType);
            ma.FBossName.Text = bossName;

            // For example left_hp 2500 and max_hp 10000 give percent 25, a bar fill of 0.25 and
            // the text "25%"; the percent is truncated to a whole number before the fill is
            // derived.
            if (MsgValueExtensions.ToBool(boss["is_alive"]))
            {
                ma.FightPanel.IsVisible = true;
                int percent = (int)((Convert.ToDouble(boss["left_hp"]) * 100) / Convert.ToDouble(boss["max_hp"])); /* 血量百分比 */
                ma.FHPBar.FillAmount = (float)Math.Round(percent / 100f, 2);
                ma.FHPBar.Color = new Color((1 - percent / 100), 1f, 0);
                ma.FHPPoint.Text = string.Format("{0}%", percent);
                // Runs after WaitStartTimer, so a boss reported alive never keeps a countdown,
                // even if is_produced is false.
                StopTimer(i);
            }
            // JoinFight uses this tag to find the boss entry in bossStatus.
            ma.FFightBtn.Tag = i;

            // Produced but no longer alive: show the defeated panel.
            if (MsgValueExtensions.ToBool(boss["is_produced"]) && !MsgValueExtensions.ToBool(boss["is_alive"]))
            {
                ma.EndPanel.IsVisible = true;
                CommonUtil.SetIcon(ma.EBossIcon, (int)ObjectType.Mount, bossType);
                ma.EBossName.Text = bossName;

                // top_data is optional; without it the top name and damage labels keep whatever
                // text they had.
                if (boss.ContainsKey("top_data"))
                {
                    Dictionary<string, object> topData = boss["top_data"] as Dictionary<string, object>;
                    ma.ETopDamage.Text = topData["damage"].ToString();
                    ma.ETopName.Text = topData["name"].ToString();
                }
                ma.ECheckBtn.Tag = i;
                StopTimer(i);

            }

            // A missing my_order resets the rank to 0, so a rank from an earlier reply never
            // lingers.
            if (boss.ContainsKey("my_order"))
            {
                ManYiRank[(ManyizhiluanBoss)i] = MsgValueExtensions.ToInt(boss["my_order"]);
            }
            else
            {
                ManYiRank[(ManyizhiluanBoss)i] = 0;
            }
        }

        UpdatePrize();
        // When no boss is alive, the start panel shows a global countdown taken from boss "1".
        bool allDie = true;
        for (int i = 1; i <= _BossCount; i++)
        {
            Dictionary<string, object> boss = bossStatus[i.ToString()] as Dictionary<string, object>;
            if (MsgValueExtensions.ToBool(boss["is_alive"]))
            {
                allDie = false;
                break;
            }
        }
        if (allDie)
        {
            StartPanel.IsVisible = true;
            // Cancelling before InvokeRepeating keeps a single repeating call; scheduling the same
            // name twice would run it twice a second.
            if (IsInvoking("ShowStartTime"))
            {
                CancelInvoke("ShowStartTime");
            }
            InvokeRepeating("ShowStartTime", 1, 1f);
        }
        else
        {
            StartPanel.IsVisible = false;
            if (IsInvoking("ShowStartTime"))
            {
                CancelInvoke("ShowStartTime");
            }
        }
    }

    /// <summary>
    /// Picks the boss with the smallest positive rank. An entry replaces the current pick when the
    /// current pick's rank is 0, or when the entry's rank is positive and smaller. For example east
    /// 0, north 3, south 0, west 7, center 0 ends on north with rank 3; if every rank is 0 the pick
    /// keeps moving and its rank stays 0, which hides the prize.
    /// </summary>
    void UpdatePrize()
    {
        int boss = 0;
        foreach (var item in ManYiRank)
        {
            if (ManYiRank.ContainsKey((ManyizhiluanBoss)(boss)))
            {
                if (ManYiRank[(ManyizhiluanBoss)(boss)] == 0)
                {
                    boss = (int)item.Key;
                }
                else if (item.Value < ManYiRank[(ManyizhiluanBoss)(boss)] && item.Value > 0)
                {
                    boss = (int)item.Key;
                }

            }
            else
            {
                boss = (int)item.Key;
            }
        }


        // A rank beyond the table length means top-ten prizes do not apply, so only the not-in-top
        // tip shows.
        if (ManYiRank[(ManyizhiluanBoss)boss] > 0)
        {
            if (topTenPrize.Count < ManYiRank[(ManyizhiluanBoss)boss])
            {
                Tip.IsVisible = false;
                PriceIconPanel1.IsVisible = false;
                PriceIconPanel2.IsVisible = false;
                Not_Top_Tip.IsVisible = true;
            }
            else
            {
                PriceIconPanel1.IsVisible = true;
                PriceIconPanel2.IsVisible = true;
                Tip.IsVisible = true;
                Not_Top_Tip.IsVisible = false;

                (Tip as dfLabel).Text = string.Format(StrDict.GetStr(RankTip[(ManyizhiluanBoss)boss]), ManYiRank[(ManyizhiluanBoss)boss]);
                // Rank 3 reads row index 2; each entry of the row fills one icon and one count
                // label, named PriceIcon1 and Price1 upward.
                JArray prize = topTenPrize[ManYiRank[(ManyizhiluanBoss)boss] - 1] as JArray;
                for (int j = 0; j < prize.Count; j++)
                {
                    dfSprite PriceIcon = RankPrize.Find(string.Format("PriceIcon{0}", j + 1)) as dfSprite;
                    dfLabel Price = RankPrize.Find(string.Format("Price{0}", j + 1)) as dfLabel;
                    CommonUtil.SetIcon(PriceIcon, Convert.ToInt32(prize[j]["object_type"]), Convert.ToInt32(prize[j]["attach_type"]));
                    Price.Text = prize[j]["attach_count"].ToString();

                }
            }
        }
        else
        {
            Tip.IsVisible = false;
            PriceIconPanel1.IsVisible = false;
            PriceIconPanel2.IsVisible = false;
            Not_Top_Tip.IsVisible = true;
        }

    }

    public static bool inFightScene = false;
    /// <summary>
    /// Restores the default music, then either returns to the main city scene, resetting
    /// inFightScene, or just destroys this view.
    /// </summary>
    void CloseView()
    {
        AudioController.PlayDefaultMusic();
        if (inFightScene)
        {
            SceneManager.Instance.LoadScene("MainCity");
            inFightScene = false;
        }
        else
        {
            ViewController.DestroyView();
        }
    }

    /// <summary>
    /// Removes each subscription made in Start, including the ones on every boss slot, and clears
    /// showFlag so Create can open the panel again.
    /// </summary>
    private void OnDestroy()
    {
        Debug.Log("manyiui OnDestroy");
        foreach (var item in bossComponent.Values)
        {
            item.FFightBtn.Click -= JoinFight;
            item.ECheckBtn.Click -= JoinFight;
        }
        ManYi.FindCtl("ManYiPanel/attack_reward_info/Panel/sure").Click -= ClosePrizePanel;
        GoBack.Click -= Close;
        DesBtn.Click -= GameDes;
        SkillBtn.Click -= SkillOpen;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.Request_ManYiInfo, DealWithManYibossStatus);

        bossComponent = null;
        ManYi = null;
        showFlag = false;

    }

    #region timer
    /// <summary>
    /// Each boss has its own named callback, so countdowns run independently; cancel-then-restart
    /// keeps one schedule per boss, with the first tick after one second and then every second.
    /// </summary>
    void WaitStartTimer(int index)
    {
        if (index == (int)ManyizhiluanBoss.north)
        {
            if (IsInvoking("NorRefreshWaitTime"))
            {
                CancelInvoke("NorRefreshWaitTime");
            }
            InvokeRepeating("NorRefreshWaitTime", 1, 1f);
        }
        else if (index == (int)ManyizhiluanBoss.south)
        {
            if (IsInvoking("SouRefreshWaitTime"))
            {
                CancelInvoke("SouRefreshWaitTime");
            }
            InvokeRepeating("SouRefreshWaitTime", 1, 1f);
        }
        else if (index == (int)ManyizhiluanBoss.west)
        {
            if (IsInvoking("WesRefreshWaitTime"))
            {
                CancelInvoke("WesRefreshWaitTime");
            }
            InvokeRepeating("WesRefreshWaitTime", 1, 1f);
        }
        else if (index == (int)ManyizhiluanBoss.east)
        {
            if (IsInvoking("EasRefreshWaitTime"))
            {
                CancelInvoke("EasRefreshWaitTime");
            }
            InvokeRepeating("EasRefreshWaitTime", 1, 1f);
        }
        else if (index == (int)ManyizhiluanBoss.center)
        {
            if (IsInvoking("CenRefreshWaitTime"))
            {
                CancelInvoke("CenRefreshWaitTime");
            }
            InvokeRepeating("CenRefreshWaitTime", 1, 1f);
        }
    }

    /// <summary>
    /// Cancels the named countdown of one boss; an index outside the five bosses does nothing.
    /// </summary>
    void StopTimer(int index)
    {
        if (index == (int)ManyizhiluanBoss.north)
        {
            CancelInvoke("NorRefreshWaitTime");
        }
        else if (index == (int)ManyizhiluanBoss.south)
        {
            CancelInvoke("SouRefreshWaitTime");
        }
        else if (index == (int)ManyizhiluanBoss.west)
        {
            CancelInvoke("WesRefreshWaitTime");
        }
        else if (index == (int)ManyizhiluanBoss.east)
        {
            CancelInvoke("EasRefreshWaitTime");
        }
        else if (index == (int)ManyizhiluanBoss.center)
        {
            CancelInvoke("CenRefreshWaitTime");
        }
    }
    /// <summary>
    /// Counts down boss "1"'s next_generate_time in seconds. For example 3725 splits into 1 hour, 2
    /// minutes and 5 seconds and shows "01:02:05"; whole days are split off, so only the part past
    /// them is shown. The stored value drops by one each tick, so the countdown runs on local data
    /// between replies.
    /// </summary>
    void ShowStartTime()
    {
        Dictionary<string, object> boss = bossStatus["1"] as Dictionary<string, object>;
        int _nextGenTime = Convert.ToInt32(boss["next_generate_time"]);
        int _hourDiv = _nextGenTime % (24 * 3600);
        int _day = _nextGenTime / (24 * 3600);
        int _hour = _hourDiv / 3600;
        int _min = (_hourDiv - _hour * 3600) / 60;
        int _sec = _hourDiv - _hour * 3600 - _min * 60;
        string hour = _hour.ToString();
        string min = _min.ToString();
        string sec = _sec.ToString();

        // At zero the repeating call stops and a new status request goes out without the wait
        // indicator; its reply redraws the slots through DealWithManYibossStatus.
        if (_nextGenTime != 0)
        {
            boss["next_generate_time"] = _nextGenTime - 1;
            if (_hour < 10)
            {
                hour = CommonUtil.Strcat("0{0}", _hour);
            }
            if (_min < 10)
            {
                min = CommonUtil.Strcat("0{0}", _min);
            }
            if (_sec < 10)
            {
                sec = CommonUtil.Strcat("0{0}", _sec);
            }
            StartTime.Text = CommonUtil.Strcat("{0}:{1}:{2}", hour, min, sec);
        }
        else
        {
            // stop refresh
            if (IsInvoking("ShowStartTime"))
            {
                CancelInvoke("ShowStartTime");
            }

            RefreshManYiStatusBK();
        }
    }

    /// <summary>
    /// Same countdown as ShowStartTime for the north slot, writing its waiting panel's arrival
    /// label; the decrement comes after padding, which gives the same text.
    /// </summary>
    void NorRefreshWaitTime()
    {
        Dictionary<string, object> boss = bossStatus[((int)ManyizhiluanBoss.north).ToString()] as Dictionary<string, object>;
        int _nextGenTime = Convert.ToInt32(boss["next_generate_time"]);
        int _hourDiv = _nextGenTime % (24 * 3600);
        int _day = _nextGenTime / (24 * 3600);
        int _hour = _hourDiv / 3600;
        int _min = (_hourDiv - _hour * 3600) / 60;
        int _sec = _hourDiv - _hour * 3600 - _min * 60;
        string hour = _hour.ToString();
        string min = _min.ToString();
        string sec = _sec.ToString();

        if (_nextGenTime != 0)
        {
            if (_hour < 10)
            {
                hour = CommonUtil.Strcat("0{0}", _hour);
            }
            if (_min < 10)
            {
                min = CommonUtil.Strcat("0{0}", _min);
            }
            if (_sec < 10)
            {
                sec = CommonUtil.Strcat("0{0}", _sec);
            }
            boss["next_generate_time"] = _nextGenTime - 1;
            bossComponent[(int)ManyizhiluanBoss.north].WArriveTime.Text = CommonUtil.Strcat("{0}:{1}:{2}", hour, min, sec);
        }
        else
        {
            // stop refresh
            StopTimer((int)ManyizhiluanBoss.north);
            RefreshManYiStatusBK();
        }
    }

    /// <summary>
    /// Countdown for the south slot's arrival label; same steps as the north one.
    /// </summary>
    void SouRefreshWaitTime()
    {
        Dictionary<string, object> boss = bossStatus[((int)ManyizhiluanBoss.south).ToString()] as Dictionary<string, object>;
        int _nextGenTime = Convert.ToInt32(boss["next_generate_time"]);
        int _hourDiv = _nextGenTime % (24 * 3600);
        int _day = _nextGenTime / (24 * 3600);
        int _hour = _hourDiv / 3600;
        int _min = (_hourDiv - _hour * 3600) / 60;
        int _sec = _hourDiv - _hour * 3600 - _min * 60;
        string hour = _hour.ToString();
        string min = _min.ToString();
        string sec = _sec.ToString();

        if (_nextGenTime != 0)
        {
            boss["next_generate_time"] = _nextGenTime - 1;
            if (_hour < 10)
            {
                hour = CommonUtil.Strcat("0{0}", _hour);
            }
            if (_min < 10)
            {
                min = CommonUtil.Strcat("0{0}", _min);
            }
            if (_sec < 10)
            {
                sec = CommonUtil.Strcat("0{0}", _sec);
            }
            bossComponent[(int)ManyizhiluanBoss.south].WArriveTime.Text = CommonUtil.Strcat("{0}:{1}:{2}", hour, min, sec);
        }
        else
        {
            // stop refresh
            StopTimer((int)ManyizhiluanBoss.south);

            RefreshManYiStatusBK();
        }
    }

    /// <summary>
    /// Countdown for the west slot's arrival label; same steps as the north one.
    /// </summary>
    void WesRefreshWaitTime()
    {
        Dictionary<string, object> boss = bossStatus[((int)ManyizhiluanBoss.west).ToString()] as Dictionary<string, object>;
        int _nextGenTime = Convert.ToInt32(boss["next_generate_time"]);
        int _hourDiv = _nextGenTime % (24 * 3600);
        int _day = _nextGenTime / (24 * 3600);
        int _hour = _hourDiv / 3600;
        int _min = (_hourDiv - _hour * 3600) / 60;
        int _sec = _hourDiv - _hour * 3600 - _min * 60;
        string hour = _hour.ToString();
        string min = _min.ToString();
        string sec = _sec.ToString();

        if (_nextGenTime != 0)
        {
            boss["next_generate_time"] = _nextGenTime - 1;
            if (_hour < 10)
            {
                hour = CommonUtil.Strcat("0{0}", _hour);
            }
            if (_min < 10)
            {
                min = CommonUtil.Strcat("0{0}", _min);
            }
            if (_sec < 10)
            {
                sec = CommonUtil.Strcat("0{0}", _sec);
            }
            bossComponent[(int)ManyizhiluanBoss.west].WArriveTime.Text = CommonUtil.Strcat("{0}:{1}:{2}", hour, min, sec);
        }
        else
        {
            // stop refresh
            StopTimer((int)ManyizhiluanBoss.west);

            RefreshManYiStatusBK();
        }
    }
    /// <summary>
    /// Countdown for the east slot's arrival label; same steps as the north one.
    /// </summary>
    void EasRefreshWaitTime()
    {
        Dictionary<string, object> boss = bossStatus[((int)ManyizhiluanBoss.east).ToString()] as Dictionary<string, object>;
        int _nextGenTime = Convert.ToInt32(boss["next_generate_time"]);
        int _hourDiv = _nextGenTime % (24 * 3600);
        int _day = _nextGenTime / (24 * 3600);
        int _hour = _hourDiv / 3600;
        int _min = (_hourDiv - _hour * 3600) / 60;
        int _sec = _hourDiv - _hour * 3600 - _min * 60;
        string hour = _hour.ToString();
        string min = _min.ToString();
        string sec = _sec.ToString();

        if (_nextGenTime != 0)
        {
            boss["next_generate_time"] = _nextGenTime - 1;
            if (_hour < 10)
            {
                hour = CommonUtil.Strcat("0{0}", _hour);
            }
            if (_min < 10)
            {
                min = CommonUtil.Strcat("0{0}", _min);
            }
            if (_sec < 10)
            {
                sec = CommonUtil.Strcat("0{0}", _sec);
            }
            bossComponent[(int)ManyizhiluanBoss.east].WArriveTime.Text = CommonUtil.Strcat("{0}:{1}:{2}", hour, min, sec);
        }
        else
        {
            // stop refresh
            StopTimer((int)ManyizhiluanBoss.east);

            RefreshManYiStatusBK();
        }
    }
    /// <summary>
    /// Countdown for the center slot's arrival label; same steps as the north one.
    /// </summary>
    void CenRefreshWaitTime()
    {
        Dictionary<string, object> boss = bossStatus[((int)ManyizhiluanBoss.center).ToString()] as Dictionary<string, object>;
        int _nextGenTime = Convert.ToInt32(boss["next_generate_time"]);
        int _hourDiv = _nextGenTime % (24 * 3600);
        int _day = _nextGenTime / (24 * 3600);
        int _hour = _hourDiv / 3600;
        int _min = (_hourDiv - _hour * 3600) / 60;
        int _sec = _hourDiv - _hour * 3600 - _min * 60;
        string hour = _hour.ToString();
        string min = _min.ToString();
        string sec = _sec.ToString();

        if (_nextGenTime != 0)
        {
            boss["next_generate_time"] = _nextGenTime - 1;
            if (_hour < 10)
            {
                hour = CommonUtil.Strcat("0{0}", _hour);
            }
            if (_min < 10)
            {
                min = CommonUtil.Strcat("0{0}", _min);
            }
            if (_sec < 10)
            {
                sec = CommonUtil.Strcat("0{0}", _sec);
            }
            bossComponent[(int)ManyizhiluanBoss.center].WArriveTime.Text = CommonUtil.Strcat("{0}:{1}:{2}", hour, min, sec);
        }
        else
        {
            // stop refresh
            StopTimer((int)ManyizhiluanBoss.center);

            RefreshManYiStatusBK();
        }
    }
    #endregion
    #region button event

    /// <summary>
    /// Opens the rule panel with the title and content keys of the string table.
    /// </summary>
    public void GameDes(dfControl control, dfMouseEventArgs args)
    {
        ActivityRuleUIHandle.Create(ManYiPanel.gameObject, "manyi_desc_title", "manyi_desc_content");
    }
    public void Close(dfControl control, dfMouseEventArgs args)
    {
        CloseView();

    }
    /// <summary>
    /// Opens the skill setup panel on top of this one.
    /// </summary>
    public void SkillOpen(dfControl control, dfMouseEventArgs args)
    {
        SkillConfigUI.Create(ManYiPanel.gameObject);
    }

    /// <summary>
    /// Passes the clicked boss's status entry to the detail view after writing the boss index and
    /// the remaining attack count into it. It changes the shared bossStatus entry in place, so
    /// later readers see these extra keys.
    /// </summary>
    public void JoinFight(dfControl control, dfMouseEventArgs args)
    {
        // Tag holds the boss index set in UpdateUI; ToString turns it into "1" to "5", matching
        // bossStatus keys.
        Dictionary<string, object> boss = bossStatus[control.Tag.ToString()] as Dictionary<string, object>;
        if (boss.ContainsKey("boss_tag"))
        {
            boss["boss_tag"] = control.Tag;
        }
        else
        {
            boss.Add("boss_tag", control.Tag);
        }
        if (boss.ContainsKey("left_count"))
        {
            boss["left_count"] = leftAttackCount;
        }
        else
        {
            boss.Add("left_count", leftAttackCount);
        }

        ManyiDetail.Create(ManYiPanel.gameObject, boss);
    }


    /// <summary>
    /// Shows a wait indicator that DealWithManYibossStatus stops, then sends the request.
    /// </summary>
    void RefreshManYiStatus()
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        RefreshManYiStatusBK();
    }
    void RefreshManYiStatusBK()
    {
        // Request body with boss_name 0; the reply goes to the handler registered in Start.
        Dictionary<string, object> msg = new Dictionary<string, object>
        {
            {"boss_name",0}
        };
        Network.SendCommonMsg(eMsgEventID.OC_MANYI_INFO, msg);
    }
    #endregion

    #region data process
    /// <summary>
    /// On an OK reply it stores the data and redraws; on any other response type it closes the
    /// panel.
    /// </summary>
    public void DealWithManYibossStatus(Dictionary<string, object> msg)
    {
        Print.P(msg);
        if (Convert.ToInt32(msg["response_type"]) == (int)eMsgResponse.OK)
        {
            UpdateData(msg);
            UpdateUI();
        }
        else
        {
            CloseView();
        }
		// Stops the wait indicator on both paths, also when the panel is being closed.
		WaitUIHandle.Stop();

    }


    #endregion
}
