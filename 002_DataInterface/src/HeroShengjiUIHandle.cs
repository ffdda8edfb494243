/*
 * Shows a skill level-up panel for a cortege skill, checks whether the next level is allowed and
 * affordable, and asks the server to raise it. Create instantiates the panel prefab, attaches this
 * handler and passes it the skill data, the optional cortege levels and a close callback. Unity
 * then runs Start, which finds the child controls, loads the skill config tables and calls
 * UpdateUI. UpdateUI computes effect values, the requirement and the silver cost, and stores
 * availableFlag, reachedTopLevel, unavailablTip and expenseYinliangNumber, which ShengJi reads on
 * confirm. The server reply reaches DealWithEnhanceSkill, which raises the stored level and
 * refreshes the panel, while the static showFlag keeps Create from opening a second panel until
 * OnDestroy clears it.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Passed to Create and run when the panel is closed, either by an exit path or by Close.
/// </summary>
public delegate void HeroShengJiCallback(); 
public class HeroShengJiUIHandle:MonoBehaviour {
    /// <summary>
    /// Set by Create and cleared by OnDestroy; while it is true, Create returns without opening
    /// anything.
    /// </summary>
    public static bool showFlag = false;
    /// <summary>
    /// In this class it is written only by DelayFun3, two seconds after a successful level-up.
    /// </summary>
    public static bool levelUpAvailable = true;
    /// <summary>
    /// Recomputed at the start of every UpdateUI call and read by ShengJi; being static, it is
    /// shared by all instances.
    /// </summary>
    public static bool availableFlag = true;
    
    private GameObject shengjiRoot = null;
    private dfControl shengjiRootControl = null;
    private dfControl shengjiPanel = null;
    private dfLabel skillName;
    private dfSprite skillIcon;
    private dfSprite skillCategory;
    private dfLabel skillLevel;
    private dfLabel skillRequirement;
    private dfLabel skillDesc;
    private dfRichTextLabel contentLeft;
    private dfRichTextLabel contentRight;
    private dfRichTextLabel contentRight2;
    private dfRichTextLabel contentMid;
    private dfControl confirmButtonControl;
    private dfControl expensePanelControl;
    private dfLabel expenseYinliang;
    private dfLabel expenseYinliangTitle;
    private dfSprite expenseYinliangIcon;
    private dfControl HERO_shengjiExit;
    /// <summary>
    /// Filled in Start with Arrow0 and Arrow1; UpdateUI shows one arrow per effect entry by index
    /// and hides them all at the top level.
    /// </summary>
    private List<dfControl> Arrow = new List<dfControl>();

    /// <summary>
    /// True from Create until Close, and exposed through getShengjiActive.
    /// </summary>
    private static bool isShengjiActive=false;

    public struct UpgradeLimit {
        public int type; // 1 - cortegeAdvanceLevel, 2 - cortegeLevel
		public int value;
        public UpgradeLimit(int t, int v) {
            type = t;
            value = v;
        }
    }
	
	/// <summary>
	/// String key chosen by UpdateUI for the current blocking reason, which ShengJi shows through
	/// CommonUtil.DisplayHint.
	/// </summary>
	private string unavailablTip = string.Empty;
    
    /// <summary>
    /// Requirement for ordinary skills, indexed by the current skill level: at level 2 the entry
    /// (1,1) needs cortegeAdvanceLevel of at least 1, and at level 9 the entry (2,75) needs
    /// cortegeLevel of at least 75. Its 11 entries cover levels 0 to 10.
    /// </summary>
    public static readonly UpgradeLimit[] limitList = {new UpgradeLimit(1,0), new UpgradeLimit(1,0),
         new UpgradeLimit(1,1), new UpgradeLimit(1,2), new UpgradeLimit(1,3), 
         new UpgradeLimit(1,5), new UpgradeLimit(1,6), new UpgradeLimit(1,7), new UpgradeLimit(1,8), 
	     new UpgradeLimit(2,75), new UpgradeLimit(2,85),
    };

    /// <summary>
    /// 技能信息，cortege_id，skill_id技能id，skill_level技能等级
    /// </summary>
    private Dictionary<string, object> skillShengjiData;
    /// <summary>
    /// Both stay 0 when Create gets no CortegeProperty, so any nonzero requirement in limitList
    /// then fails.
    /// </summary>
    private int cortegeAdvanceLevel;
    private int cortegeLevel;

	
    private JObject skillBase; // 技能信息
    private JArray skillProtogenic; //炼化消耗
    private JArray skillLearned; //领悟消耗
    private JObject skillLearnedRole; //领悟消耗——武将
    private JArray levelLimit; // 含可领悟等级限制
    /// <summary>
    /// Cost of the next level, set by UpdateUI and compared against the role's silver by ShengJi
    /// before the request is sent.
    /// </summary>
    private int expenseYinliangNumber; //消耗银两数量
    private HeroShengJiCallback callback;
  
    /// <summary>
    /// When set, the confirm button only closes the panel.
    /// </summary>
    private bool reachedTopLevel;   

    /// <summary>
    /// Built by UpdateUI as one line of effect name plus growth per effect, and shown by DelayFun2
    /// after a successful level-up.
    /// </summary>
    private string hintContent;


    /// <summary>
    /// 创建技能升级面板
    /// </summary>
    public static void Create(GameObject root, Dictionary<string,object> info, HeroShengJiCallback cb, CortegeProperty cp = null)
    {
        // While showFlag is set, Create opens nothing and the new callback is dropped.
        if (showFlag)
        {
            return;
        }
        dfControl rootObj = root.GetComponent<dfControl>();
        // The prefab is added at the root's origin, and the handler's fields are filled before
        // Unity calls Start, so Start can rely on shengjiRootControl and skillShengjiData.
        dfControl shengjiRoot = rootObj.AddPrefabWithPosition("UIPanel/HeroUI/HERO_shengjiRootPanel", new Vector3(0f, 0f, 0f));
        shengjiRoot.AddComponent<HeroShengJiUIHandle>();
        shengjiRoot.gameObject.GetComponent<HeroShengJiUIHandle>().shengjiRoot = shengjiRoot.gameObject;
        shengjiRoot.gameObject.GetComponent<HeroShengJiUIHandle>().shengjiRootControl = shengjiRoot;
        showFlag = true;
        shengjiRoot.gameObject.GetComponent<HeroShengJiUIHandle>().callback = cb;

        shengjiRoot.gameObject.GetComponent<HeroShengJiUIHandle>().skillShengjiData = info;
        // Without a CortegeProperty, both cortege levels keep their default of 0.
        if (cp != null)
        {
            shengjiRoot.gameObject.GetComponent<HeroShengJiUIHandle>().cortegeAdvanceLevel = cp.AdvanceLevel;
            shengjiRoot.gameObject.GetComponent<HeroShengJiUIHandle>().cortegeLevel = cp.Level;
        }

        isShengjiActive = true;
    }


    // Use this for initialization
    void Start() {
        // Paired with popBlockOff in OnDestroy.
        FightPower.popBlockOn();
        // Server replies arrive in DealWithEnhanceSkill until OnDestroy unregisters it.
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_COMMON, DealWithEnhanceSkill);
        shengjiPanel = shengjiRootControl.Find("HERO_shengjiPanel");
        skillCategory = shengjiRootControl.Find("HERO_shengjiRankIcon").GetComponent<dfSprite>();
        skillName = shengjiRootControl.Find("HERO_shengjiName").GetComponent<dfLabel>();
        skillIcon = shengjiRootControl.Find("HERO_shengjiIcon").GetComponent<dfSprite>();
        skillLevel = shengjiRootControl.Find("HERO_shengjiLv").GetComponent<dfLabel>();
        skillRequirement = shengjiRootControl.Find("HERO_shengjiRequirement").GetComponent<dfLabel>();
        skillDesc = shengjiRootControl.Find("HERO_shengjiDesc").GetComponent<dfLabel>();
        contentLeft = shengjiRootControl.Find("HERO_shengjiContentLeft").GetComponent<dfRichTextLabel>();
        contentRight = shengjiRootControl.Find("HERO_shengjiContentRight").GetComponent<dfRichTextLabel>();
        contentRight2 = shengjiRootControl.Find("HERO_shengjiContentRight2").GetComponent<dfRichTextLabel>();
        Arrow.Add(shengjiRootControl.Find("Arrow0"));
        Arrow.Add(shengjiRootControl.Find("Arrow1"));
        confirmButtonControl = shengjiRootControl.Find("HERO_shengjiButton");
        expensePanelControl = shengjiRootControl.Find("HERO_shengjiExpensePanel");
        expenseYinliang = shengjiRootControl.Find("HERO_shengjiExpenseYinliang").GetComponent<dfLabel>();
        expenseYinliangTitle = shengjiRootControl.Find("HERO_shengjiExpenseYinliangTitle").GetComponent<dfLabel>();
        expenseYinliangIcon = shengjiRootControl.Find("HERO_shengjiExpenseYinliangIcon").GetComponent<dfSprite>();
        HERO_shengjiExit = shengjiRootControl.Find("HERO_shengjiExit");

        // Both buttons share one handler, which tells them apart by control name.
        HERO_shengjiExit.Click += BtnClickHandle;
        confirmButtonControl.Click += BtnClickHandle;

        //----------initiate static data---------
        skillBase = JSONConfigManager.GetConfigData("skill_base");
        // The cost tables must be loaded before UpdateUI, which indexes them by skill level and
        // skill id.
        skillProtogenic = JSONConfigManager.GetArrayConfigData("skill_enhance_cost_protogenic");
        skillLearned = JSONConfigManager.GetArrayConfigData("skill_enhance_cost_learned");
        skillLearnedRole = JSONConfigManager.GetConfigData("skill_enhance_cost_learned_role");
        //-----------------------------------------
        UpdateUI();

        // Tutorial step 24 is given the confirm button.
        Tutorial.GetInstance().ProcessTutorial(24, null, null, new dfControl[]{confirmButtonControl});
    }

    /// <summary>
    /// Rebuilds every label from skillShengjiData and the config tables and resets availableFlag
    /// first, so it can run again after the level changes.
    /// </summary>
    void UpdateUI() {
        int skillId = Convert.ToInt32(skillShengjiData["skill_id"]);
        int skillLv = Convert.ToInt32(skillShengjiData["skill_level"]);

        skillName.Text = StrDict.GetSkillName(skillId);
        CommonUtil.SetSkillIcon(skillIcon, skillId);

        // The skill_base entry is read by position: index 1 is the cost type, 4 the maximum level,
        // 5 the category sprite number, 9 the per-level player-level limits and 10 the effect
        // list.
        JArray skillConfig = (JArray)skillBase[skillId.ToString()];
        int cost_type = Convert.ToInt32(skillConfig[1]);
        JArray effect_list = (JArray)skillConfig[10];// 2017-10-11修改用于兼容加多条属性
        levelLimit = (JArray)skillConfig[9];
        string desc = string.Empty;
        string desc2 = string.Empty;
        string desc3 = string.Empty;
        hintContent = string.Empty; // 浮动提示内容

        availableFlag = true; // 判断是否可以升级

        // 40000以上为特殊技能
        if (skillId > 40000)
        {
            // Only skills with an id above 40000 get a category sprite, named from index 5.
            string categorySprite = CommonUtil.Strcat("skillicon{0}", Convert.ToInt32(skillConfig[5]));
            skillCategory.SpriteName = categorySprite;
        }
        skillLevel.Text = CommonUtil.Strcat("Lv.{0}/{1}", skillLv, Convert.ToInt32(skillConfig[4]));
        // With a single effect, each column starts with a blank line, so the one value sits on the
        // second row.
        if(effect_list.Count == 1)
        {
            desc = " <br>";
            desc2 = " <br>";
            desc3 = " <br>";
        }
        // Each value is growth times level plus base: with var2 at 5, var3 at 20 and level 3, the
        // current column shows 35, the next-level column shows 40, and the hint line adds +5.
        for(int i = 0; i < effect_list.Count; i++)
        {
            int effectDescId = Convert.ToInt32(effect_list[i]["var1"]);
            int growthPerLevel = Convert.ToInt32(effect_list[i]["var2"]);
            int baseValue = Convert.ToInt32(effect_list[i]["var3"]);
            Arrow[i].IsVisible = true;
            desc = CommonUtil.Strcat("{0}{1}<br>", desc, StrDict.GetStr("skill_effect_desc_" + effectDescId));
            desc2 = CommonUtil.Strcat("{0}{1}<br>", desc2, growthPerLevel * skillLv + baseValue);
            desc3 = CommonUtil.Strcat("{0}{1}<br>", desc3, growthPerLevel * (skillLv + 1) + baseValue);
            hintContent = CommonUtil.Strcat("{0}{1}+{2}\n", hintContent, StrDict.GetStr("skill_effect_desc_" + effectDescId), growthPerLevel);
        }
        contentLeft.Text = desc;

        // The top is reached at whichever is smaller, the length of the level-limit list or the
        // configured maximum; for example, 8 limits and a maximum of 10 stop at level 8.
        if (skillLv >= levelLimit.Count || skillLv >= Convert.ToInt32(skillConfig[4]))
        {
            availableFlag = false;
            reachedTopLevel = true;
            unavailablTip = "jinengshengji_tip";
            (confirmButtonControl as dfButton).Text = "confirm";
        }
        else
        {
            // The next-level value columns are filled only below the top level.
            reachedTopLevel = false;
            contentRight.Text = desc2;
            contentRight2.Text = desc3;
        }

        skillDesc.Text = StrDict.GetSkillDesc(skillId);
        // At the top level the requirement line shows the max-level tip, and all value columns and
        // arrows are hidden.
        if (reachedTopLevel)
        {
            skillRequirement.Text = StrDict.GetStr("jinengshengji_tip");
            skillRequirement.Color = Color.red;
            contentLeft.IsVisible = false;
            contentRight.IsVisible = false;
            contentRight2.IsVisible = false;
            for (int i = 0; i < Arrow.Count; i++)
            {
                Arrow[i].IsVisible = false;
            }
        } 
        else if (skillId > 40000) 
        {
            // 特殊技能
            if (skillLv < levelLimit.Count && (int)levelLimit[skillLv] > GameData.PlayerLevel)
            {
                // Special skills need a player level of at least levelLimit[skillLv]; with
                // levelLimit[3] at 30 and player level 25, the upgrade is blocked.
                availableFlag = false;
                unavailablTip = "jinengshengji_tip2";
                skillRequirement.Color = Color.red;
            }
            else 
            {
                skillRequirement.Color = new Color(0.7921569f, 0.654902f, 0.5686275f, 1f);
            }
            // The required player level is shown whether or not it is met.
            skillRequirement.Text = CommonUtil.Strcat(StrDict.GetStr("jinengshengji_tip1"), (int)levelLimit[skillLv]);
        }
        else 
        {
            // Ordinary skills take their requirement from limitList by current level instead of
            // from the config.
            UpgradeLimit lm = limitList[skillLv];
            if (lm.type == 1) 
            {
                skillRequirement.Text = CommonUtil.Strcat(StrDict.GetStr("jinengshengji_tip3"), lm.value);
                // A requirement value of 0 replaces the text with nothing.
                if (lm.value == 0) {
                    skillRequirement.Text = string.Empty;
                }
                if (cortegeAdvanceLevel < lm.value)
                {
                    availableFlag = false;
                    unavailablTip = "jinengshengji_tip4";
                }
            }
            else if (lm.type == 2) 
            {
                skillRequirement.Text = CommonUtil.Strcat(StrDict.GetStr("jinengshengji_tip1"), lm.value);
                if (cortegeLevel < lm.value)
                {
                    availableFlag = false;
                    unavailablTip = "jinengshengji_tip2";
                }
            } 
        }
        // The final colour follows availableFlag alone and overrides the colours set in the
        // branches above.
        if (availableFlag) 
        {
            skillRequirement.Color = new Color(0.7921569f, 0.654902f, 0.5686275f, 1f);
        } 
        else
        {
            skillRequirement.Color = Color.red;
        }

        // 更新消耗
        if (skillLv >= levelLimit.Count || skillLv >= Convert.ToInt32(skillConfig[4]))
        {
            expenseYinliang.IsVisible = false;
            expenseYinliangTitle.IsVisible = false;
            expenseYinliangIcon.IsVisible = false;
        }
        else
        {
            // Cost types 2 and 3 read their arrays at level minus one, so level 1 uses the first
            // entry; types 4 and 5 both read the per-skill table keyed by skill id and then
            // current level.
            if (cost_type == 2)
            {
                expenseYinliangNumber = Convert.ToInt32(skillProtogenic[skillLv-1]["silver_coin"]);
            }
            else if (cost_type == 3)
            {
                expenseYinliangNumber = Convert.ToInt32(skillLearned[skillLv - 1]["silver_coin"]);
            }
            else if (cost_type==4)
            {
                expenseYinliangNumber = Convert.ToInt32(skillLearnedRole[skillId.ToString()][skillLv.ToString()]["silver_coin"]);
            }
            else if (cost_type == 5) // 领悟-活动 需求使用领悟-武将数据
            {
                expenseYinliangNumber = Convert.ToInt32(skillLearnedRole[skillId.ToString()][skillLv.ToString()]["silver_coin"]);
            }

            // Shown as cost/owned silver; it turns red when role property 7 is below the cost.
            expenseYinliang.Text = expenseYinliangNumber.ToString() + "/" + GameData.roleProperty.SilverCoin.ToString();
            if (GameData.GetRoleProperty(7) < expenseYinliangNumber)
            {
                expenseYinliang.Color = Color.red;
            }
            else
            {
                expenseYinliang.Color = new Color(0.7921569f, 0.654902f, 0.5686275f, 1f);
            }
        }

    }

    public void BtnClickHandle(dfControl control, dfMouseEventArgs args)
    {        
        // While the tutorial is at state 9, any click only reports state 28 complete and does
        // nothing else.
        if (Tutorial.GetInstance().GetStateIndex() == 9){
            Tutorial.GetInstance().SendStateComplete(28, 1, " ");
            return;
        }     
        if(control.name.Equals ("HERO_shengjiExit")){
            // The callback is cleared after use, so Close does not run it a second time.
            if (callback != null) { callback(); callback = null; }
            Close();
        } 
        else if(control.name.Equals("HERO_shengjiButton")) {
            ShengJi();
        }
    }


    /// <summary>
    /// Spawns the level-up effect under the panel root after the delay, unless the root reference
    /// has been cleared.
    /// </summary>
    IEnumerator DelayFun1(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (shengjiRoot != null)
        {
            GameObject effect = CommonUtil.GetGo("Effect/_UIEffects/UI_Boost_4-3");
            shengjiRoot.AddChild(effect);
            effect.SetLocalPosition(0,-0.25f,0);
        }
    }

    /// <summary>
    /// Adds a hint label showing hintContent at a fixed position on the panel.
    /// </summary>
    IEnumerator DelayFun2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (shengjiRootControl != null)
        {
            dfControl hint=shengjiRootControl.AddPrefab ("UIPanel/HeroUI/HERO_shengjiHint2");
            hint.RelativePosition = new Vector2 (522f, 290f);
            hint.GetComponent<dfLabel>().Text = hintContent;
        }
    }

    /// <summary>
    /// Sets levelUpAvailable back to true once the delay ends.
    /// </summary>
    IEnumerator DelayFun3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        levelUpAvailable = true;
    }

    /// <summary>
    /// Checks run in order: the top level closes the panel, a blocked requirement shows
    /// unavailablTip, too little silver offers the buy-silver box, and only then is the request
    /// sent. The level changes only when the reply comes back.
    /// </summary>
    private void ShengJi()
    {
        if (reachedTopLevel) {
            if (callback != null) { callback(); callback = null; }
            Close();
            return;
        }

        if (!availableFlag) {
            CommonUtil.DisplayHint(unavailablTip);
            return;
        }

        if (GameData.roleProperty.SilverCoin < expenseYinliangNumber)
        {
            // Pressing OK in the message box opens the silver purchase UI.
            MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox("go_to_buy_sliver", "tip_title", string.Empty, string.Empty, 2, 1, 0, string.Empty, 0);
            return;
        }

        Dictionary<string, object> msg = new Dictionary<string, object>() {
            { "cortege_id", skillShengjiData["cortege_id"] },
            { "skill_id", skillShengjiData["skill_id"] }
        };
        Network.SendCommonMsg(eMsgEventID.SkillEnhance, msg);
    }

    /// <summary>
    /// The callback is invoked here unless an exit path already invoked and cleared it.
    /// </summary>
    void Close()
    {
        // Destroying the root triggers OnDestroy, which unregisters the reply handler and clears
        // showFlag.
        Destroy(shengjiRoot);
        if(callback!=null){callback();}

        isShengjiActive = false;
    }

    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_COMMON, DealWithEnhanceSkill);
        HERO_shengjiExit.Click -= BtnClickHandle;
        shengjiRoot = null;
        // Lets Create open a new panel again.
        showFlag = false;
        FightPower.popBlockOff();
    }

    /// <summary>
    /// Handles the SkillEnhance reply: a response_type of 0 is success, which raises the stored
    /// level by one, refreshes the panel for the next level, and schedules the effect at 0.3 s, the
    /// hint at 1.3 s and levelUpAvailable at 2 s.
    /// </summary>
    public void DealWithEnhanceSkill(Dictionary<string, object> msg)
    {
        Print.P(msg);
        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == 0)
        {
            // 升级成功 更新技能数据
            skillShengjiData["skill_level"] = Convert.ToInt32(skillShengjiData["skill_level"]) + 1;
            UpdateUI();
            StartCoroutine(DelayFun1(0.3f));
            StartCoroutine(DelayFun2(1.3f));
            StartCoroutine(DelayFun3(2.0f));
        }
        // Whatever the result, if the panel still exists, tutorial step 25 is given the exit
        // button and an action that closes the panel.
        if (shengjiRoot != null)
        {
            Tutorial.CallbackFunc[] actions = new Tutorial.CallbackFunc[1];
            actions[0] = delegate(int _attr) { Close(); };
            Tutorial.GetInstance().ProcessTutorial(25, actions, null, new dfControl[] { HERO_shengjiExit });
        }
        QuestUIHandle.PopComplete();
    }



    public static bool getShengjiActive()
    {
        return isShengjiActive;
    }
}
