/*
 * Shows the attack panel for one city's elite stage: its title, four enemy icons, up to eight
 * rewards from the city config, and the remaining fight count. Create stores the city id and the
 * first-attack flag in static fields, so the static FightEndCallBack reports for the last panel
 * created. The attack button first runs CheckFightCount, which either lets the fight start or
 * offers to buy more attempts with gold. A purchase is sent to the server, and its response
 * refreshes the count. Starting a fight sends a request and installs FightEndCallBack, which sends
 * the outcome back to the server.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;
using UnityEngine;

public class ZhuLuAttackHandler : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance and is still readable by FightEndCallBack after
    /// the panel is gone.
    /// </summary>
    public static int CityID;
    /// <summary>
    /// When true, the fight count is neither shown nor checked.
    /// </summary>
    public static bool IsFirst;
    private JObject CityConfig;
    private Callback cb;
    public static void Create(dfControl root, int CityID, bool IsFirst, Callback cb)
    {
        dfControl ctrl = root.AddPrefabConcentric("UIPanel/ZhuLuUI/attack");
        ZhuLuAttackHandler panel = ctrl.AddComponent<ZhuLuAttackHandler>();
        ZhuLuAttackHandler.CityID = CityID;
        ZhuLuAttackHandler.IsFirst = IsFirst;
        Newtonsoft.Json.Linq.JObject ConfigData = JSONConfigManager.GetConfigData("elite_tollgate_city_config");
        // The config entry is keyed by the city id as a string; npc_list_str and fight_prize_list
        // are later read from it.
        panel.CityConfig = (ConfigData[CityID.ToString()] as JObject);
        panel.cb = cb;
    }

    private void InitCityInfo()
    {
        string titleText = string.Format(StrDict.GetStr("jingying"), StrDict.GetCityName(CityID));
        gameObject.transform.Find("panel/title/city_name").GetComponent<dfLabel>().Text = titleText;

        // Ids are separated by '|', and the loop reads exactly the first four, one for each of the
        // slots enemy_1 to enemy_4.
        string[] npcIds = ((string)CityConfig["npc_list_str"]).Split('|');
        for (int i = 0; i < 4; i++)
        {
            int npcTypeId = npcIds[i].ToInt();
            dfSprite enemyIcon = gameObject.transform.Find(CommonUtil.Strcat("panel/enemy_panel/enemy_{0}", i + 1)).GetComponent<dfSprite>();
            CommonUtil.SetIcon(enemyIcon, 4, npcTypeId);
            dfLabel enemyNameLabel = gameObject.transform.Find(CommonUtil.Strcat("panel/enemy_panel/enemy_{0}/Label", i + 1)).GetComponent<dfLabel>();
            enemyNameLabel.Text = CommonUtil.GetObjectName(4, npcTypeId);
            int quality = CommonUtil.GetQuality(4, npcTypeId);
            enemyNameLabel.SetQualityColor(quality);
        }


        JArray prizeList = (CityConfig["fight_prize_list"] as JArray);
        // There are eight fixed reward slots, and slots past the prize count are hidden; for
        // example, five prizes leave item6 to item8 hidden.
        for (int j = 0; j < 8; j++)
        {
            dfSprite s = gameObject.transform.Find(CommonUtil.Strcat("panel/reward_panel/item{0}", j + 1)).GetComponent<dfSprite>();
            dfLabel nameLabel = gameObject.transform.Find(CommonUtil.Strcat("panel/reward_panel/item{0}/item_name", j + 1)).GetComponent<dfLabel>();
            if (j >= prizeList.Count)
            {
                s.IsVisible = false;
            }
            else
            {
                JObject prize = (prizeList[j] as JObject);
                CommonUtil.SetIcon(s, (int)prize["object_type"], (int)prize["attach_type"]);
                nameLabel.Text = CommonUtil.GetObjectName((int)prize["object_type"], (int)prize["attach_type"]);
                int quality2 = CommonUtil.GetQuality((int)prize["object_type"], (int)prize["attach_type"]);
                nameLabel.SetQualityColor(quality2);
                // prize is declared inside the loop, so each click handler captures its own prize
                // and shows that item's info.
                s.Click += delegate (dfControl a, dfMouseEventArgs b)
                {
                    CommonUtil.ShowInfo((int)prize["object_type"], (int)prize["attach_type"]);
                };
                // Prizes with object type 10 or 17 show the slot's fragment overlay.
                if ((int)prize["object_type"] == 10 || (int)prize["object_type"] == 17)
                {
                    s.Find("fragment").IsVisible = true;
                }

            }
        }
    }

    /// <summary>
    /// Gold price of the next attempt purchase. CheckFightCount sets it before showing the confirm
    /// box, and SendBuyCountMsg compares it with the player's gold.
    /// </summary>
    int buyCountCostGold = 0;
    private void SendBuyCountMsg()
    {
        // Without enough gold, a charge prompt is shown and no request is sent.
        if (buyCountCostGold > GameData.roleProperty.GoldCoin)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }

        // The wait overlay stays up until OnBuyFightCount stops it.
        WaitUIHandle.Start(20);
        Dictionary<string, object> param;
        param = new Dictionary<string, object>() { { "flag", 0 }};
        Network.SendCommonMsg(eMsgEventID.City_BuyEliteFight, param);
    }

    private void RefreshFightCount()
    {
        if (!IsFirst)
        {
            dfLabel left = gameObject.transform.Find("panel/today_left_times/Label").GetComponent<dfLabel>();
            left.Text = GameData.roleProperty.EliteCanFightCount.ToString();
        }
    }

    public static void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
    {
        // A result of 1 is sent as a win and any other value as a loss; the city id comes from the
        // static field.
        Dictionary<string, object> param = new Dictionary<string, object>()
    { { "city_id", CityID}, {"fight_id", fightID }, {"skill_series", skillSeries }, { "is_win", result == 1 } };
        Network.SendCommonMsg(eMsgEventID.City_EliteFight, param);
    }

    private bool CheckFightCount()
    {
        // First attacks skip the count; otherwise any remaining attempt allows the fight.
        if (IsFirst || GameData.roleProperty.EliteCanFightCount > 0)
        {
            return true;
        }

        int oldVip = GameData.roleProperty.VipLevel;
        Dictionary<string, object> vipConfig = GameData.ServiceData[1] as Dictionary<string, object>;
        Dictionary<string, object> currentRow = vipConfig[oldVip.ToString()] as Dictionary<string, object>;
        // The purchase cap is read from the current VIP level's row in the service table under the
        // key "12".
        int maxCount = System.Convert.ToInt32(currentRow[12.ToString()]);
        if (GameData.roleProperty.BuyEliteFightCount <= maxCount)
        {
            string content = "buyfightcount";
            int buttonCount = 2;
            JArray goldBuyFightCount = JSONConfigManager.GetArrayConfigData("gold_buy_fight_count");
            int index = GameData.roleProperty.BuyEliteFightCount;
            // The price list index is clamped to its last entry; for example, with three prices
            // and eight purchases so far, index 2 is used.
            if (index >= goldBuyFightCount.Count)
            {
                index = goldBuyFightCount.Count - 1;
            }
            int needGold = System.Convert.ToInt32(goldBuyFightCount[index]);
            buyCountCostGold = needGold;
            MessageBoxUIHandle.ShowMessageBox(
                content,
                string.Empty,
                "sure",
                "cancel",
                2,
                buttonCount,
                needGold);
            // The purchase request is sent only when the player confirms the box.
            MessageBoxUIHandle.ClickOK += () => { SendBuyCountMsg(); };
        }
        else
        {
            // Past the purchase cap, a one-button notice is shown instead.
            string content = "upgradevip";
            int buttonCount = 1;
            MessageBoxUIHandle.ShowMessageBox(
                content,
                "tip_title",
                "sure",
                "cancel",
                1,
                buttonCount);
        }

        // Both branches return false, so the fight never starts from this click; after buying, the
        // player must press attack again.
        return false;
    }

    private void OnClickAttackBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (!CheckFightCount())
        {
            return;
        }

        WaitUIHandle.Start(20);
        Dictionary<string, object> param;
        param = new Dictionary<string, object>() { { "city_id", CityID } };
        Network.SendCommonMsg(eMsgEventID.City_Fight, param);
        // Set after sending, so the end of the fight reports back through this class.
        FightHandle.endCallback = FightEndCallBack;
    }

    private void OnBuyFightCount(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        // Only a response type of 0 refreshes the count; the wait overlay is stopped in either
        // case.
        if (msg["response_type"].ToInt() == 0)
        {
            RefreshFightCount();
        }
    }

    private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        cb();
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        gameObject.transform.Find("close_2").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        gameObject.transform.Find("close").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        gameObject.transform.Find("panel/attack_button").GetComponent<dfControl>().Click -= OnClickAttackBtn;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.CityBuyEliteFightResponse, OnBuyFightCount);
    }

    void Start()
    {
        // The raised ZOrder draws the panel above its siblings.
        gameObject.transform.GetComponent<dfPanel>().ZOrder = 20;

        gameObject.transform.Find("panel/today_left_times").GetComponent<dfControl>().IsVisible = !IsFirst;
        InitCityInfo();
        RefreshFightCount();

        gameObject.transform.Find("close_2").GetComponent<dfControl>().Click += OnClickCloseBtn;
        gameObject.transform.Find("close").GetComponent<dfControl>().Click += OnClickCloseBtn;
        gameObject.transform.Find("panel/attack_button").GetComponent<dfControl>().Click += OnClickAttackBtn;

        MsgHandler.RegistRequestFun(eMsgRequestType.CityBuyEliteFightResponse, OnBuyFightCount);

        // Hands the attack button to the tutorial with the arguments 6 and 3, together with a
        // callback that clicks the button for the player.
        Tutorial.GetInstance().ProcessExtra(6, 3,new Tutorial.CallbackFunc[]{
        (int _attr)=>{
            gameObject.transform.Find("panel/attack_button").GetComponent<dfControl>().DoClick();
        }
        }, null, new dfControl[] { gameObject.transform.Find("panel/attack_button").GetComponent<dfControl>() });
    }
}
