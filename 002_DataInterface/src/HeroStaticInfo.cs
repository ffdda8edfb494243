/*
 * Shows a read-only info card for a cortege type: portrait, quality, category, base stats, skills,
 * fate bonuses, talents and biography text. ShowCortegeInfo attaches this component to a mask
 * panel and calls Init. Init looks up the child controls, wires the close button and three tab
 * buttons, fills every panel from CortegeProperty config and JSON tables, then opens the fate tab.
 * Switch uses each tab button's Tag to show one sub-panel at a time, and OnDestroy removes the
 * click handlers. The fate table is loaded once and kept in a static field.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class HeroStaticInfo : MonoBehaviour {
    /// <summary>
    /// Cortege type id set by Init and used as the key for every config lookup.
    /// </summary>
    int typeID;
    dfControl mainPanel;
    dfControl subPanel;
    dfControl closeBtn;
    dfControl skillPanel;
    dfControl fatePanel;
    dfControl talentPanel;
    dfButton fateBtn;
    dfButton talentBtn;
    dfButton skillBtn;

    /// <summary>
    /// Indexed by quality-1, like categoryToSprite, so quality has to be at least 1. Rarity colours
    /// exist only for qualities 1 to 3; higher qualities use the last colour.
    /// </summary>
    private static readonly string[] rgbToStr = {"#EE00A6", "#A57D00", "#005DC7"};

    /// <summary>
    /// Indexed by quality minus one, so quality 1 maps to the first sprite.
    /// </summary>
    private static readonly string[] categoryToSprite = {"jia","yi","bing","ding"}; // 武将品质

    // 缘分列表
    static JObject fateList = null;

    void Init(int type) {
        typeID = type;
        mainPanel = this.gameObject.GetComponent<dfControl>().Find("MainnPanel");
        subPanel = this.gameObject.GetComponent<dfControl>().Find("SubPanel");
        closeBtn = this.gameObject.GetComponent<dfControl>().Find("CloseButton");
        fateBtn = this.gameObject.GetComponent<dfControl>().Find("Btn1") as dfButton;
        talentBtn = this.gameObject.GetComponent<dfControl>().Find("Btn2") as dfButton;
        skillBtn = this.gameObject.GetComponent<dfControl>().Find("Btn3") as dfButton;
        // Tags 1 to 3 tell Switch which tab was clicked.
        fateBtn.Tag = 1;
        talentBtn.Tag = 2;
        skillBtn.Tag = 3;
        //----
        closeBtn.Click += Close;
        fateBtn.Click += Switch;
        talentBtn.Click += Switch;
        skillBtn.Click += Switch;
        //-------
        ShowProperty();
        ShowSkill();
        ShowFate();
        ShowTalent();
        ShowMemoirist();
        //------
        fatePanel.IsVisible = true;
        talentPanel.IsVisible = false;
        skillPanel.IsVisible = false;
        fateBtn.SetBackgroundSprite("button2_3char_pressed");
    }

	void OnDestroy() {
        closeBtn.Click -= Close;
        fateBtn.Click -= Switch;
        talentBtn.Click -= Switch;
        skillBtn.Click -= Switch;
	}

    /// <summary>
    /// Reads one column of the advance table for this cortege type at the given advance level.
    /// </summary>
    int GetAdvanceValue(int level, int type){
        return Convert.ToInt32(DataInterface.CortegeAdvanceValues.Instance.GetDataEx(typeID, level, type));
    }

    void ShowProperty() {
        dfControl content = mainPanel.Find("HERO_yingxiongInfoPanel");
        CortegeConfig config = CortegeProperty.GetCortegeConfig (typeID);

        dfSprite imgSprite = content.Find("HERO_yingxiongInfoPortrait") as dfSprite;
        CommonUtil.SetIcon (imgSprite, (int)eObjectType.CORTEGE, typeID, false);
        dfLabel nameLabel = content.Find("HERO_yingxiongInfoName") as dfLabel;
        nameLabel.Text = CommonUtil.GetObjectName ((int)eObjectType.CORTEGE, typeID);
        nameLabel.SetQualityColor (config.quality);
        dfSprite qualitySprite = content.Find("QualitySprite") as dfSprite; //  品质
        // Quality must be at least 1 for this array lookup.
        qualitySprite.SpriteName = categoryToSprite [config.quality - 1];
        dfLabel categoryLabel = content.Find("HERO_yingxiongInfoCategory") as dfLabel;
        categoryLabel.Text = CommonUtil.Strcat("cortege_category_{0}", config.category.ToString());
        dfSprite categorySprite = content.Find("CategorySprite") as dfSprite;
        categorySprite.SpriteName = CommonUtil.Strcat("lineup_{0}", config.category.ToString()); // 武将种类
        // 品质
        dfRichTextLabel rarityLabel = content.Find("HERO_yingxiongInfoRarity") as dfRichTextLabel;
        // With quality 4 the colour index is Min(3, 2) = 2, so the last colour is used.
        rarityLabel.Text = CommonUtil.Strcat(" <span style=\"color: {0};\">{1}{2}</span><br>",rgbToStr[Mathf.Min(config.quality - 1, rgbToStr.Length - 1)],StrDict.GetStr("rarity"),CortegeProperty.GetCortegeConfig(typeID).rarity);
        dfRichTextLabel statLeftLabel = content.Find("HERO_yingxiongInfoAttrLeft") as dfRichTextLabel;
        dfRichTextLabel statRightLabel = content.Find("HERO_yingxiongInfoAttrRight") as dfRichTextLabel;
        // The left column holds max HP and physical attack; the right column holds physical and
        // magic defence.
        string tmpstr = CommonUtil.Strcat("{0}: <span style=\"color: #C8C8C8;\">{1}</span><br>",StrDict.GetPropertyName((int)eObjectType.CORTEGE, (int)ePropertyName.MAX_HP), config.baseMaxHp);
        tmpstr = CommonUtil.Strcat("{0}{1}: <span style=\"color: #C8C8C8;\">{2}</span><br>",tmpstr,StrDict.GetPropertyName((int)eObjectType.CORTEGE, (int)ePropertyName.PHYSICAL_ATTACK),config.basePhysicalAttack);
        statLeftLabel.Text = tmpstr;
        tmpstr = CommonUtil.Strcat("{0}: <span style=\"color: #C8C8C8;\">{1}</span><br>",StrDict.GetPropertyName((int)eObjectType.CORTEGE, (int)ePropertyName.PHYSICAL_DEFENCE), config.basePhysicalDefence);
        tmpstr = CommonUtil.Strcat("{0}{1}: <span style=\"color: #C8C8C8;\">{2}</span><br>",tmpstr,StrDict.GetPropertyName((int)eObjectType.CORTEGE, (int)ePropertyName.MAGIC_DEFENCE),config.baseMagicDefence);
        statRightLabel.Text = tmpstr;
    }

    void ShowSkill() {

        skillPanel = subPanel.Find("HERO_skillPanel");
        dfLabel titleLabel = skillPanel.Find("TitleLabel") as dfLabel; // 标题：技能
        titleLabel.Text = StrDict.GetStr("jineng");
        CortegeConfig config = CortegeProperty.GetCortegeConfig(typeID);
        int skill0Id = config.talentSkillID; // 天赋技
        dfLabel name1Label = skillPanel.Find("SkillName1Label") as dfLabel; 
        name1Label.Text = CommonUtil.Strcat("{0}:", StrDict.GetSkillName(skill0Id));
        // Keeps the label's x and y but sets its z to 0; the same is done for each skill label
        // below.
        Vector3 skill1_1 = name1Label.RelativePosition;
        skill1_1.z = 0;
        name1Label.RelativePosition = skill1_1;
        dfLabel desc1Label = skillPanel.Find("SkillDesc1Label") as dfLabel; // 天赋技
        desc1Label.Text = StrDict.GetSkillDesc(skill0Id);
        Vector3 skillDesc1_1 = desc1Label.RelativePosition;
        skillDesc1_1.z = 0;
        desc1Label.RelativePosition = skillDesc1_1;
        //----------
        dfControl skillPanel2 = skillPanel.Find("Skill2Panel");
        dfControl skillPanel1 = skillPanel.Find("Skill1Panel");
        int skill1Id = config.awakeSkillID; // 武将技
        // An awakeSkillID of 0 means there is no second skill: its panel is hidden and the first
        // skill panel moves to a fixed spot.
        if (skill1Id != 0) {
            dfLabel name2Label = skillPanel.Find("SkillName2Label") as dfLabel; // 武将技
            name2Label.Text = CommonUtil.Strcat("{0}:", StrDict.GetSkillName(skill1Id));
            skill1_1 = name2Label.RelativePosition;
            skill1_1.z = 0;
            name2Label.RelativePosition = skill1_1;
            dfLabel desc2Label = skillPanel.Find("SkillDesc2Label") as dfLabel; // 武将技
            desc2Label.Text = StrDict.GetSkillDesc(skill1Id);
            skillDesc1_1 = desc2Label.RelativePosition;
            skillDesc1_1.z = 0;
            desc2Label.RelativePosition = skillDesc1_1;
        }
        else {
            skillPanel2.IsVisible = false;
            skillPanel1.RelativePosition = new Vector2(25.0f, 66.0f);
        }
    }

    void ShowFate() {
        fatePanel = subPanel.Find("HERO_yuanfenPanel");
        dfLabel titleLabel = fatePanel.Find("TitleLabel") as dfLabel; // 标题：缘分
        titleLabel.Text = StrDict.GetStr("yuanfen");
        // ------
        if (fateList == null) {
            // Loaded on first use and then reused by every later card.
            fateList = JSONConfigManager.GetConfigData("fate_list");
        }
        // Fates are keyed first by cortege type, then by fate type, and friends fates are listed
        // before union fates.
        JObject tempFateList0 = fateList[typeID.ToString()][((int)eFateType.FRIENDS).ToString()] as JObject;
        JObject tempFateList1 = fateList[typeID.ToString()][((int)eFateType.UNION).ToString()] as JObject;
        string strContent = "<p>";
        foreach (KeyValuePair<string, JToken> fl in tempFateList0) {
            // Each fate key builds the string keys for its name and description.
            string fullFateName = CommonUtil.Strcat("FATE_NAME_{0}", fl.Key);
            string fullFateDesc = CommonUtil.Strcat("FATE_DESC_{0}", fl.Key);
            strContent = CommonUtil.Strcat("{0}<span style=\"color: #AEFF00;\">{1}:</span>{2}<br>", strContent, StrDict.GetStr(fullFateName), StrDict.GetStr(fullFateDesc));
        }
        foreach (KeyValuePair<string, JToken> fl in tempFateList1) {
            string fullFateName = CommonUtil.Strcat("FATE_NAME_{0}", fl.Key);
            string fullFateDesc = CommonUtil.Strcat("FATE_DESC_{0}", fl.Key);
            strContent = CommonUtil.Strcat("{0}<span style=\"color: #AEFF00;\">{1}:</span>{2}<br>", strContent, StrDict.GetStr(fullFateName), StrDict.GetStr(fullFateDesc));
        }
        strContent = CommonUtil.Strcat("{0}</p>", strContent);
        dfRichTextLabel content = fatePanel.Find("HERO_yuanfenstring") as dfRichTextLabel;
        content.Text = strContent;

    }

    void ShowTalent() {
        talentPanel = subPanel.Find("HERO_tianfuPanel");// 1Label 标题：天赋，2String 内容
        dfLabel titleLabel = talentPanel.Find("TitleLabel") as dfLabel;
        titleLabel.Text = StrDict.GetStr("tianfu");
        // ------
        CortegeConfig config = CortegeProperty.GetCortegeConfig(typeID);
        JArray data = JSONConfigManager.GetArrayConfigData("cortege_max_advance_number");
        // cortege_max_advance_number is indexed by quality minus one and gives the number of
        // advance levels to list.
        int advanceCount = Convert.ToInt32(data[(int)(config.quality - 1)]);
        //------
        string strContent = "<p>";
        // Levels run from 1 to advanceCount, and a talent id of 0 means that level has no talent;
        // for example, a count of 5 with level 2 at 0 lists four talents.
        for (int i = 1; i <= advanceCount; i++) {
            int talentId = GetAdvanceValue(i, (int)eCortegeDataIndex.ADVANCE_ABILITY_LV1);
            if (talentId == 0)
                continue;

            string tName = StrDict.GetTalentName(talentId);
            string tDesc = StrDict.GetTalentDesc(talentId);

            strContent = CommonUtil.Strcat("{0}<span style=\"color: #AEFF00;\">{1}:</span>{2}<br>",strContent,tName,tDesc);
        }

        strContent = CommonUtil.Strcat("{0}</p>",strContent);

        dfRichTextLabel content = talentPanel.Find("HERO_tianfustring") as dfRichTextLabel;
        content.Text = strContent;
    }

    void ShowMemoirist() {
        dfControl content = mainPanel.Find("HERO_introductionPanel"); // 典籍
        dfRichTextLabel memoirist = content.Find("HERO_zhuanjistring") as dfRichTextLabel;
        string strMemoirist = StrDict.GetStr(CommonUtil.Strcat("CORTEGE_MEMOIRIST_{0}",typeID));
        // The preserved spaces indent the first line of the text.
        memoirist.Text = CommonUtil.Strcat("<p><span whiteSpaceCollapse=\"preserve\" >      </span>{0}</p>",strMemoirist);
    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent) {
        // Destroying the GameObject runs OnDestroy, which removes the click handlers.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Hides all panels and resets every button sprite first, then shows the one matching the tag;
    /// a tag other than 1 to 3 leaves them all hidden.
    /// </summary>
    public void Switch(dfControl control, dfMouseEventArgs mouseEvent) {
        int tag = (int)(control.Tag);
        fatePanel.IsVisible = false;
        talentPanel.IsVisible = false;
        skillPanel.IsVisible = false;

        fateBtn.SetBackgroundSprite("button2_3char");
        talentBtn.SetBackgroundSprite("button2_3char");
        skillBtn.SetBackgroundSprite("button2_3char");
        switch (tag) {
            case 1:
                fatePanel.IsVisible = true;
                fateBtn.SetBackgroundSprite("button2_3char_pressed");
                break;
            case 2:
                talentPanel.IsVisible = true;
                talentBtn.SetBackgroundSprite("button2_3char_pressed");
                break;
            case 3:
                skillPanel.IsVisible = true;
                skillBtn.SetBackgroundSprite("button2_3char_pressed");
                break;
        }
    }

    public static void ShowCortegeInfo(int typeID){
        // The component is added to the mask panel found at this fixed path and initialised with
        // the type id.
        dfControl maskPanel = CommonUtil.GetDfControl("UIPanel/HeroUI/HeroStaticInfoUI/MaskPanel");
        GameObject maskGo = maskPanel.gameObject;
        HeroStaticInfo heroInfo = maskGo.AddComponent<HeroStaticInfo>();
        heroInfo.Init(typeID);
    }
}
