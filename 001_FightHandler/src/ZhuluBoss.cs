/*
 * Runs the client screens for bosses in the Zhulu mode. One server message, kept in static fields,
 * feeds the map markers, a pop-up hint, a boss panel with a fight button, an invite-friends panel
 * and a post-fight reward panel. UpdateBossData must run first, because the other static and
 * instance methods read msgData, bossInfo or bossData. Opening a boss panel attaches a new
 * ZhuluBoss to that panel's object, which then sends attack, invite and broadcast requests and
 * re-reads the boss data from each reply. After a successful attack request, sendBossFightResult
 * reports per-enemy damage, and RecvBossFightResult stores the outcome in static fields that
 * ShowBossFightPrize displays once and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using NordeRen;
using NordeRen.Scripts.FightHandler;

public class ZhuluBoss : MonoBehaviour
{
    /// <summary>
    /// The hint pop-up parts are static, so only one hint panel is tracked at a time; TriggerHint
    /// fills them and CloseHintPanel or ConfirmHintPanel detaches the handlers and destroys the
    /// panel.
    /// </summary>
    static dfControl hintPanel;
    static dfButton confirm;
    static dfControl closeHint;

    /// <summary>
    /// Callback given to TriggerHint and called with the city id when the player confirms a city
    /// boss hint.
    /// </summary>
    static System.Action<int> hintAction;


    dfControl bossPanel;
    dfButton assistButton;
    dfButton fightButton;
    dfControl closeBoss;

    dfControl assistPanel;
    dfButton invite;
    dfButton selectAll;
    dfButton globalInvite;
    dfControl closeAssist;
    dfScrollPanel scrollPanel;

    /// <summary>
    /// Latest full boss message from UpdateBossData; it also holds cooldowns, invite limits, friend
    /// and prize lists that the panels read directly.
    /// </summary>
    public static Dictionary<string, object> msgData;

    static Dictionary<string, object> bossInfo;
    static Dictionary<string, object> bossData;
    public static JObject cityConfig;

    List<friendItem> friends = new List<friendItem>();
    /// <summary>
    /// Set just before the attack request so the static fight-end callback knows which boss to
    /// report, because that callback gets no panel instance.
    /// </summary>
    public static long currentFightBossID = 0;
    /// <summary>
    /// This panel's own boss entry from bossData; RecvInviteResult replaces it after the shared
    /// data is refreshed.
    /// </summary>
    Dictionary<string, object> bossPanelData;
    /// <summary>
    /// Boss chosen by UpdateBossData when a new boss chance appears; TriggerHint shows a hint only
    /// while this is non-null, and closing the hint clears it.
    /// </summary>
    static Dictionary<string, object> hintData;
    /// <summary>
    /// How many more friends may be invited today for this boss type; SelectAll stops after
    /// checking this many.
    /// </summary>
    int maxSelect = 0;
    /// <summary>
    /// Number of friend rows already built in the scroll panel, which is the start index for the
    /// next page.
    /// </summary>
    int displayFriendCount;

    List<string> inviteList = new List<string>();
    Dictionary<string, object> todayList;
    /// <summary>
    /// Comma-separated friend ids from the last InviteBossFight call, kept so confirmInvite can
    /// send them after the player accepts the warning box.
    /// </summary>
    string toInvite;

    public static int bossFightMainType;
    public static long bossAttackDamage;
    /// <summary>
    /// Read by ShowBossFightPrize to add the "assist chance exhausted" text when no prize came
    /// back, then reset to false there.
    /// </summary>
    public static bool mailFightFlag = false;
    public static bool bossDead = false;
    /// <summary>
    /// Only written when the boss died, so on other results it keeps its last value;
    /// ShowBossFightPrize does not reset it.
    /// </summary>
    public static bool firstDefeat = false;
    public static Dictionary<string, object> bossFightPrize;
    static dfControl rewardPanel;

    /// <summary>
    /// Assist-prize cap from the server message; friends whose prize_count reaches it are flagged
    /// in the invite warning and skipped by SelectAll.
    /// </summary>
    static int maxAssistPrizeNum = 0;
    /// <summary>
    /// One friend row in the invite list. The row index into friends is also the checkbox Tag, so
    /// selection, checkbox and availability stay linked to the same entry. The ordering compares
    /// fightPower only, so friends with equal power rank as equal.
    /// </summary>
    private class friendItem : IComparable
    {
        public Dictionary<string, object> friendData;
        public int fightPower;
        public string ID;
        public bool selected;
        public dfCheckbox checkbox;
        public bool available;
        public int assistCount;
        public long damage;
        public friendItem(Dictionary<string, object> data, int power, string id, int aCount, long totalDamage)
        {
            friendData = data;
            fightPower = power;
            ID = id;
            assistCount = aCount;
            damage = totalDamage;
        }
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            friendItem objper = obj as friendItem;
            if (this.fightPower > objper.fightPower)
                return 1;
            else if (this.fightPower == objper.fightPower)
                return 0;
            else
                return -1;
        }
    }
    /// <summary>
    /// Style codes passed to ShowMessageBox for the invite warning box.
    /// </summary>
    private enum innerStyle
    {
        common = 1,
        consume = 2,
    }
    private enum mbStyle
    {
        okOnly = 1,
        okCancel = 2,
    }

    int checkIndex;
    /// <summary>
    /// Replaces the shared boss state with a new message. When an earlier message exists, it first
    /// compares chance counters to find a newly appeared boss for the hint. Example: taishou_chance
    /// goes from 1 to 2 and the taishou keys go from {"3"} to {"3","7"}, so cityID becomes "7" and
    /// the boss whose city is 7 becomes hintData. If both counters grew, the taishou check runs
    /// second and its boss wins.
    /// </summary>
    public static void UpdateBossData(Dictionary<string, object> msg, JObject cConfig)
    {
        if(bossInfo != null)
        {
            // dic is the new boss_info, while bossInfo still holds the previous one until later in
            // this method.
            Dictionary<string, object> dic = msg["boss_info"] as Dictionary<string, object>;
            if (dic["manyi_chance"].ToInt() > bossInfo["manyi_chance"].ToInt())
            {
                foreach (KeyValuePair<string, object> kvp in msg["boss_data"] as Dictionary<string, object>)
                {
                    if ((kvp.Value as Dictionary<string, object>)["city"].ToInt() == 0)
                    {
                        hintData = kvp.Value as Dictionary<string, object>;
                        break;
                    }
                }
            }
            if (dic["taishou_chance"].ToInt() > bossInfo["taishou_chance"].ToInt())
            {
                string cityID = string.Empty;
                foreach (KeyValuePair<string, object> kvp in dic["taishou"] as Dictionary<string, object>)
                {
                    // The first city key that was missing from the old taishou set is taken as the
                    // new city; if the old info had no taishou entry, the first key is taken.
                    if (!bossInfo.ContainsKey("taishou") || !(bossInfo["taishou"] as Dictionary<string, object>).ContainsKey(kvp.Key))
                    {
                        cityID = kvp.Key;
                        break;
                    }
                }
                foreach (KeyValuePair<string, object> kvp in msg["boss_data"] as Dictionary<string, object>)
                {
                    if ((kvp.Value as Dictionary<string, object>)["city"].Equals(cityID))
                    {
                        hintData = kvp.Value as Dictionary<string, object>;
                        break;
                    }
                }
            }
        }
        // Runs for the first message too, so the hint comparison above only applies from the
        // second call onward.
        msgData = msg;
        bossInfo = msg["boss_info"] as Dictionary<string, object>;
        bossData = msg["boss_data"] as Dictionary<string, object>;
        maxAssistPrizeNum = msg["max_friend_prize"].ToInt();
        // Callers that pass null, such as the reply handlers, keep the city config loaded earlier.
        if (cConfig != null)
            cityConfig = cConfig;

    }

    /// <summary>
    /// Returns 1 while any city 0 boss count is non-zero, whatever the city; otherwise 2 when the
    /// taishou count is non-zero and this city is in the taishou set; otherwise 0.
    /// </summary>
    public static int IsHarvestAvailable(int cityID)
    {
        if (bossInfo["manyi_count"].ToInt() != 0)
            return 1;
        if (bossInfo["taishou_count"].ToInt() != 0 && (bossInfo["taishou"] as Dictionary<string, object>).ContainsKey(cityID.ToString()))
            return 2;

        return 0;
    }
    /// <summary>
    /// Places a boss marker and returns 1 when the boss for this slot is active, or returns 0. Type
    /// 0 is the city 0 boss, drawn at a fixed offset (-33, -120) in root. Any other type is a city
    /// id, drawn at the same offset from that city panel's position. It returns 1 once the active
    /// check passes, even when no bossData entry with that city is found to draw.
    /// </summary>
    public static int DisplayBoss(dfControl cityPanel, dfControl root, int type)
    {
        if (type == 0)
        {
            if (bossInfo.ContainsKey("manyi_count") && bossInfo["manyi_count"].ToInt() != 0)
            {
                foreach (KeyValuePair<string, object> kvp in bossData)
                {
                    if ((kvp.Value as Dictionary<string, object>)["city"].ToInt() == type)
                    {
                        ZhuluBossDisplay.DisplayBoss(root, kvp.Value as Dictionary<string, object>, new Vector3(-33, -120, 0));
                        break;
                    }
                }
                return 1;
            }
        }
        else
        {
            if (bossInfo.ContainsKey("taishou") && (bossInfo["taishou"] as Dictionary<string, object>).ContainsKey(type.ToString()))
            {
                foreach (KeyValuePair<string, object> kvp in bossData)
                {
                    if ((kvp.Value as Dictionary<string, object>)["city"].ToInt() == type)
                    {
                        ZhuluBossDisplay.DisplayBoss(root, kvp.Value as Dictionary<string, object>, cityPanel.RelativePosition + new Vector3(-33, -120, 0));
                        break;
                    }
                }
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Shows the hint pop-up for the boss picked by UpdateBossData, or does nothing when no hint is
    /// pending.
    /// </summary>
    public static void TriggerHint(dfControl root, System.Action<int> action)
    {
        if (hintData == null)
            return;

        GameObject prefab = GameScriptProxy.Instance.resourceProxy.LoadResource("UIPanel/ZhuLuUI/boss/ZhuluBossHint") as GameObject;
        hintPanel = root.AddPrefab(prefab);

        int style = 0;
        int cityID = hintData["city"].ToInt();
        string cityName = string.Empty;
        // Style 1 is the city 0 boss and style 2 a city boss; the number picks the title and
        // content strings and the art texture, such as "zhulu_boss_hint_title2" and "ZhuluBoss2".
        if (cityID == 0)
        {
            style = 1;
        }
        else
        {
            cityName = StrDict.GetCityName(cityID);
            style = 2;
        }

        dfLabel title = hintPanel.Find("Title") as dfLabel;
        dfLabel hint = hintPanel.Find("Hint") as dfLabel;
        dfTextureSprite art = hintPanel.Find("Art") as dfTextureSprite;
        confirm = hintPanel.Find("Confirm") as dfButton;
        closeHint = hintPanel.Find("Close");

        title.Text = StrDict.GetStr("zhulu_boss_hint_title" + style);
        // cityName stays empty for style 1, so any "{0}" in that text is replaced by nothing.
        hint.Text = StrDict.GetStr("zhulu_boss_hint_content" + style).Replace("{0}", cityName);
        art.Texture = GameScriptProxy.Instance.resourceProxy.LoadResource("Bkg/View/ZhuluBoss/ZhuluBoss" + style) as Texture;

        confirm.Click += ConfirmHintPanel;
        confirm.Text = StrDict.GetStr("go_to");
        closeHint.Click += CloseHintPanel;

        hintAction = action;
    }
    /// <summary>
    /// Only data["boss_id"] is read from the argument; the panel shows the stored bossData entry
    /// for that id. The panel goes on the last active GUI manager and gets its own ZhuluBoss
    /// component to drive it.
    /// </summary>
    public static void OpenBossPanel(Dictionary<string, object> data)
    {
        dfGUIManager manger = dfGUIManager.ActiveManagers.LastOrDefault() as dfGUIManager;
        GameObject prefab = GameScriptProxy.Instance.resourceProxy.LoadResource("UIPanel/ZhuLuUI/boss/BossPanel") as GameObject;
        dfControl bossPanel = manger.AddPrefab(prefab);
        ZhuluBoss bossHandle = bossPanel.gameObject.AddComponent<ZhuluBoss>();
        bossHandle.InitBossPanel(bossData[data["boss_id"].ToString()] as Dictionary<string, object>);
    }

    /// <summary>
    /// Fills the boss panel from one boss entry and connects its buttons; the component sits on the
    /// panel's own game object.
    /// </summary>
    void InitBossPanel(Dictionary<string, object> data)
    {
        bossPanel = this.gameObject.GetComponent<dfControl>();
        fightButton = bossPanel.Find("FightButton") as dfButton;
        assistButton = bossPanel.Find("AssistButton") as dfButton;
        closeBoss = bossPanel.Find("Close");

        dfLabel title = bossPanel.Find("Title") as dfLabel;
        dfLabel bossName = bossPanel.Find("BossName") as dfLabel;
        dfLabel progress = bossPanel.Find("Progress") as dfLabel;
        dfSprite progressBar = bossPanel.Find("ProgressBar") as dfSprite;
        dfSprite porial = bossPanel.Find("Portrait") as dfSprite;
        dfLabel leftTime = bossPanel.Find("LeftTime") as dfLabel;

        bossPanelData = data;
        long bossID = data["boss_id"].ToLong();
        int cityID = data["city"].ToInt();
        long curHP = data["cur_hp"].ToLong();
        long maxHP = data["max_hp"].ToLong();
        long fightTime = data["fight_time"].ToLong();
        int leftChance = data["fight_chance"].ToInt();
        int attachCD = msgData["attach_cd"].ToInt();
        int subType = data["sub_type"].ToInt();
        bossFightMainType = data["main_type"].ToInt();

        // Prize entries fill Panel1, Panel2 and so on in the order they are listed.
        Dictionary<string, object> prizeList = (msgData["prize_list"] as Dictionary<string, object>)[bossID.ToString()] as Dictionary<string, object>;

        int count = 0;
        foreach(KeyValuePair<string, object> kvp in prizeList)
        {
            Dictionary<string, object> prize = kvp.Value as Dictionary<string, object>;
            count++;
            dfControl panel = bossPanel.Find("Panel" + count.ToString());
            dfSprite icon = panel.Find("Icon") as dfSprite;
            dfLabel nameLabel = panel.Find("Name") as dfLabel;
            dfLabel countLabel = panel.Find("Count") as dfLabel;

            nameLabel.Text = GameScriptProxy.Instance.commonProxy.GetObjectName(prize["object_type"].ToInt(), prize["attach_type"].ToInt());
            countLabel.Text = prize["attach_count"].ToString();

            GameScriptProxy.Instance.commonProxy.SetIcon(icon, prize["object_type"].ToInt(), prize["attach_type"].ToInt(), false);
            panel.IsVisible = true;
        }

        long now = TimeUtil.GetServerStandardTimeStamp();
        // Fighting opens at fight_time + attach_cd. Example: fight_time 1000, attach_cd 300, now
        // 1100, so a 200 second countdown starts and shows "CD: 3:20".
        if(now >= fightTime + attachCD)
        {
            fightButton.Text = StrDict.GetStr("begin_fight");
        }
        else
        {
            StartCoroutine(CountDown(fightTime + attachCD - now));
        }
        assistButton.Text = StrDict.GetStr("invite_friend");

        // Example: cur_hp 2500 of max_hp 10000 gives a 0.25 fill and the text "2500/10000".
        progressBar.FillAmount = (float)curHP / (float)maxHP;
        progress.Text = curHP + "/" + maxHP;
        leftTime.Text = (StrDict.GetStr("left_fight_times") + " " + leftChance);

        // A city boss shows the city's recommended taishou from cityConfig; the city 0 boss maps
        // its sub_type to a type id through boss_type_id.
        if (cityID != 0)
        {
            title.Text = StrDict.GetStr("zhulu_boss_hint_title2");
            JObject city = cityConfig[cityID.ToString()] as JObject;
            int taishouID = (int)city["recommended_taishou"];
            bossName.Text = GameScriptProxy.Instance.commonProxy.GetObjectName((int)TableType.TAISHOU, taishouID);
            GameScriptProxy.Instance.commonProxy.SetIcon(porial, (int)TableType.TAISHOU, taishouID, false);
        }
        else
        {
            Dictionary<string, object> bossType = msgData["boss_type_id"] as Dictionary<string, object>;
            int bossTypeID = bossType[subType.ToString()].ToInt();
            title.Text = StrDict.GetStr("manyi_invade");
            bossName.Text = GameScriptProxy.Instance.commonProxy.GetObjectName((int)TableType.TAISHOU, bossTypeID);
            GameScriptProxy.Instance.commonProxy.SetIcon(porial, (int)TableType.TAISHOU, bossTypeID, false);
        }


        fightButton.Click += StartBossFight;
        assistButton.Click += OpenAssistPanel;
        closeBoss.Click += CloseBossPanel;
    }

    /// <summary>
    /// Counts down time seconds on the fight button as "CD: m:ss", one step per second, then
    /// restores the label and removes the gray. Example: 125 shows "CD: 2:05". When the decrement
    /// reaches 0, the button is restored at once, so the last label shown is "CD: 0:02".
    /// </summary>
    IEnumerator CountDown(long time)
    {
        fightButton.IsGray = true;
        while(true)
        {
            // Unity's null comparison is true once the button has been destroyed, so closing the
            // panel ends the loop.
            if (fightButton == null)
                break;

            string label = "CD: " + (time / 60).ToString() + ":";
            if(time % 60 < 10)
            {
                label += "0";
            }
            label += (time % 60).ToString();
            time--;
            if (time <= 0)
            {
                fightButton.Text = StrDict.GetStr("begin_fight");
                fightButton.IsGray = false;
                break;
            }
            else
            {
                fightButton.Text = label;
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Only the boss panel buttons are unsubscribed here; the invite panel handlers are removed in
    /// CloseAssistPanel.
    /// </summary>
    void OnDestroy()
    {
        fightButton.Click -= StartBossFight;
        assistButton.Click -= OpenAssistPanel;
        closeBoss.Click -= CloseBossPanel;
    }

    public void CloseBossPanel(dfControl control, dfMouseEventArgs args)
    {
        // This component lives on the panel's object, so destroying it also ends this handler's
        // lifetime.
        GameObjectExtensions.Destroy(bossPanel.gameObject, false);
    }

     /// <summary>
     /// Same countdown as CountDown, applied to the global invite button for the broadcast
     /// cooldown.
     /// </summary>
     IEnumerator CountDownCast(long time)
    {
        globalInvite.IsGray = true;
        while (true)
        {
            if (globalInvite == null)
                break;

            string label = "CD: " + (time / 60).ToString() + ":";
            if (time % 60 < 10)
            {
                label += "0";
            }
            label += (time % 60).ToString();
            time--;
            if (time <= 0)
            {
                globalInvite.Text = StrDict.GetStr("global_invite");
                globalInvite.IsGray = false;
                break;
            }
            else
            {
                globalInvite.Text = label;
            }
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// Builds the invite panel on top of the boss panel. Its arguments are optional so
    /// RecvInviteResult can call it directly to rebuild the panel.
    /// </summary>
    public void OpenAssistPanel(dfControl control = null, dfMouseEventArgs args = null)
    {
        GameObject prefab = GameScriptProxy.Instance.resourceProxy.LoadResource("UIPanel/ZhuLuUI/boss/ZhuluInvitePanel") as GameObject;
        assistPanel = bossPanel.AddPrefab(prefab);
        dfLabel title = assistPanel.Find("Title") as dfLabel;
        dfLabel hint = assistPanel.Find("Hint") as dfLabel;
        dfLabel countLabel = assistPanel.Find("Count") as dfLabel;
        invite = assistPanel.Find("Invite") as dfButton;
        selectAll = assistPanel.Find("SelectAll") as dfButton;
        globalInvite = assistPanel.Find("GlobalInvite") as dfButton;
        closeAssist = assistPanel.Find("Close");
        scrollPanel = assistPanel.Find("Scroll Panel") as dfScrollPanel;
        Dictionary<string, object> friendList = msgData["friend_list"] as Dictionary<string, object>;
        // This local list shadows the field of the same name; only its "cur" part, the friends
        // invited today, is used.
        Dictionary<string, object> inviteList = (bossPanelData["other"] as Dictionary<string, object>)["invite_list"] as Dictionary<string, object>;
        Dictionary<string, object> damageList = (bossPanelData["other"] as Dictionary<string, object>)["damage_list"] as Dictionary<string, object>;
        todayList = inviteList["cur"] as Dictionary<string, object>;
        title.Text = StrDict.GetStr("invite_friend");
        hint.Text = StrDict.GetStr("invite_hint");
        invite.Text = StrDict.GetStr("send");
        selectAll.Text = StrDict.GetStr("select_all");
        Dictionary<string, object> dailyInvite = msgData["max_invite"] as Dictionary<string, object>;
        int mainType = bossPanelData["main_type"].ToInt();
        countLabel.Text = StrDict.GetStr("already_invited") + todayList.Count + "/" + dailyInvite[mainType.ToString()].ToString();
        // Example: max_invite for this main type is 5 and 2 friends were invited today, so the
        // label reads "2/5" and up to 3 more may be selected.
        maxSelect = dailyInvite[mainType.ToString()].ToInt() - todayList.Count;
        long lastCast = msgData["cast_time"].ToLong();
        long castCD = msgData["cast_cd"].ToLong();
        long now = TimeUtil.GetServerStandardTimeStamp();
        // The broadcast button works again once cast_time + cast_cd has passed; before that it
        // shows a countdown.
        if (now >= lastCast + castCD)
        {
            globalInvite.Text = StrDict.GetStr("global_invite");
        }
        else
        {
            StartCoroutine(CountDownCast(lastCast + castCD - now));
        }
        
        // Friends are rebuilt from the message on each open, so friends must be cleared before any
        // reopen or rows would repeat.
        foreach (KeyValuePair<string, object> kvp in friendList)
        {
            Dictionary<string, object> friendSingleData = kvp.Value as Dictionary<string, object>;
            int power = friendSingleData["power"].ToInt();
            int aCount = friendSingleData["prize_count"].ToInt();
            long totalDamage = 0;
            if (damageList.ContainsKey(kvp.Key))
                totalDamage = damageList[kvp.Key].ToLong();
            friendItem friendEntry = new friendItem(friendSingleData, power, kvp.Key, aCount, totalDamage);
            friends.Add(friendEntry);
        }
        // Sorting ascending by fight power and then reversing gives strongest first. Example:
        // powers 300, 500, 100 become 500, 300, 100.
        friends.Sort();
        friends.Reverse();
        displayFriendCount = 0;
        // Only the first 20 rows are built now; ScrollEndHandler adds the rest in pages.
        int len = Math.Min(friends.Count, 20);
        for (int i = 0;i < len;++i)
        {
            friendItem friendEntry = friends[i];
            // A friend is available only if not already invited today.
            AddSingleFriendSlot(scrollPanel, friendEntry.friendData, i, !todayList.ContainsKey(friendEntry.ID), friendEntry.selected,friendEntry.damage);
            displayFriendCount++;
        }

        scrollPanel.ScrollEndHandler += ScrollEndHandler;
        invite.Click += InviteBossFight;
        selectAll.Click += SelectAll;
        globalInvite.Click += AddFriendBroadcast;
        closeAssist.Click += CloseAssistPanel;
    }

    /// <summary>
    /// Adds up to 6 more rows each time the scroll reaches its end. Example: 30 friends gives rows
    /// 0 to 19 at open, then 20 to 25, then 26 to 29.
    /// </summary>
    void ScrollEndHandler(dfControl ctl)
    {
        int len = Math.Min(friends.Count, displayFriendCount + 6);
        for(int i = displayFriendCount;i < len;++i)
        {
            friendItem friendEntry = friends[i];
            AddSingleFriendSlot(scrollPanel, friendEntry.friendData, i, !todayList.ContainsKey(friendEntry.ID), friendEntry.selected, friendEntry.damage);
            displayFriendCount++;
        }
    }
    /// <summary>
    /// Builds one friend row and records its checkbox and availability back on friends[index],
    /// which SelectAll relies on. Friends whose rows are not built yet keep available false, so
    /// SelectAll only picks among rows already shown.
    /// </summary>
    void AddSingleFriendSlot(dfControl scrollPanel, Dictionary<string, object> friendData, int index, bool available, bool selected, long damage)
    {
        dfControl slot = scrollPanel.AddPrefab("UIPanel/ZhuLuUI/boss/ZhuluInviteItem");
        dfLabel friendName = slot.Find("Name") as dfLabel;
        dfLabel level = slot.Find("Level") as dfLabel;
        dfLabel power = slot.Find("Power") as dfLabel;
        dfLabel invited = slot.Find("Invited") as dfLabel;
        dfSprite vip1 = slot.Find("Vip1") as dfSprite;
        dfSprite vip2 = slot.Find("Vip2") as dfSprite;
        dfSprite icon = slot.Find("Icon") as dfSprite;
        dfCheckbox checkbox = slot.Find("CheckBox") as dfCheckbox;
        friendName.Text = friendData["name"].ToString();
        level.Text = friendData["level"].ToString();
        power.Text = friendData["power"].ToString();
        GameScriptProxy.Instance.commonProxy.SetIcon(icon, (int)TableType.TAISHOU, friendData["show_type"].ToInt(), false);

        // VIP level is drawn as digit sprites. Example: vip 12 sets Vip1 to "1" and Vip2 to "2";
        // vip 7 uses Vip1 only.
        int vip = friendData["vip"].ToInt();
        if(vip < 10)
        {
            vip1.SpriteName = vip.ToString();
        }
        else
        {
            vip1.SpriteName = (vip / 10).ToString();
            vip2.SpriteName = (vip % 10).ToString();
            vip2.IsVisible = true;
        }
        if (!available)
        {
            invited.Text = StrDict.GetStr("already_invited");
            invited.IsVisible = true;
            checkbox.IsEnabled = false;
            checkbox.Find("UnCheckedSprite").IsGray = true;
        }
        // A non-zero assist damage replaces the "already invited" text on the same label.
        if(damage != 0)
        {
            invited.Text = StrDict.GetStr("zhuluboss_assist_damage") + damage;
            invited.IsVisible = true;
        }
        if (selected)
        {
            checkbox.IsChecked = true;
        }
        // The Tag stores the row index so CheckFriend can find the matching friends entry.
        checkbox.Tag = index;
        checkbox.CheckChanged += CheckFriend;

        friends[index].checkbox = checkbox;
        friends[index].available = available;
    }

    /// <summary>
    /// Flips the selected flag on each change event and does not read the new value, so the flag
    /// stays in step only if every change raises exactly one event.
    /// </summary>
    public void CheckFriend(dfControl control, bool value)
    {
        int index = (int)control.Tag;
        friends[index].selected = !friends[index].selected;
    }
    public void CloseAssistPanel(dfControl control, dfMouseEventArgs args)
    {
        invite.Click -= InviteBossFight;
        selectAll.Click -= SelectAll;
        globalInvite.Click -= AddFriendBroadcast;
        closeAssist.Click -= CloseAssistPanel;
        scrollPanel.ScrollEndHandler -= ScrollEndHandler;
        // Clearing the list lets the next OpenAssistPanel rebuild it without duplicate rows.
        friends.Clear();
        GameObjectExtensions.Destroy(assistPanel.gameObject, false);
    }
    /// <summary>
    /// Ignores clicks until the cooldown has passed, matching the gray state set by CountDown.
    /// </summary>
    public void StartBossFight(dfControl control, dfMouseEventArgs args)
    {
        long endTime = bossPanelData["fight_time"].ToLong();
        int attachCD = msgData["attach_cd"].ToInt();
        long now = TimeUtil.GetServerStandardTimeStamp();
        if (now < endTime + attachCD)
            return;
        ZhuluBoss.currentFightBossID = bossPanelData["boss_id"].ToLong();
        Dictionary<string, object> attackArgs = new Dictionary<string, object>();
        attackArgs["boss_id"] = bossPanelData["boss_id"];
        attackArgs["mail_id"] = 0;
        // mail_id 0 marks a direct attack from this panel, as opposed to one started from a mail.
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsEliteBossAttackRequest, attackArgs);
        // Unregistering first means repeated clicks still leave only one handler; delegates of the
        // same method on the same object compare equal.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossAttackRequest, new MsgHandler.MsgEventHandler(this.RecvAttackResult));
        MsgHandler.RegistRequestFun(eMsgRequestType.eliteBossAttackRequest, new MsgHandler.MsgEventHandler(this.RecvAttackResult));
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }
    /// <summary>
    /// On success, sendBossFightResult is set as the fight-end callback, so the result is reported
    /// when the fight finishes.
    /// </summary>
    public void RecvAttackResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossAttackRequest, new MsgHandler.MsgEventHandler(this.RecvAttackResult));
        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == (int)eMsgResponseType.eMsgResponseType_Success)
        {
            GameScriptProxy.Instance.fightCallBackProxy.SetFightEndCallBack(sendBossFightResult);
        }
    }

    /// <summary>
    /// Joins the selected friend ids into a comma list such as "a,b,c". Friends who already reached
    /// the assist-prize cap are named in a warning, and the player must confirm it before anything
    /// is sent.
    /// </summary>
    public void InviteBossFight(dfControl control, dfMouseEventArgs args)
    {


        toInvite = string.Empty;
        string hintStr = string.Empty;
        bool isEtc = false;
        for (int i = 0;i < friends.Count;++i)
        {
            friendItem friendEntry = friends[i];
            if(friendEntry.selected)
            {
                if(toInvite.Length > 0)
                {
                    toInvite += ",";
                }
                toInvite += friendEntry.ID;
                if (friendEntry.assistCount >= maxAssistPrizeNum)
                {
                    // Once the names pass 25 characters, later names are dropped and "etc" is
                    // appended, which keeps the warning short.
                    if(hintStr.Length > 25)
                    {
                        isEtc = true;
                    }
                    else
                    {
                        if(hintStr.Length > 0)
                        {
                            hintStr += ",";
                        }
                        hintStr += friendEntry.friendData["name"].ToString();
                    }
                    
                }
            }
        }
        if (toInvite.Length == 0)
        {
            return;
        }

        if (hintStr.Length > 0)
        {
            if (isEtc)
                hintStr += StrDict.GetStr("etc");

            string hint = StrDict.GetStr("zhuluboss_invite_assist_count_tip").Replace("{0}", hintStr).Replace("{1}", maxAssistPrizeNum.ToString());
            // confirmInvite runs only if the player presses OK; with no capped friends, the
            // request is sent at once in the branch below.
            GameScriptProxy.Instance.commonProxy.SetClickOK(confirmInvite);
            GameScriptProxy.Instance.commonProxy.ShowMessageBox(hint, "tip_title", string.Empty, string.Empty, (int)mbStyle.okCancel, (int)innerStyle.common, 0, string.Empty, 0);
        }
        else
        {
            Dictionary<string, object> inviteArgs = new Dictionary<string, object>();
            inviteArgs["boss_id"] = bossPanelData["boss_id"];
            inviteArgs["friend_list"] = toInvite;
            GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsEliteBossIvite, inviteArgs);
            MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossIvite, new MsgHandler.MsgEventHandler(this.RecvInviteResult));
            MsgHandler.RegistRequestFun(eMsgRequestType.eliteBossIvite, new MsgHandler.MsgEventHandler(this.RecvInviteResult));
            GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        }
    }
    void confirmInvite()
    {
        Dictionary<string, object> inviteArgs = new Dictionary<string, object>();
        inviteArgs["boss_id"] = bossPanelData["boss_id"];
        inviteArgs["friend_list"] = toInvite;
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsEliteBossIvite, inviteArgs);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossIvite, new MsgHandler.MsgEventHandler(this.RecvInviteResult));
        MsgHandler.RegistRequestFun(eMsgRequestType.eliteBossIvite, new MsgHandler.MsgEventHandler(this.RecvInviteResult));
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }
    /// <summary>
    /// On success, refreshes the shared data from plus_data, re-reads this boss's entry, then
    /// destroys and rebuilds the invite panel so today's invites, counts and limits match the
    /// server.
    /// </summary>
    public void RecvInviteResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossIvite, new MsgHandler.MsgEventHandler(this.RecvInviteResult));
        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == (int)eMsgResponseType.eMsgResponseType_Success)
        {
            long bossID = bossPanelData["boss_id"].ToLong();
            // Passing null keeps the existing cityConfig.
            UpdateBossData(msg["plus_data"] as Dictionary<string, object>, null);
            bossPanelData = (msgData["boss_data"] as Dictionary<string, object>)[bossID.ToString()] as Dictionary<string, object>;

            invite.Click -= InviteBossFight;
            selectAll.Click -= SelectAll;
            globalInvite.Click -= AddFriendBroadcast;
            closeAssist.Click -= CloseAssistPanel;
            scrollPanel.ScrollEndHandler -= ScrollEndHandler;
            friends.Clear();
            GameObjectExtensions.Destroy(assistPanel.gameObject, false);
            OpenAssistPanel();
            int doneCount = Convert.ToInt32(msg["done_count"]);
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("invite_success").Replace("{0}", doneCount.ToString()), 255, 255, 255);
        }
    }

    /// <summary>
    /// Checks available friends below the assist-prize cap in list order until maxSelect are
    /// checked, and unchecks the other shown rows it passes. selectedNum starts at 0, so the early
    /// return only fires when maxSelect is 0. Example: maxSelect 3 checks the first three that
    /// qualify, then stops, leaving later rows unchanged.
    /// </summary>
    public void SelectAll(dfControl control, dfMouseEventArgs args)
    {
        int selectedNum = 0;
        if (selectedNum == maxSelect)
            return;
        for (int i = 0;i < friends.Count;++i)
        {
            if(selectedNum < maxSelect && friends[i].available && friends[i].assistCount < maxAssistPrizeNum)
            {
                selectedNum += 1;
                if(friends[i].checkbox != null)
                {
                    friends[i].checkbox.IsChecked = true;
                }
                else
                {
                    friends[i].selected = true;
                }
                
                if(selectedNum == maxSelect)
                {
                    break;
                }
                
            }
            else
            {
                if (friends[i].checkbox != null)
                    friends[i].checkbox.IsChecked = false;
                continue;
            }
        }
    }
    /// <summary>
    /// Sends the global broadcast only after cast_time + cast_cd; the reply brings a new cast_time.
    /// </summary>
    public void AddFriendBroadcast(dfControl control, dfMouseEventArgs args)
    {
        long lastCast = msgData["cast_time"].ToLong();
        long castCD = msgData["cast_cd"].ToLong();
        long now = TimeUtil.GetServerStandardTimeStamp();
        if (now < lastCast + castCD)
            return;
        Dictionary<string, object> broadcastArgs = new Dictionary<string, object>();
        broadcastArgs["boss_id"] = bossPanelData["boss_id"];
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsEliteBossBroadcast, broadcastArgs);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossBroadcast, new MsgHandler.MsgEventHandler(this.RecvBroadcastResult));
        MsgHandler.RegistRequestFun(eMsgRequestType.eliteBossBroadcast, new MsgHandler.MsgEventHandler(this.RecvBroadcastResult));
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }
    public void RecvBroadcastResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossBroadcast, new MsgHandler.MsgEventHandler(this.RecvBroadcastResult));
        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == (int)eMsgResponseType.eMsgResponseType_Success)
        {
            // The new cast_time from plus_data drives the restarted countdown below.
            UpdateBossData(msg["plus_data"] as Dictionary<string, object>, null);
            long lastCast = msgData["cast_time"].ToLong();
            long castCD = msgData["cast_cd"].ToLong();
            long now = TimeUtil.GetServerStandardTimeStamp();
            if (now >= lastCast + castCD)
            {
                globalInvite.Text = StrDict.GetStr("global_invite");
            }
            else
            {
                StartCoroutine(CountDownCast(lastCast + castCD - now));
            }
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("broadcast_success"), 255, 255, 255);
        }
    }
    public void ShowInfo(dfControl control, dfMouseEventArgs args)
    {

    }

    
    /// <summary>
    /// Drops the pending hint without calling hintAction.
    /// </summary>
    public static void CloseHintPanel(dfControl control, dfMouseEventArgs args)
    {
        hintData = null;
        confirm.Click -= ConfirmHintPanel;
        closeHint.Click -= CloseHintPanel;
        GameObjectExtensions.Destroy(hintPanel.gameObject, false);
    }
    public static void ConfirmHintPanel(dfControl control, dfMouseEventArgs args)
    {
        // Only a city boss hint calls hintAction with its city id; a city 0 hint just closes.
        if (hintData["city"].ToInt() != 0)
        {
            hintAction(hintData["city"].ToInt());
        }
        hintData = null;
        confirm.Click -= ConfirmHintPanel;
        closeHint.Click -= CloseHintPanel;
        GameObjectExtensions.Destroy(hintPanel.gameObject, false);
    }

    /// <summary>
    /// 局内结算后调用,反馈战斗杀敌情况
    /// </summary>
    public static void sendBossFightResult(int result, int fightID, int damage, string skillSeries, FightController controller)
    {
        // Clearing the callback first makes this report run once per fight.
        GameScriptProxy.Instance.fightCallBackProxy.SetFightEndCallBack(null);
        bool win = false;
        if (result == (int)FightResult.Win)
        {
            win = true;
        }
        else
        {
            win = false;
        }
        // 通知UI
        Dictionary<string, object> endInfo = new Dictionary<string, object>() { { "FightType", eFightType.eft_elite_boss }, { "is_win", true.ToString() }, { "is_attacking", true.ToString() } };
        GameScriptProxy.Instance.fightCallBackProxy.CreateFightEndUI(endInfo);

        // The result handler is registered before the request is sent, so the reply cannot arrive
        // unhandled.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossAttackResult, new MsgHandler.MsgEventHandler(RecvBossFightResult));
        MsgHandler.RegistRequestFun(eMsgRequestType.eliteBossAttackResult, new MsgHandler.MsgEventHandler(RecvBossFightResult));

        // Damage is listed per enemy as "typeId=damage", joined by commas. Example: an enemy of
        // type 55 that went from 1000 to 400 HP adds "55=600".
        string damageList = string.Empty;
        for (int i = 0;i < controller.AllEnemyList.Count;++i)
        {
            if (i != 0)
                damageList += ",";
            long damageCaused = controller.AllEnemyList[i].InitHP - controller.AllEnemyList[i].CurrentHP;
            damageList += controller.AllEnemyList[i].Data.TypeID + "=" + damageCaused;
        }
        Dictionary<string, object> args = new Dictionary<string, object>()
        {
            {"boss_id" ,currentFightBossID}, 
            { "damage", damageList },
            { "fight_id",  fightID },
            { "is_win", win },
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsEliteBossAttackResult, args);
    }

    /// <summary>
    /// Stores the fight outcome in static fields for ShowBossFightPrize, refreshing the boss data
    /// first when plus_data is present.
    /// </summary>
    static void RecvBossFightResult(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eliteBossAttackResult, new MsgHandler.MsgEventHandler(RecvBossFightResult));
        if(msg.ContainsKey("plus_data"))
        {
            UpdateBossData(msg["plus_data"] as Dictionary<string, object>, null);
        }
        if(msg.ContainsKey("damage"))
        {
            ZhuluBoss.bossAttackDamage = msg["damage"].ToLong();
            ZhuluBoss.bossDead = msg["boss_dead"].ToBool();
            if (ZhuluBoss.bossDead)
                ZhuluBoss.firstDefeat = msg["first_defeat"].ToBool();
            if (msg.ContainsKey("prize_list"))
            {
                ZhuluBoss.bossFightPrize = msg["prize_list"] as Dictionary<string, object>;
            }
        }
        // Forces the event informer to refresh, so the updated boss state shows right away.
        GameScriptProxy.Instance.commonProxy.EventInformerForceRefresh();
    }

    /// <summary>
    /// Shows the stored fight result once, then resets damage, dead flag, mail flag and prizes so a
    /// later call does not show them again.
    /// </summary>
    public static void ShowBossFightPrize()
    {
        dfGUIManager manger = dfGUIManager.ActiveManagers.LastOrDefault() as dfGUIManager;
        // The prize and no-prize layouts are separate prefabs, and both have a Desc label and a
        // SureButton.
        if(bossFightPrize != null)
        {
            GameObject prefab = GameScriptProxy.Instance.resourceProxy.LoadResource("UIPanel/ZhuLuUI/boss/ZhuluAssistReward") as GameObject;
            rewardPanel = manger.AddPrefab(prefab);
        }
        else
        {
            GameObject prefab = GameScriptProxy.Instance.resourceProxy.LoadResource("UIPanel/ZhuLuUI/boss/ZhuluAssistRewardNoPrize") as GameObject;
            rewardPanel = manger.AddPrefab(prefab);
        }

        dfLabel desc = rewardPanel.Find("Desc") as dfLabel;
        if(bossDead)
        {
            desc.Text = string.Format(StrDict.GetStr("zhuluboss_boss_dead"), bossAttackDamage);
        }
        else
        {
            desc.Text = string.Format(StrDict.GetStr("manyiattackprize"), bossAttackDamage);
        }
        if(ZhuluBoss.mailFightFlag && ZhuluBoss.bossFightPrize == null)
        {
            desc.Text += StrDict.GetStr("zhuluboss_assist_chance_exhausted");
        }
        if (bossFightPrize != null)
        {
            int count = 0;
            // Prizes fill ItemPanel1, ItemPanel2 and so on in list order, with matching numbered
            // child names.
            foreach (KeyValuePair<string, object> kvp in bossFightPrize)
            {
                Dictionary<string, object> singleData = kvp.Value as Dictionary<string, object>;
                int type = singleData["object_type"].ToInt();
                int subType = singleData["attach_type"].ToInt();
                int cnt = singleData["attach_count"].ToInt();
                count++;
                dfControl panel = rewardPanel.Find("ItemPanel" + count.ToString());
                dfLabel name = panel.Find("Name" + count.ToString()) as dfLabel;
                dfSprite sprite = panel.Find("Sprite" + count.ToString()) as dfSprite;
                dfLabel countLabel = panel.Find("Count" + count.ToString()) as dfLabel;

                name.Text = GameScriptProxy.Instance.commonProxy.GetObjectName(type, subType);
                GameScriptProxy.Instance.commonProxy.SetIcon(sprite, type, subType, false);
                countLabel.Text = cnt.ToString();
                panel.IsVisible = true;
            }
            dfControl padPanel = rewardPanel.Find("PadPanel");
            // The pad is 155 wide per prize. Example: 3 prizes give a 465 by 160 panel.
            padPanel.Size = new Vector2(155 * bossFightPrize.Count, 160);
        }

        dfButton okButton = rewardPanel.Find("SureButton") as dfButton;
        if(bossFightPrize != null)
        {
            okButton.Text = StrDict.GetStr("hero_ranking_lingqu");
        }
        else
        {
            okButton.Text = StrDict.GetStr("sure");
        }
        okButton.Click += CloseRewardPanel;
        ZhuluBoss.bossAttackDamage = 0;
        ZhuluBoss.mailFightFlag = false;
        ZhuluBoss.bossDead = false;
        ZhuluBoss.bossFightPrize = null;

    }

    /// <summary>
    /// rewardPanel is static, so this clears it once the panel is destroyed.
    /// </summary>
    public static void CloseRewardPanel(dfControl control, dfMouseEventArgs args)
    {
        dfButton okButton = rewardPanel.Find("SureButton") as dfButton;
        okButton.Click -= CloseRewardPanel;
        GameObjectExtensions.Destroy(rewardPanel.gameObject, false);
        rewardPanel = null;
    }
}
