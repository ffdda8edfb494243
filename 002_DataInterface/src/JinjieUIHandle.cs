/*
 * Builds and drives the panel that raises one cortege's advance level by one. CreateJinjie checks
 * the unlock level and the quality's advance cap, adds the prefab with this component and fills
 * ID, cortegeData and cortegeConfig, which Start needs. Start reads the need tables for the
 * current AdvanceLevel, fills the before and after labels, checks silver, level, cards, tokens and
 * an optional extra item, and records whether confirming is allowed, which UpdateSilver then keeps
 * current for silver. JinjieConfirm sends the request, ReceiveResult shows the success screen with
 * a model and stars, and close runs the callback and destroys the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;


public class JinjieUIHandle : MonoBehaviour {
    
    private dfControl jinjieMainPanel;
    private dfControl tokenPanel;
    private dfControl otherPanel;
        
    /// <summary>
    /// Sprite names indexed by quality minus one: quality 1 shows "jia" and quality 4 shows "ding".
    /// </summary>
    private readonly string[] categoryToSprite = {"jia", "yi", "bing", "ding"};
    /// <summary>
    /// Paired by index with statField and statObj: entry i is the cortegeData key shown in the
    /// statObj[i] "_now" label, and statField[i] is the column passed to GetAdvanceValue for that
    /// stat's gain.
    /// </summary>
    private readonly int[] statList = {GlobalConst.CortegeAttribute.Hp, GlobalConst.CortegeAttribute.PhysicalAttack,
        GlobalConst.CortegeAttribute.PhysicalDefence, GlobalConst.CortegeAttribute.MagicalDefence};
    private readonly int[] statField = {2, 3, 4, 6};
    private readonly string[] statObj = {"hp", "atk", "def", "mdef"};
    private readonly int[] levelToIndex = {1, 2, 3, 4, 5, 6, 7, 8};
    private long ID;
    private int typeID;
    private bool isRole = false;
    private CortegeProperty cortegeData;
    private Callback callback = null;
    private CortegeConfig cortegeConfig;
    private string cortegeName;
    private HeroModel parentModel = null;
    
    /// <summary>
    /// Cleared by any failing requirement in Start and rewritten every half second by UpdateSilver;
    /// JinjieConfirm refuses to send while it is false.
    /// </summary>
    private bool jinjieUsable = true;
    /// <summary>
    /// False from the moment a request is sent until ReceiveResult runs, so repeated clicks send
    /// only one request.
    /// </summary>
    private bool jinjieAvailable = true;
    private string notUsableTip = string.Empty;
    /// <summary>
    /// Requirement tip that remains once silver is sufficient; empty means silver was the only
    /// blocker.
    /// </summary>
    private string otherTip = string.Empty;
    private dfControl successUI;
    private HeroModel model;
    private JObject advanceNeedOther;
    private JArray advanceNeed;
    private JArray advanceNeedForRole;
    private dfLabel yinliang;
    /// <summary>
    /// Static, so shared by every instance: set by CreateJinjie and cleared in close.
    /// </summary>
    private static bool isJinjieActive = false;
    public static bool getJinjieActive()
    {
        return isJinjieActive;
    }

    // datas
    int GetAdvanceValue(int level, int type)
    {
        // Looks up the advance table for this typeID at a given level; type selects the column,
        // with 9 giving the talent ID and the statField values giving stat gains.
        return Convert.ToInt32(DataInterface.CortegeAdvanceValues.Instance.GetDataEx(typeID, level, type));
    }

    /// <summary>
    /// Returns the need row for going from the current AdvanceLevel to the next, so AdvanceLevel 2
    /// reads element 2; the role table is used once Start has set isRole.
    /// </summary>
    JObject GetAdvanceNeed()
    {
        if (isRole)
        {
            return advanceNeedForRole[cortegeData.AdvanceLevel] as JObject;
        }
        return advanceNeed[cortegeData.AdvanceLevel] as JObject;
    }

    object GetAdvanceNeedOther()
    {
        // Keyed first by typeID as a string, then by the current AdvanceLevel; Start treats a
        // value whose text is "0" as no extra item and otherwise reads it as an object with
        // attach_type and attach_count.
        return advanceNeedOther[typeID.ToString()][cortegeData.AdvanceLevel];
    }

    void OnDestroy()
    {
        // Detaches every handler Start attached; successUI exists only after a successful
        // response, hence its null check.
        tokenPanel.Click -= ShowInfo;
        otherPanel.Click -= ShowInfo;
        jinjieMainPanel.Find("HERO_jinjieConfirm").Click -= JinjieConfirm;
        jinjieMainPanel.Find("HERO_jinjieCloseButton").Click -= Close;
        if (successUI != null)
        {
            successUI.Find("close").Click -= Close;
        }

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eReqGetCortegeAdvanced, ReceiveResult);
    }

    void Start()
    {
        var thisPanel = GetComponent<dfControl>();
        thisPanel.RelativePosition = new Vector3(0f, 0f, 0f);

        // load ui
        jinjieMainPanel = thisPanel.Find("HERO_jinjieMainPanel");
        dfControl changePanel = thisPanel.Find("HERO_jinjieChangePanel");
        dfControl cardPanel = jinjieMainPanel.Find("HERO_jinjieCard");
        tokenPanel = jinjieMainPanel.Find("HERO_jinjieToken");
        otherPanel = jinjieMainPanel.Find("HERO_jinjieOther");
        dfControl statPanel = jinjieMainPanel.Find("HERO_stat");
        var beforeNameLabel = changePanel.Find("HERO_jinjieBeforeName") as dfLabel;
        var beforeRankLabel = changePanel.Find("HERO_jinjieBeforeRankNumber") as dfLabel;
        var afterRankLabel = changePanel.Find("HERO_jinjieAfterRankNumber") as dfLabel;
        var qualitySprite = changePanel.Find("quality") as dfSprite;
        var categorySprite = changePanel.Find("category") as dfSprite;
        var newTalentLabel = jinjieMainPanel.Find("talent_name") as dfLabel;
        yinliang = jinjieMainPanel.Find("HERO_jinjieYinliangLabel") as dfLabel;
        var beforeIconSprite = changePanel.Find("HERO_jinjieBeforeIcon") as dfSprite;
        var beforeRankSprite = changePanel.Find("HERO_jinjieBeforeRank") as dfSprite;
        var levelNeedLabel = jinjieMainPanel.Find("LevelLabel") as dfLabel;
        var levelTextLabel = jinjieMainPanel.Find("HERO_jinjieLevelTitle") as dfLabel;
        // Tables are loaded here, before any GetAdvanceNeed call below.
        advanceNeedOther = JSONConfigManager.GetConfigData("cortege_advance_need_other");
        advanceNeed = JSONConfigManager.GetArrayConfigData("cortege_advance_need");
        advanceNeedForRole = JSONConfigManager.GetArrayConfigData("cortege_for_role_advance_need");

        typeID = GameData.cortegeList[ID].typeID;
        // EquipOrder 1 switches to the role need table, skips the card requirement and the
        // extra-item check, and names the panel after the player's role.
        if (GameData.cortegeList[ID].EquipOrder == 1)  // for role
        {
            isRole = true;
        }

        // Token count uses item type 1090003, the same type shown in and tagged on tokenPanel.
        int myTokenCount = GameData.GetItemCountByType(1090003);
        int cardNum = GameData.GetCortegeCountByType(cortegeData.typeID);
        --cardNum;       // self cannot be used
        if (isRole)
        {
            cortegeName = GameData.roleProperty.Name;
        }
        else
        {
            cortegeName = CommonUtil.GetObjectName(GlobalConst.ObjectType.CORTEGE, typeID);
        }

        // assign datas
        beforeNameLabel.Text = cortegeName;
        beforeNameLabel.SetQualityColor(cortegeConfig.quality);
        // At AdvanceLevel 2 these labels read the advance text followed by "+2" and "+3".
        beforeRankLabel.Text = StrDict.GetStr("advance_btn") + "+" + cortegeData.AdvanceLevel.ToString();
        afterRankLabel.Text = StrDict.GetStr("advance_btn") + "+" + (cortegeData.AdvanceLevel + 1).ToString();
        // Quality 3 picks index 2, "bing".
        qualitySprite.SpriteName = categoryToSprite[cortegeConfig.quality - 1];
        categorySprite.SpriteName = "lineup_" + cortegeConfig.category;
        levelNeedLabel.Text = Convert.ToInt32(GetAdvanceNeed()["min_level"]).ToString();
               
        CommonUtil.SetIcon(beforeIconSprite, GlobalConst.ObjectType.CORTEGE, typeID);
        // The rank sprite's width is its prefab width times AdvanceLevel, so a 20-wide sprite
        // becomes 60 wide at level 3 and zero wide at level 0.
        beforeRankSprite.Size = new Vector2(beforeRankSprite.Size.x * cortegeData.AdvanceLevel, beforeRankSprite.Size.y);
        
        // Talent granted by the next level; an ID of 0 means that level grants none.
        int talentID = GetAdvanceValue(cortegeData.AdvanceLevel + 1, 9);
        if (talentID == 0)
        {
            newTalentLabel.Text = "notavailable";
        }
        else
        {
            newTalentLabel.Text = StrDict.GetTalentName(talentID);
        }

        for (int i = 0; i < 4; ++i)
        {
            var oldStat = statPanel.Find(statObj[i] + "_now") as dfLabel;
            // Current values come from cortegeData; the after label shows only the gain the next
            // level adds, not a total.
            oldStat.Text = cortegeData.cortegeData[statList[i]].ToString();
            var newStat = statPanel.Find(statObj[i] + "_after") as dfLabel;
            newStat.Text = "+" + GetAdvanceValue(cortegeData.AdvanceLevel + 1, statField[i]);
        }
        
        // assign needed value
        int yinliangNeed = Convert.ToInt32(GetAdvanceNeed()["silver_coin"]);
        yinliang.Text = yinliangNeed.ToString();
        // Each failing check overwrites notUsableTip, so the final tip belongs to the last failure
        // in the order silver, level, cards, tokens, extra item.
        if (GameData.GetRoleProperty(RoleProperty.SILVER) < yinliangNeed)
        {
            jinjieUsable = false;
            notUsableTip = StrDict.GetStr("notenoughsilver");
            yinliang.Color = new Color32(255, 0, 0, 255);
        }
        // The level labels turn green only when the level is met; a shortfall leaves their colour
        // unchanged.
        if (cortegeData.Level < Convert.ToInt32(GetAdvanceNeed()["min_level"]))
        {
            jinjieUsable = false;
            notUsableTip = string.Format(StrDict.GetStr("not_enough_level_need"), Convert.ToInt32(GetAdvanceNeed()["min_level"]));
        }
        else
        {
            levelNeedLabel.Color = new Color32(68, 156, 34, 255);
            levelTextLabel.Color = new Color32(68, 156, 34, 255);
        }

        dfSprite cardIcon = cardPanel.Find("HERO_jinjieCardIcon") as dfSprite;

        int cardNeed = 0;
        // Role advances need no cards, so cardNeed stays 0 and the card panel is hidden.
        if (!isRole)
        {
            cardNeed = Convert.ToInt32(GetAdvanceNeed()["cards"]);
        }
        
        if (cardNeed == 0)
        {
            cardPanel.IsVisible = false;
        }
        else
        {
            cardPanel.IsVisible = true;
            CommonUtil.SetIcon(cardIcon, GlobalConst.ObjectType.CORTEGE, typeID);
            var cardNumberLabel = cardPanel.Find("HERO_jinjieCardNumber") as dfLabel;
            cardNumberLabel.Text = cardNum.ToString() + "/" + cardNeed;
            var cardNameLabel = cardPanel.Find("name") as dfLabel;
            cardNameLabel.Text = cortegeName;

            // cardNum already excludes the cortege being advanced; with 3 owned copies and 2
            // needed, the label reads 2/2 and the check passes.
            if (cardNum < cardNeed)
            {
                jinjieUsable = false;
                notUsableTip = StrDict.GetStr("not_enough_card");
                cardNumberLabel.Color = new Color32(255, 0, 0, 255);
            }
        }

        int tokensNeed = Convert.ToInt32(GetAdvanceNeed()["tokens"]);
        if (tokensNeed == 0)
        {
            tokenPanel.IsVisible = false;
        }
        else
        {
            tokenPanel.IsVisible = true;
            var tokenIcon = tokenPanel.Find("HERO_jinjieTokenIcon") as dfSprite;
            CommonUtil.SetIcon(tokenIcon, GlobalConst.ObjectType.ITEM, 1090003);
            var tokenNumberLabel = tokenPanel.Find("HERO_jinjieTokenNumber") as dfLabel;
            // Long counts are split over two lines with a resized label and backing sprite: 1200
            // and 30 give 4+2=6 digits and stay on one line, while 12000 and 30 give 7 and wrap.
            if (myTokenCount.ToString().Length + tokensNeed.ToString().Length > 6)
            {
                tokenNumberLabel.Text = myTokenCount + "\n/" + tokensNeed;
                tokenNumberLabel.Size = new Vector2(150f, 42f);
                tokenPanel.Find("Sliced Sprite 1").Size = new Vector2(74f, 42f);
                tokenNumberLabel.RelativePosition = new Vector2(-77, 36);
                tokenPanel.Find("Sliced Sprite 1").RelativePosition = new Vector2(7, 31);
            }
            else
            {
                tokenNumberLabel.Text = myTokenCount + "/" + tokensNeed;
            }

            if (myTokenCount < tokensNeed)
            {
                jinjieUsable = false;
                notUsableTip = StrDict.GetStr("not_enough_token");
                tokenNumberLabel.Color = new Color32(255, 0, 0, 255);
            }

            tokenPanel.Click += ShowInfo;
            // Tag carries the item type that ShowInfo reads back.
            tokenPanel.Tag = 1090003;
        }
        
        if (!isRole)
        {
            var otherData = GetAdvanceNeedOther();
            // Compares the JSON token's text with "0", so a numeric 0 in the table also means no
            // extra item.
            if (otherData.ToString().Equals("0"))
            {
                otherPanel.IsVisible = false;
            }
            else
            {
                JObject otherNeed = otherData as JObject;
                var otherIcon = otherPanel.Find("HERO_jinjieOtherIcon") as dfSprite;
                CommonUtil.SetIcon(otherIcon, GlobalConst.ObjectType.ITEM, (int)otherNeed["attach_type"]);
                int myItemCount = GameData.GetItemCountByType((int)otherNeed["attach_type"]);
                var itemNameLabel = otherPanel.Find("name") as dfLabel;
                itemNameLabel.Text = CommonUtil.GetObjectName(GlobalConst.ObjectType.ITEM, (int)otherNeed["attach_type"]);
                var otherNumberLabel = otherPanel.Find("HERO_jinjieOtherNumber") as dfLabel;
                int otherNumberNeed = (int)otherNeed["attach_count"];
                otherNumberLabel.Text = myItemCount + "/" + otherNumberNeed;
                if (myItemCount < otherNumberNeed)
                {
                    jinjieUsable = false;
                    notUsableTip = string.Format(StrDict.GetStr("shop_buy_tip1"), CommonUtil.GetObjectName(GlobalConst.ObjectType.ITEM, (int)otherNeed["attach_type"]));
                    otherNumberLabel.Color = new Color32(255, 0, 0, 255);
                }

                otherPanel.Click += ShowInfo;
                otherPanel.Tag = (int)otherNeed["attach_type"];
                otherPanel.IsVisible = true;
            }
        }
        
        // Both slots are captured before any move: with cards and the extra item hidden the token
        // panel takes the card slot, and with only the extra item hidden the card panel takes the
        // extra-item slot.
        Vector2 cardSlot = cardPanel.RelativePosition;
        Vector2 otherSlot = otherPanel.RelativePosition;
        if (!cardPanel.IsVisible)
        {
            if (!otherPanel.IsVisible)
            {
                tokenPanel.RelativePosition = cardSlot; ;
            }
            
        }
        else
        {
            if (!otherPanel.IsVisible)
            {
                cardPanel.RelativePosition = otherSlot; 
            }
             
        }
        
        
        // assign events

        jinjieMainPanel.Find("HERO_jinjieConfirm").Click += JinjieConfirm;
        jinjieMainPanel.Find("HERO_jinjieCloseButton").Click += Close;
        
        // register net receive
        MsgHandler.RegistRequestFun(eMsgRequestType.eReqGetCortegeAdvanced, ReceiveResult);
        
        // Callbacks handed to the tutorial: the first presses confirm as the button would, and the
        // second shows the card panel with the counts computed above, even when cardNeed is 0,
        // then reapplies the slot move.
        Tutorial.CallbackFunc[] cbs = new Tutorial.CallbackFunc[2];
        cbs[0] = delegate(int _attr)
        {
            JinjieConfirm(null, null);
        };
        cbs[1] = delegate(int _attr){
            cardPanel.IsVisible = true;
            CommonUtil.SetIcon(cardIcon, GlobalConst.ObjectType.CORTEGE, typeID);
            var cardNumberLabel = cardPanel.Find("HERO_jinjieCardNumber") as dfLabel;
            cardNumberLabel.Text = cardNum.ToString() + "/" + cardNeed;
            var cardNameLabel = cardPanel.Find("name") as dfLabel;
            cardNameLabel.Text = cortegeName;
            if (!cardPanel.IsVisible)
            {
                if (!otherPanel.IsVisible)
                {
                    tokenPanel.RelativePosition = cardSlot; ;
                }

            }
            else
            {
                if (!otherPanel.IsVisible)
                {
                    cardPanel.RelativePosition = otherSlot;
                }

            }
        };
        // Saved so UpdateSilver can restore the tip once silver suffices; because silver is
        // checked first, its tip is the final one only when every later check passed, and in that
        // case otherTip is empty.
        otherTip = (jinjieUsable || notUsableTip.Equals(StrDict.GetStr("notenoughsilver"))) ? string.Empty : notUsableTip;
        // Started after otherTip is set, since a coroutine runs its first pass immediately, up to
        // its first yield.
        StartCoroutine(UpdateSilver());
        Tutorial.GetInstance().ProcessTutorial((int)Tutorial.FlowChart.SECOND_CORTEGE_JINJIE, cbs, null,
            jinjieMainPanel.Find("HERO_jinjieConfirm"));

        Tutorial.GetInstance().ProcessExtra((int)Tutorial.Activity.CHAMPION_ARENA, (int)Tutorial.ChampionArena.CORTEGE_JINJIE, cbs, null,
            jinjieMainPanel.Find("HERO_jinjieConfirm"));
    }

    void close()
    {
        // Runs the caller's callback first, then destroys this object; Unity destroys it at the
        // end of the frame, so the lines after Destroy still run.
        if (callback != null)
        {
            callback();
        }
        Destroy(gameObject);
        isJinjieActive = false;
        // A Wu-quality cortege at advance level 4 or more, other than the role's own, starts the
        // fusion tutorial step once the role cortege reaches level 37.
        if (cortegeData.AdvanceLevel >= 4 && cortegeData.Config.quality == (int)GlobalConst.Quality.Wu)
        {
            if (GameData.roleCortege.Level >= 37)
            {
                if (cortegeData.ID != GameData.RoleCortegeId)
                {
                    Tutorial.GetInstance().ProcessExtra((int) Tutorial.Activity.FUSION, (int)Tutorial.Fusion.OTHER_WU, null, null,
                        null);
                }
            }
        }
    }

    public void ReceiveResult(Dictionary<string, object> msg)
    {
        Debug.Log("jinjie receive result");
        WaitUIHandle.Stop();
        // response_type arrives as a string; "0" is success, and any other value skips the success
        // screen but still re-enables confirming.
        int responseType = Convert.ToInt32(msg["response_type"] as string);

        if (responseType == 0)      // success
        {
            // set effect
            if (parentModel != null)        // for info panel
            {
                // The caller's model is hidden while the success screen shows its own model.
                parentModel.gameObject.SetActive(false);
            }
            successUI = (gameObject.GetComponent<dfControl>() as dfControl).AddPrefab("UIPanel/HeroUI/hero_jinjie_fixed");
            var detailPanel = successUI.Find("HeroDetailPanel");
            var heroName = successUI.Find("HeroName") as dfLabel;
            var successBkg = successUI.Find("jin_jie_bkg") as dfTextureSprite;
            successBkg.Texture = ResourceManager.Instance.LoadResource("Bkg/View/jinjie_bkg") as Texture;
            successUI.RelativePosition = new Vector3(0f, 0f, 0f);
            heroName.Text = cortegeName;
            model = HeroModel.CreateByTypeID(typeID);
            
            // Includes inactive children; the model ends up under the last transform named
            // "chara".
            Transform[] arr = detailPanel.gameObject.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < arr.Length; ++i)
            {
                if (arr[i].name == "chara")
                {
                    model.transform.parent = arr[i];
                }
            }
            model.SetLayer(GlobalConst.SortLayer.GUI);
            model.SetLocalPosition(new Vector3(0.8f, 0.3f, -1.5f));
            model.SetLocalRotation(new Vector3(0f, 120f, 0f));
            model.SetLocalScale(new Vector3(0.7f, 0.7f, 0.7f));
            
            var talentName = detailPanel.Find("talent_name") as dfLabel;
            var talentContent = detailPanel.Find("talent_content") as dfLabel;
            // AdvanceLevel is read here as the level just reached, as the "+L-1" to "+L" labels
            // below also assume, so the talent and gains are those of the new level.
            int talentID = GetAdvanceValue(cortegeData.AdvanceLevel, 9);
            if (talentID == 0)
            {
                talentName.Text = "notavailable";
                talentContent.Text = string.Empty;
            }
            else
            {
                talentName.Text = StrDict.GetTalentName(talentID) + ":";
                talentContent.Text = StrDict.GetTalentDesc(talentID);
            }
            var statPanel = detailPanel.Find("num");
            for (int i = 0; i < 4; ++i)
            {
                var panel = statPanel.Find("num" + (i + 1).ToString());
                var before = panel.Find("before") as dfLabel;
                int oldStat = Convert.ToInt32(cortegeData.cortegeData[statList[i]]);
                // The before value is rebuilt by subtracting the new level's gain: a current hp of
                // 500 with a gain of 40 shows 460 before and 500 after.
                before.Text = (oldStat - GetAdvanceValue(cortegeData.AdvanceLevel, statField[i])).ToString();
                var after = panel.Find("after") as dfLabel;
                after.Text = oldStat.ToString();
            }
            var success = detailPanel.Find("success");
            (success.Find("before") as dfLabel).Text = "+" + (cortegeData.AdvanceLevel - 1);
            (success.Find("after") as dfLabel).Text = "+" + cortegeData.AdvanceLevel;
            successUI.Find("close").Click += Close;
            Tutorial.GetInstance().ProcessTutorial((int)Tutorial.FlowChart.CORTEGE_ADVANCED_SUCCESS);
            // DelayHeroAction plays the model's action and reveals the success close button;
            // AddStar spawns one star per advance level.
            StartCoroutine(DelayHeroAction());
            StartCoroutine(AddStar());
        }

        // Runs for failures too, so a rejected request can be retried.
        jinjieAvailable = true;

        // Completes the champion-arena tutorial activity once the main flow is past
        // SECOND_CORTEGE_LEVEL_UP and that activity's extra step is reported.
        if (Tutorial.GetInstance().GetStateIndex() > (int) Tutorial.FlowChart.SECOND_CORTEGE_LEVEL_UP && Tutorial.GetInstance().GetExtraIndex((int) Tutorial.Activity.CHAMPION_ARENA))
        {
            Tutorial.GetInstance().SendActivityComplete((int) Tutorial.Activity.CHAMPION_ARENA);
        }
    }

    IEnumerator DelayHeroAction()
    {
        // The action starts 1.5 seconds after success and the close button appears one second
        // later, at 2.5 seconds.
        yield return new WaitForSeconds(1.5f);
        ShowHeroAction();
        yield return new WaitForSeconds(1f);
        successUI.Find("close").IsVisible = true;
    }

    IEnumerator AddStar()
    {
        float count = 0f;
        // The first star appears at 3.2 seconds, then one more each second.
        yield return new WaitForSeconds(2.2f);
        while (true)
        {
            yield return new WaitForSeconds(1f);
            var star = Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_Success_Star")) as GameObject;
            star.transform.parent = successUI.gameObject.transform;
            // Stars sit 0.12 apart, starting left of -0.6 by 0.06 per level: at AdvanceLevel 3
            // they are at -0.78, -0.66 and -0.54.
            star.transform.localPosition = new Vector3(-0.6f - 0.06f * cortegeData.AdvanceLevel + 0.12f * count, -0.75f, 0f);
            count++;
            // Stops after AdvanceLevel stars; the check follows the spawn, so at least one star is
            // made.
            if (count >= cortegeData.AdvanceLevel)
            {
                break;
            }
        }
    }

    void ShowHeroAction()
    {
        // The role's own cortege fires a fixed cast trigger on its animator; every other cortege
        // uses StartCast.
        if (ID == GameData.roleCortege.ID)
        {
            model.CurrentAnimator.SetTrigger(HashIDs.Instance.castTrigger4);
}
        else
        {
            model.StartCast();
        }
    }

    /// <summary>
    /// Runs until the object is destroyed. Enough silver sets jinjieUsable true only if no other
    /// requirement failed earlier in Start.
    /// </summary>
    IEnumerator UpdateSilver()
    {
        while (true)
        {
            int yinliangNeed = Convert.ToInt32(GetAdvanceNeed()["silver_coin"]);
            yinliang.Text = yinliangNeed.ToString();
            if (GameData.GetRoleProperty(RoleProperty.SILVER) < yinliangNeed)
            {
                jinjieUsable = false;
                notUsableTip = StrDict.GetStr("notenoughsilver");
                yinliang.Color = new Color32(255, 0, 0, 255);
            }
            else
            {
                // With a level failure recorded in Start, otherTip holds that tip and confirming
                // stays blocked; with only silver missing, otherTip is empty and confirming
                // becomes allowed.
                jinjieUsable = string.IsNullOrEmpty(otherTip);
                notUsableTip = otherTip;
                yinliang.Color = new Color32(150, 123, 108, 255);
            }
            // Half-second polling picks up silver gained while the panel is open.
            yield return new WaitForSeconds(0.5f);
        }
    }

    public static void CreateJinjie(dfControl root, long id, Callback cb, HeroModel parentModel = null)
    {
        // Below the unlock level or at the cap, a hint is shown and no panel is created.
        if (GameData.PlayerLevel < (int)GlobalConst.UnlockLevel.CORTEGE_ADVANCE)
        {
            string tip = string.Format(StrDict.GetStr("activity_less_level"), (int)GlobalConst.UnlockLevel.CORTEGE_ADVANCE);
            CommonUtil.DisplayHint(tip);
            return;
        }
        CortegeProperty cortege = GameData.cortegeList[id];
        int curAdvanceLevel = cortege.AdvanceLevel;
        CortegeConfig config = CortegeProperty.GetCortegeConfig(cortege.typeID);
        // The cap is indexed by quality minus one: quality 2 uses element 1 of
        // cortege_max_advance_number.
        int maxAdvanceLevel = Convert.ToInt32(JSONConfigManager.GetArrayConfigData("cortege_max_advance_number")[config.quality - 1]);
        if (curAdvanceLevel >= maxAdvanceLevel)
        {
            CommonUtil.DisplayHint("max_cortege_upgrade");
            return;
        }
        var rootPanel = root.AddPrefab("UIPanel/HeroUI/HERO_jinjieRootPanel_fixed");
        // The fields set here are read by Start, which Unity runs later, before the component's
        // first frame, so they are in place when the panel is built.
        JinjieUIHandle handle = rootPanel.gameObject.AddComponent<JinjieUIHandle>();
        handle.ID = id;
        handle.callback = cb;
        handle.cortegeData = cortege;
        handle.cortegeConfig = config;
        handle.parentModel = parentModel;
        isJinjieActive = true;
    }

    #region handlers

    public delegate void Callback();

    public void JinjieConfirm(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        // In the JINJIE_SQUARE tutorial state the click only reports ADVANCE_CONFIRM for the role
        // cortege and sends no advance request.
        if (Tutorial.GetInstance().GetStateIndex() == (int) Tutorial.FlowChart.JINJIE_SQUARE)
        {
            Tutorial.GetInstance().SendStateComplete((int) Tutorial.FlowChart.ADVANCE_CONFIRM, GameData.RoleCortegeId, string.Empty);
            return;
        }
        if (!jinjieUsable)
        {
            // A silver shortage opens the buy-silver message box; any other tip is shown as a
            // hint.
            if (notUsableTip.Equals(StrDict.GetStr("notenoughsilver")))
            {
                MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
                MessageBoxUIHandle.ShowMessageBox(
                    "go_to_buy_sliver", "tip_title");
            }
            else
            {
                CommonUtil.DisplayHint(notUsableTip);
            }
            return;
        }

        if (!jinjieAvailable)
        {
            return;
        }

        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg["cortege_id"] = ID;
        // Sends the level being advanced from, matching the need row used for the checks.
        sendMsg["cur_advance_level"] = cortegeData.AdvanceLevel;
        Network.SendCommonMsg(eMsgEventID.eMsgReqGetCortegeAdvanced, sendMsg);
        jinjieAvailable = false;
        // Shows the wait overlay with 20 as its argument; ReceiveResult stops it.
        WaitUIHandle.Start(20);
    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        close();
    }

    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag holds the item type set in Start on tokenPanel or otherPanel.
        int id = (int)control.Tag;
        CommonUtil.ShowInfo(GlobalConst.ObjectType.ITEM, id);
    }

    #endregion
}
