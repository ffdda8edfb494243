/*
 * Builds and runs a detail screen for one cortege. A static CreateHeroUI overload creates the
 * view, attaches this component to each "RootPanel" child and calls Init. Init finds the named
 * controls, fills the fate rows, wires click and drag handlers, calls Refresh to write stats,
 * skills and talents, arranges three panels on a rotating carrier and spawns a 3D model.
 * rotateStatus (1 to 3) names the front panel; arrow clicks change it through Rotate, and
 * horizontal drags, tracked by the rotateUpdate coroutine, change it through dragEnd. Sub-screens
 * opened from the buttons hide the model shadow and call back into Reappear or Refresh, and
 * OnDestroy detaches every handler before invoking the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;

public class HeroUIHandle : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Identifier handed to the Jinjie and Qianghua sub-screens. The id overload of CreateHeroUI
    /// uses it to look up cortegeProperty in GameData.cortegeList.
    /// </summary>
    private long id;

    /// <summary>
    /// Invoked from OnDestroy after all handlers are detached; left null if the caller passes no
    /// callback.
    /// </summary>
    private HeroUIHandle.Callback callback;

    private CortegeProperty cortegeProperty;

    /// <summary>
    /// Set to true only by the CreateHeroUI overload with foreign set. It hides the upgrade and
    /// build buttons, skips FateInfo.SetDefaultData, drops the "/player level" suffix and shows
    /// foreignName as the role name.
    /// </summary>
    private bool hideAllBtn;

    /// <summary>
    /// True when EquipOrder is 1. It switches Refresh from the normal two-skill layout to the three
    /// major-skill layout, hides the qianghua button and skips the hot-dot tips.
    /// </summary>
    private bool isRole;

    /// <summary>
    /// Property keys shown in the shuxing stat column, in display order. A key is shown only if
    /// cortegeData contains it, and shown keys alternate between the left and right text.
    /// </summary>
    private readonly int[] statList = new int[]
    {
        111,
        112,
        113,
        115,
        131,
        132,
        133,
        134,
        137,
        138,
        139,
        140,
        141,
        142
    };

    /// <summary>
    /// Parallel to statList by index, with the same 14 entries. A true entry is printed with two
    /// decimals and a "%" suffix; a false entry is rounded to a whole number.
    /// </summary>
    private readonly bool[] statPercent = new bool[]
    {
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        true,
        true,
        true,
        true,
        false,
        true
    };

    /// <summary>
    /// Keys written into the info panel's left attribute label. Refresh reads them through the
    /// cortegeData indexer without a presence check.
    /// </summary>
    private readonly int[] leftStat = new int[]
    {
        111,
        112
    };

    /// <summary>
    /// Keys written into the info panel's right attribute label, formatted the same way as
    /// leftStat.
    /// </summary>
    private readonly int[] rightStat = new int[]
    {
        113,
        115
    };

    private dfControl heroPanel;

    private UnityEngine.Vector2 dragStartPos;

    /// <summary>
    /// Half the width of the shuxing panel, set in Init. It converts drag distance into degrees
    /// (one halfWidth equals 60 degrees) and scales the thresholds that decide between scrolling
    /// and rotating.
    /// </summary>
    private float halfWidth;

    /// <summary>
    /// Current drag angle in degrees, positive when the pointer has moved left of dragStartPos.
    /// dragEnd reads it to choose the panel to settle on.
    /// </summary>
    private float roll;

    private dfControl infoPanel;

    private dfControl shuxingPanel;

    private dfControl yuanfenPanel;

    private dfControl jinengPanel;

    private dfControl rotater;

    private dfTweenRotation rotaterTween;

    private dfControl jinengNormalPanel;

    private dfControl jinengMajorPanel;

    private dfLabel infoLevel;

    private dfLabel infoRarity;

    private dfRichTextLabel infoAttrLeft;

    private dfRichTextLabel infoAttrRight;

    private dfSprite infoPortrait;

    private dfLabel infoCategory;

    private dfSprite infoCategoryIcon;

    private dfLabel infoRank;

    private dfControl cortegeModel;

    private dfControl rankStar;

    private UnityEngine.Vector3 rankStarPos;

    /// <summary>
    /// Original size of the rank star strip. Refresh sets the strip's width to this width times
    /// AdvanceLevel.
    /// </summary>
    private UnityEngine.Vector2 rankStarSize;

    /// <summary>
    /// Set by Refresh when AdvanceLevel equals the configured maximum for the cortege's quality;
    /// Jinjie refuses to open while it is set.
    /// </summary>
    private bool reachMaxRank;

    /// <summary>
    /// Refresh indexes this by quality minus one, so quality must lie between 1 and 4.
    /// </summary>
    private readonly string[] categoryToSprite = new string[]
    {
        "jia",
        "yi",
        "bing",
        "ding"
    };

    private dfControl yuanfenScrollPanel;

    private float yuanfenX;

    private float yuanfenY;

    private dfControl closeBtn;

    private dfControl leftRotate;

    private dfControl rightRotate;

    private dfControl majorBuildBtn;

    private dfControl qianghuaBtn;

    private dfControl jinjieBtn;

    /// <summary>
    /// One-based index of the front panel. It indexes panelList, quaternion and contentWindowList
    /// after subtracting one.
    /// </summary>
    private int rotateStatus = 1;

    /// <summary>
    /// Drag state: -1 means no drag, 0 means pressed but undecided, 1 means vertical movement (left
    /// to the scroll panel), and 2 means horizontal rotation of the carrier.
    /// </summary>
    private int dragOngoing = -1;

    /// <summary>
    /// One-based Tag of the panel where the drag began. It picks which content window has scrolling
    /// turned off while rotating and back on after.
    /// </summary>
    private int dragPanelIndex = -1;

    /// <summary>
    /// Per-panel flags for panels that should be raised to z-order 2. rotateUpdate rebuilds the
    /// flags each tick from the roll angle.
    /// </summary>
    private bool[] visible = new bool[3];

    /// <summary>
    /// Carrier rotations for rotateStatus 1, 2 and 3: identity, +120 degrees about Y and -120
    /// degrees about Y. The y and w parts are the sine and cosine of half the angle, 0.866 and 0.5
    /// for 60 degrees.
    /// </summary>
    private readonly UnityEngine.Quaternion[] quaternion = new UnityEngine.Quaternion[]
    {
        new UnityEngine.Quaternion(0f, 0f, 0f, 1f),
        new UnityEngine.Quaternion(0f, 0.866025448f, 0f, 0.5f),
        new UnityEngine.Quaternion(0f, -0.866025448f, 0f, 0.5f)
    };

    /// <summary>
    /// Order is shuxing, yuanfen, jineng. Each panel's Tag is its index plus one, matching
    /// rotateStatus numbering.
    /// </summary>
    private dfControl[] panelList = new dfControl[3];

    private dfTweenFloat[] panelTween = new dfTweenFloat[3];

    /// <summary>
    /// Scroll windows of the three panels. Entry 2 is set to null when a normal skill column has no
    /// skill, so the drag code skips the scroll toggle for that panel.
    /// </summary>
    private dfControl[] contentWindowList = new dfControl[3];

    /// <summary>
    /// Each button's Tag holds its slot index (0 or 1), which Shengji reads to pick the talent or
    /// the awake skill.
    /// </summary>
    private dfControl[] shengjiBtn = new dfControl[2];

    /// <summary>
    /// Each button's Tag holds its slot index (0 to 2), which Shengji turns into the cortegeData
    /// key 65 + 2 × slot.
    /// </summary>
    private dfControl[] shengjiMajorBtn = new dfControl[3];

    private Newtonsoft.Json.Linq.JObject skillBase;

    private HeroModel heroModel;

    private UnityEngine.GameObject shadowObject;

    /// <summary>
    /// Set true by the CreateHeroUI overload that takes a CortegeProperty, and cleared by Close;
    /// getHeroUIActive exposes it.
    /// </summary>
    private static bool isHeroUIActive = false;

    /// <summary>
    /// Pointer position when the model was pressed. modelUpdate measures horizontal movement from
    /// this point.
    /// </summary>
    private UnityEngine.Vector2 modelPos;

    /// <summary>
    /// Model euler angles at press time. Each modelUpdate tick rotates from this base, so the turn
    /// does not build up across ticks.
    /// </summary>
    private UnityEngine.Vector3 modelRotate;

    /// <summary>
    /// Count of 0.03 s modelUpdate ticks since the press. A release before 10 ticks (about 0.3 s)
    /// counts as a tap.
    /// </summary>
    private int modelTouchTime;

    private string foreignName;

    /// <summary>
    /// Reads the advance-value table for this cortege's type id at the given advance level and
    /// column, and converts the result to int. Refresh calls it with column 9 and treats a nonzero
    /// result as a talent id.
    /// </summary>
    private int GetAdvanceValue(int level, int type)
    {
        return System.Convert.ToInt32(DataInterface.CortegeAdvanceValues.Instance.GetDataEx(this.cortegeProperty.typeID, level, type));
    }

    /// <summary>
    /// Requires cortegeProperty, id and hideAllBtn to be set first, and initRotationStatus to be
    /// between 1 and 3 because it indexes quaternion and panelList with it minus one. Refresh runs
    /// before the panel geometry is set, while rotateStatus still holds its initial value of 1.
    /// </summary>
    private void Init(int initRotationStatus)
    {
        this.heroPanel = base.gameObject.GetComponent<dfControl>().Find("HERO_RootPanel");
        if (this.cortegeProperty.EquipOrder == 1)
        {
            this.isRole = true;
        }
        else
        {
            this.isRole = false;
        }
        this.skillBase = JSONConfigManager.GetConfigData("skill_base");
        this.infoPanel = this.heroPanel.Find("HERO_yingxiongInfoPanel");
        this.rotater = this.heroPanel.Find("HERO_rotater");
        this.rotaterTween = this.rotater.GetComponent<dfTweenRotation>();
        this.shuxingPanel = this.rotater.Find("HERO_shuxingPanel");
        this.yuanfenPanel = this.rotater.Find("HERO_yuanfenPanel");
        this.jinengPanel = this.rotater.Find("HERO_jinengPanel");
        this.panelList[0] = this.shuxingPanel;
        this.panelList[1] = this.yuanfenPanel;
        this.panelList[2] = this.jinengPanel;
        for (int i = 0; i < 3; i++)
        {
            this.panelTween[i] = this.panelList[i].GetComponent<dfTweenFloat>();
        }
        this.jinengNormalPanel = this.jinengPanel.Find("HERO_jinengNormalPanel");
        this.jinengMajorPanel = this.jinengPanel.Find("HERO_jinengMajorPanel");
        this.infoLevel = (this.infoPanel.Find("HERO_yingxiongInfoLevel") as dfLabel);
        this.infoRarity = (this.infoPanel.Find("HERO_yingxiongInfoRarity") as dfLabel);
        this.infoAttrLeft = (this.infoPanel.Find("HERO_yingxiongInfoAttrLeft") as dfRichTextLabel);
        this.infoAttrRight = (this.infoPanel.Find("HERO_yingxiongInfoAttrRight") as dfRichTextLabel);
        this.infoPortrait = (this.infoPanel.Find("HERO_yingxiongInfoPortrait") as dfSprite);
        this.infoCategory = (this.infoPanel.Find("HERO_yingxiongInfoCategory") as dfLabel);
        this.infoCategoryIcon = (this.infoPanel.Find("HERO_yingxiongInfoCategoryIcon") as dfSprite);
        this.infoRank = (this.infoPanel.Find("HERO_yingxiongInfoRank") as dfLabel);
        this.cortegeModel = this.heroPanel.Find("HERO_yingxiongPortrait");
        this.rankStar = this.cortegeModel.Find("HERO_yingxiongRank");
        this.rankStarSize = this.rankStar.Size;
        this.yuanfenScrollPanel = this.yuanfenPanel.Find("HERO_yuanfenContentWindow");
        // Clears whatever the prefab holds in the fate window, so it contains only the columns
        // AddFate adds for this type id.
        this.yuanfenScrollPanel.RemoveAllControl();
        // The fate configuration is loaded before AllFateConfig is read below; SetDefaultData is
        // skipped when viewing a foreign hero.
        FateInfo.InitAllFateConfig();
        if (!this.hideAllBtn)
        {
            FateInfo.SetDefaultData();
        }
        List<FateInfo> fateList = FateInfo.AllFateConfig[this.cortegeProperty.typeID];
        for (int j = 0; j < fateList.Count; j++)
        {
            // Each fate's index becomes the string key for its name and description. IsActiveFate
            // decides, from the cortege's EquipOrder, whether the row is drawn as activated.
            this.AddFate(fateList[j].FateIndex.ToString(), fateList[j].ObjectType, fateList[j].ObjectList, FateInfo.IsActiveFate(fateList[j], this.cortegeProperty.EquipOrder));
        }
        this.qianghuaBtn = this.heroPanel.Find("HERO_qianghuaButton");
        this.jinjieBtn = this.heroPanel.Find("HERO_jinjieButton");
        // For a role only the qianghua button is hidden; the jinjie button keeps its prefab
        // visibility.
        if (this.isRole)
        {
            this.qianghuaBtn.IsVisible = false;
        }
        else
        {
            this.qianghuaBtn.IsVisible = true;
            this.jinjieBtn.IsVisible = true;
        }
        this.contentWindowList[0] = this.panelList[0].Find("HERO_shuxingContentWindow");
        this.contentWindowList[1] = this.panelList[1].Find("HERO_yuanfenContentWindow");
        this.contentWindowList[2] = this.panelList[2].Find("HERO_jinengContentWindow");
        this.jinjieBtn.Click += new MouseEventHandler(this.Jinjie);
        this.qianghuaBtn.Click += new MouseEventHandler(this.Qianghua);
        for (int k = 0; k < 2; k++)
        {
            this.shengjiBtn[k] = this.jinengNormalPanel.Find("HERO_jinengShengji" + (k + 1));
            this.shengjiBtn[k].Click += new MouseEventHandler(this.Shengji);
            // The tag is the slot index that Shengji uses to tell the two normal skill buttons
            // apart.
            this.shengjiBtn[k].Tag = k;
        }
        for (int l = 0; l < 3; l++)
        {
            this.shengjiMajorBtn[l] = this.jinengMajorPanel.Find("HERO_jinengMajorLevelUpButton" + (l + 1));
            this.shengjiMajorBtn[l].Click += new MouseEventHandler(this.Shengji);
            this.shengjiMajorBtn[l].Tag = l;
        }
        this.majorBuildBtn = this.jinengMajorPanel.Find("HERO_jinengMajorBuildButton");
        this.majorBuildBtn.Click += new MouseEventHandler(this.MajorBuild);
        this.closeBtn = this.heroPanel.Find("HERO_closeButton");
        this.closeBtn.Click += new MouseEventHandler(this.Close);
        this.leftRotate = this.heroPanel.Find("HERO_leftRotate");
        // Tags 1 and 2 tell Rotate which way to turn: 1 steps rotateStatus down and 2 steps it up,
        // wrapping between 1 and 3.
        this.leftRotate.Tag = 1;
        this.leftRotate.Click += new MouseEventHandler(this.Rotate);
        this.rightRotate = this.heroPanel.Find("HERO_rightRotate");
        this.rightRotate.Tag = 2;
        this.rightRotate.Click += new MouseEventHandler(this.Rotate);
        for (int m = 0; m < 3; m++)
        {
            this.panelList[m].MouseDown += new MouseEventHandler(this.DragStart);
            this.panelList[m].MouseUp += new MouseEventHandler(this.DragEnd);
            // Panel tags are one-based, so DragStart's dragPanelIndex uses the same numbering as
            // rotateStatus.
            this.panelList[m].Tag = m + 1;
        }
        this.cortegeModel.MouseDown += new MouseEventHandler(this.ModelMouseDown);
        this.cortegeModel.MouseUp += new MouseEventHandler(this.ModelMouseUp);
        this.Refresh();
        UnityEngine.Vector2 shuxingSize = this.shuxingPanel.Size;
        this.halfWidth = shuxingSize.x / 2f;
        UnityEngine.Vector3 shuxingPos = this.shuxingPanel.Position;
        UnityEngine.Vector3 yuanfenPos = this.yuanfenPanel.Position;
        UnityEngine.Vector3 jinengPos = this.jinengPanel.Position;
        UnityEngine.Vector3 rotaterPos = this.rotater.Position;
        // With d as the horizontal gap between the shuxing and yuanfen panels, d/(2√3) is the
        // inradius of an equilateral triangle with side d. For example, d = 600 gives about 173.2.
        // The carrier moves back by that amount, jineng moves back twice as far, and shuxing and
        // yuanfen move forward, so the three faces sit around a common centre.
        float depthOffset = (yuanfenPos.x - shuxingPos.x) / ((float)System.Math.Sqrt(3.0) * 2f);
        rotaterPos.z += depthOffset;
        this.rotater.Position = rotaterPos;
        jinengPos.z += depthOffset * 2f;
        this.jinengPanel.Position = jinengPos;
        shuxingPos.z -= depthOffset;
        this.shuxingPanel.Position = shuxingPos;
        yuanfenPos.z -= depthOffset;
        this.yuanfenPanel.Position = yuanfenPos;
        // Turns jineng to +120 degrees and yuanfen to -120 degrees so the three panels face
        // outward from the carrier.
        this.jinengPanel.gameObject.transform.rotation = new UnityEngine.Quaternion(0f, 0.866025448f, 0f, 0.5f);
        this.yuanfenPanel.gameObject.transform.rotation = new UnityEngine.Quaternion(0f, -0.866025448f, 0f, 0.5f);
        this.rotater.gameObject.transform.rotation = new UnityEngine.Quaternion(0f, -0.866025448f, 0f, 0.5f);
        // The carrier takes the rotation for the starting status, and that panel is raised to
        // z-order 2 so it draws in front.
        this.rotater.gameObject.transform.rotation = this.quaternion[initRotationStatus - 1];
        this.panelList[initRotationStatus - 1].SetZOrder(2);
        this.rotateStatus = initRotationStatus;
        // The model is spawned after Refresh and after the panel layout, under the cortegeModel
        // control.
        this.AddModel();
        if (this.hideAllBtn)
        {
            this.qianghuaBtn.IsVisible = false;
            this.jinjieBtn.IsVisible = false;
            this.majorBuildBtn.IsVisible = false;
        }
        // Actions the tutorial system can trigger in place of user input: open jinjie, close,
        // start a drag, end a drag and open major build. The same three buttons are passed to both
        // tutorial calls.
        Tutorial.CallbackFunc[] callbacks = new Tutorial.CallbackFunc[]
        {
            delegate
            {
                JinjieUIHandle.CreateJinjie(this.heroPanel, this.id, new JinjieUIHandle.Callback(this.Reappear), this.heroModel);
            },
            delegate
            {
                this.Close(null, null);
            },
            delegate
            {
                this.DragStart(null, null);
            },
            delegate
            {
                this.DragEnd(null, null);
            },
            delegate
            {
                this.MajorBuild(null, null);
            }
        };
        Tutorial.GetInstance().ProcessTutorial(19, callbacks, null, new dfControl[]
        {
            this.jinjieBtn,
            this.closeBtn,
            this.majorBuildBtn
        });
        // Reappear repeats only the ProcessTutorial call with this array, not the ProcessExtra
        // one.
        Tutorial.GetInstance().ProcessExtra(10, 4, callbacks, null, new dfControl[]
        {
            this.jinjieBtn,
            this.closeBtn,
            this.majorBuildBtn
        });
    }

    /// <summary>
    /// Adds one fate column from a prefab. The title and description come from string keys built
    /// from key, and the icon and name come from the first entry of objectList, so objectList must
    /// not be empty.
    /// </summary>
    private void AddFate(string key, int type, List<int> objectList, bool talentEnabled)
    {
        dfControl column = this.yuanfenScrollPanel.AddPrefab("UIPanel/HeroUI/HERO_yuanfenColumn");
        dfLabel contentLabel = column.Find("HERO_yuanfenContent") as dfLabel;
        dfSprite iconSprite = column.Find("HERO_yuanfenIcon") as dfSprite;
        dfLabel iconLabel = column.Find("HERO_yuanfenIconLabel") as dfLabel;
        dfLabel titleLabel = column.Find("HERO_yuanfenTitle") as dfLabel;
        titleLabel.Text = StrDict.GetStr("FATE_NAME_" + key);
        int objectId = System.Convert.ToInt32(objectList[0]);
        CommonUtil.SetIcon(iconSprite, type, objectId, false);
        iconLabel.Text = CommonUtil.GetObjectName(type, objectId);
        // Only object types 4 and 5 get quality coloring, from the cortege config and the item
        // config; other types keep the prefab color.
        if (type == 4)
        {
            CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(objectId);
            iconLabel.SetQualityColor(cortegeConfig.quality);
        }
        else if (type == 5)
        {
            ItemConfig itemConfig = ItemProperty.GetItemConfig(objectId);
            iconLabel.SetQualityColor(itemConfig.quality);
        }
        // An inactive fate gets grey text, half opacity and a "not activated" suffix on its
        // description.
        if (!talentEnabled)
        {
            contentLabel.Color = new UnityEngine.Color32(200, 200, 200, 255);
            column.Opacity = 0.5f;
            iconLabel.Color = new UnityEngine.Color32(200, 200, 200, 255);
            contentLabel.Text = StrDict.GetStr("FATE_DESC_" + key) + StrDict.GetStr("not_activated");
        }
        else
        {
            contentLabel.Text = StrDict.GetStr("FATE_DESC_" + key);
        }
    }

    /// <summary>
    /// Rewrites every text and layout on the screen from cortegeProperty. Init calls it, and so do
    /// Reappear and the Shengji sub-screen callback, so each run must rebuild rather than append.
    /// The talent content is destroyed and recreated, and column sizes are recomputed from
    /// estimated line counts.
    /// </summary>
    private void Refresh()
    {
        CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(this.cortegeProperty.typeID);
        // A role shows only its level. Other corteges show rarity colored by quality and, unless
        // foreign, level over player level, for example "12/30".
        if (this.isRole)
        {
            this.infoLevel.Text = this.cortegeProperty.Level.ToString();
            this.infoRarity.Text = string.Empty;
        }
        else
        {
            this.infoRarity.Text = CommonUtil.Strcat("{0}:{1}", new object[]
            {
                StrDict.GetStr("rarity"),
                cortegeConfig.rarity.ToString()
            });
            this.infoRarity.SetQualityColor(cortegeConfig.quality);
            if (this.hideAllBtn)
            {
                this.infoLevel.Text = this.cortegeProperty.Level.ToString();
            }
            else
            {
                this.infoLevel.Text = this.cortegeProperty.Level.ToString() + "/" + GameData.PlayerLevel.ToString();
            }
        }
        this.infoCategory.Text = StrDict.GetStr("cortege_category_" + cortegeConfig.category.ToString());
        this.infoCategoryIcon.SpriteName = "lineup_" + cortegeConfig.category.ToString();
        // A rank of 0 shows nothing; otherwise a plus sign is added, for example "+3".
        if (this.cortegeProperty.AdvanceLevel == 0)
        {
            this.infoRank.Text = string.Empty;
        }
        else
        {
            this.infoRank.Text = "+" + this.cortegeProperty.AdvanceLevel.ToString();
        }
        CommonUtil.SetIcon(this.infoPortrait, 4, cortegeConfig.typeID, false);
        string attrText = string.Empty;
        for (int i = 0; i < this.leftStat.Length; i++)
        {
            // Each stat becomes "Name: value" with the value in green, one per line, joined into a
            // single rich-text string.
            attrText = attrText + StrDict.GetPropertyName(4, this.leftStat[i]) + ": <span style=\"color: #55c828;\">" + this.cortegeProperty.cortegeData[this.leftStat[i]].ToString() + "</span><br>";
        }
        this.infoAttrLeft.Text = attrText;
        attrText = string.Empty;
        for (int j = 0; j < this.rightStat.Length; j++)
        {
            attrText = attrText + StrDict.GetPropertyName(4, this.rightStat[j]) + ": <span style=\"color: #55c828;\">" + this.cortegeProperty.cortegeData[this.rightStat[j]].ToString() + "</span><br>";
        }
        this.infoAttrRight.Text = attrText;
        if (this.isRole)
        {
            this.jinengNormalPanel.IsVisible = false;
            this.jinengMajorPanel.IsVisible = true;
            // Major skills are read in pairs from cortegeData: key 65 + 2k holds the skill id and
            // the next key holds its level. For k = 0, 1 and 2 that is 65/66, 67/68 and 69/70, and
            // an id of 0 hides that slot's level-up button, rank icon and level title.
            for (int k = 0; k < 3; k++)
            {
                if (this.cortegeProperty.cortegeData[65 + k * 2].ToInt() == 0)
                {
                    (this.jinengMajorPanel.Find("HERO_jinengMajorName" + (k + 1)) as dfLabel).Text = "no_equip_skill_full";
                    (this.jinengMajorPanel.Find("HERO_jinengMajorLevel" + (k + 1)) as dfLabel).Text = "no_equip_skill_full";
                    this.jinengMajorPanel.Find("HERO_jinengMajorLevelUpButton" + (k + 1)).IsVisible = false;
                    this.jinengMajorPanel.Find("HERO_jinengMajorRankIcon" + (k + 1)).IsVisible = false;
                    this.jinengMajorPanel.Find("HERO_jinengMajorLevel" + (k + 1) + "Title").IsVisible = false;
                }
                else
                {
                    int skillId = this.cortegeProperty.cortegeData[65 + k * 2].ToInt();
                    int skillLevel = this.cortegeProperty.cortegeData[65 + k * 2 + 1].ToInt();
                    (this.jinengMajorPanel.Find("HERO_jinengMajorName" + (k + 1)) as dfLabel).Text = StrDict.GetSkillName(skillId);
                    (this.jinengMajorPanel.Find("HERO_jinengMajorLevel" + (k + 1)) as dfLabel).Text = skillLevel.ToString();
                    CommonUtil.SetSkillIcon(this.jinengMajorPanel.Find("HERO_jinengMajorIcon" + (k + 1)) as dfSprite, skillId);
                    CommonUtil.SetSkillIcon(this.jinengMajorPanel.Find("HERO_jinengMajorRankIcon" + (k + 1)) as dfSprite, "main_" + (k + 1));
                    this.jinengMajorPanel.Find("HERO_jinengMajorRankIcon" + (k + 1)).IsVisible = true;
                    // The level-up button shows only when the slot has a skill and the hero is not
                    // foreign.
                    if (this.hideAllBtn)
                    {
                        this.jinengMajorPanel.Find("HERO_jinengMajorLevelUpButton" + (k + 1)).IsVisible = false;
                    }
                    else
                    {
                        this.jinengMajorPanel.Find("HERO_jinengMajorLevelUpButton" + (k + 1)).IsVisible = true;
                    }
                    this.jinengMajorPanel.Find("HERO_jinengMajorLevel" + (k + 1) + "Title").IsVisible = true;
                }
            }
        }
        else
        {
            float columnWidth = 0f;
            float totalHeight = 0f;
            // Column 1 shows the talent skill and column 2 the awake skill. In a foreign view the
            // upgrade button in both columns is hidden.
            for (int l = 1; l <= 2; l++)
            {
                dfControl skillColumn = this.jinengNormalPanel.Find("HERO_jinengColumn" + l);
                int skillId;
                int skillLevel;
                if (l == 1)
                {
                    skillId = this.cortegeProperty.TalentSkillID;
                    skillLevel = this.cortegeProperty.TalentSkillLevel;
                }
                else
                {
                    skillId = this.cortegeProperty.AwakeSkillID;
                    skillLevel = this.cortegeProperty.AwakeSkillLevel;
                }
                if (this.hideAllBtn)
                {
                    skillColumn.Find("HERO_jinengShengji" + l).IsVisible = false;
                }
                // A missing skill hides its column and turns off scrolling on the jineng window.
                // Setting the list entry to null makes this happen once and keeps the drag code
                // from turning scrolling back on.
                if (skillId == 0)
                {
                    skillColumn.IsVisible = false;
                    if (this.contentWindowList[2] != null)
                    {
                        (this.contentWindowList[2] as dfScrollPanel).DisableScroll = true;
                        this.contentWindowList[2] = null;
                    }
                }
                else
                {
                    (skillColumn.Find("HERO_jinengName" + l) as dfLabel).Text = StrDict.GetSkillName(skillId);
                    (skillColumn.Find("HERO_jinengLv" + l) as dfLabel).Text = skillLevel.ToString();
                    // Entry 10 of the skill_base record is an array of effects. Each effect prints
                    // its description with the value var2 × level + var3; for example, var2 = 5,
                    // var3 = 20 and level 3 give 35.
                    Newtonsoft.Json.Linq.JArray effects = this.skillBase[skillId.ToString()][10] as Newtonsoft.Json.Linq.JArray;
                    string effectText = string.Empty;
                    for (int m = 0; m < effects.Count; m++)
                    {
                        int effectType = System.Convert.ToInt32(effects[m]["var1"]);
                        int effectScale = System.Convert.ToInt32(effects[m]["var2"]);
                        int effectBase = System.Convert.ToInt32(effects[m]["var3"]);
                        effectText = effectText + StrDict.GetStr("skill_effect_desc_" + effectType) + "  <span style=\"color: #C8FF00;\">" + (effectScale * skillLevel + effectBase).ToString() + "</span><br>";
                    }
                    dfControl contentControl = skillColumn.Find("HERO_jinengContent" + l);
                    (contentControl as dfRichTextLabel).Text = effectText + "<span style=\"color: #C8C8C8;\">" + StrDict.GetSkillDesc(skillId) + "</span>";
                    // Estimates the description's wrapped lines at 16 characters per line plus
                    // one, so a 40-character text gives 3 lines. The content then gets height 3 ×
                    // 22 + 44 = 110, and the column gets icon width + 66 + 162.
                    int descLines = 1 + StrDict.GetSkillDesc(skillId).Length / 0x10;
                    dfControl iconControl = skillColumn.Find("HERO_jinengIcon" + l);
                    dfControl lineControl = skillColumn.Find("HERO_jinengLine" + l);
                    UnityEngine.Vector2 skillColumnSize = skillColumn.Size;
                    UnityEngine.Vector2 iconSize = iconControl.Size;
                    UnityEngine.Vector3 iconPos = iconControl.RelativePosition;
                    UnityEngine.Vector3 linePos = lineControl.RelativePosition;
                    UnityEngine.Vector3 contentPos = contentControl.RelativePosition;
                    float columnHeight = iconSize.x + (float)descLines * 22f + 162f;
                    contentControl.Size = new UnityEngine.Vector2(contentControl.Size.x, (float)descLines * 22f + 44f);
                    columnWidth = skillColumnSize.x;
                    totalHeight += columnHeight;
                    skillColumnSize.y = columnHeight;
                    skillColumn.Size = skillColumnSize;
                }
            }
        }
        string leftStatText = string.Empty;
        string leftShadowText = string.Empty;
        string rightStatText = string.Empty;
        string rightShadowText = string.Empty;
        int leftLines = 0;
        int rightLines = 0;
        int statCount = 0;
        // Present stats alternate: the 1st, 3rd and 5th go left and the 2nd and 4th go right. Each
        // adds 2 to its side's line count because of the double line break. Five present stats
        // give left 6 and right 4, so lineCounts[0] is 6.
        for (int n = 0; n < this.statList.Length; n++)
        {
            if (this.cortegeProperty.cortegeData.ContainsKey(this.statList[n]))
            {
                statCount++;
                string suffix = string.Empty;
                if (this.statPercent[n])
                {
                    suffix = "%";
                }
                string valueText;
                if (this.statPercent[n])
                {
                    // Percent stats print two decimals, so 12.5 becomes "12.50%". Others go
                    // through Math.Round, which by default rounds halves to even, so 2.5 shows as
                    // 2.
                    valueText = this.cortegeProperty.cortegeData[this.statList[n]].ToFloat().ToString("#0.00");
                }
                else
                {
                    valueText = System.Math.Round((double)this.cortegeProperty.cortegeData[this.statList[n]].ToFloat()).ToString();
                }
                if (statCount % 2 == 1)
                {
                    leftStatText = CommonUtil.Strcat("{0}{1}:   <span style=\"color: #55C828;\">{2}{3}</span><br><br>", new object[]
                    {
                        leftStatText,
                        StrDict.GetPropertyName(4, this.statList[n]),
                        valueText,
                        suffix
                    });
                    // The shadow text repeats the entry without the color span. It is drawn behind
                    // the colored label, offset by one pixel right and two down.
                    leftShadowText = CommonUtil.Strcat("{0}{1}:   {2}{3}<br><br>", new object[]
                    {
                        leftShadowText,
                        StrDict.GetPropertyName(4, this.statList[n]),
                        valueText,
                        suffix
                    });
                    leftLines += 2;
                }
                else
                {
                    rightStatText = CommonUtil.Strcat("{0}{1}:   <span style=\"color: #55C828;\">{2}{3}</span><br><br>", new object[]
                    {
                        rightStatText,
                        StrDict.GetPropertyName(4, this.statList[n]),
                        valueText,
                        suffix
                    });
                    rightShadowText = CommonUtil.Strcat("{0}{1}:   {2}{3}<br><br>", new object[]
                    {
                        rightShadowText,
                        StrDict.GetPropertyName(4, this.statList[n]),
                        valueText,
                        suffix
                    });
                    rightLines += 2;
                }
            }
        }
        int[] lineCounts = new int[3];
        lineCounts[0] = System.Math.Max(leftLines, rightLines);
        (this.contentWindowList[0].Find("HERO_shuxingContent1_left") as dfRichTextLabel).Text = leftStatText;
        (this.contentWindowList[0].Find("HERO_shuxingContent1_right") as dfRichTextLabel).Text = rightStatText;
        (this.contentWindowList[0].Find("HERO_shuxingContent1Shadow_left") as dfRichTextLabel).Text = leftShadowText;
        (this.contentWindowList[0].Find("HERO_shuxingContent1Shadow_right") as dfRichTextLabel).Text = rightShadowText;
        lineCounts[1] = 0;
        // The maximum advance level comes from a config array indexed by quality minus one, and
        // reachMaxRank is set when the cortege has reached it.
        Newtonsoft.Json.Linq.JArray maxAdvanceConfig = JSONConfigManager.GetArrayConfigData("cortege_max_advance_number");
        int maxAdvance = System.Convert.ToInt32(maxAdvanceConfig[cortegeConfig.quality - 1]);
        if (this.cortegeProperty.AdvanceLevel == maxAdvance)
        {
            this.reachMaxRank = true;
        }
        else
        {
            this.reachMaxRank = false;
        }
        string talentText = string.Empty;
        // Lists the talent unlocked at each advance level from 1 to the maximum, skipping levels
        // whose value is 0. Reached talents use brighter colors; others use dimmer ones plus an
        // unlock hint with "%d" replaced by that level.
        for (int advanceLevel = 1; advanceLevel <= maxAdvance; advanceLevel++)
        {
            int advanceValue = this.GetAdvanceValue(advanceLevel, 9);
            if (advanceValue != 0)
            {
                int charCount = 0;
                if (this.cortegeProperty.AdvanceLevel >= advanceLevel)
                {
                    talentText = CommonUtil.Strcat("{0}<span style=\"color: #E5D6C9;\">{1}: </span>", new object[]
                    {
                        talentText,
                        StrDict.GetTalentName(advanceValue)
                    });
                    // charCount estimates the visible length so the column height can be sized. A
                    // locked talent adds a flat 12 for the unlock hint.
                    charCount += (StrDict.GetTalentName(advanceValue) + ": ").Length;
                    talentText = CommonUtil.Strcat("{0}<span style=\"color: #55C828;\">{1} </span>", new object[]
                    {
                        talentText,
                        StrDict.GetTalentDesc(advanceValue)
                    });
                    charCount += StrDict.GetTalentDesc(advanceValue).Length;
                    talentText += "<br><br>";
                }
                else
                {
                    talentText = CommonUtil.Strcat("{0}<span style=\"color: #977C6C;\">{1}: </span>", new object[]
                    {
                        talentText,
                        StrDict.GetTalentName(advanceValue)
                    });
                    charCount += (StrDict.GetTalentName(advanceValue) + ": ").Length;
                    talentText = CommonUtil.Strcat("{0}<span style=\"color: #805846;\">{1}", new object[]
                    {
                        talentText,
                        StrDict.GetTalentDesc(advanceValue)
                    });
                    charCount += StrDict.GetTalentDesc(advanceValue).Length;
                    talentText = CommonUtil.Strcat("{0}{1}</span><br><br>", new object[]
                    {
                        talentText,
                        StrDict.GetStr("talent_unlock").Replace("%d", advanceLevel.ToString())
                    });
                    charCount += 12;
                }
                // Each talent counts as length/28 wrapped lines plus 2 for the break. For example,
                // "Fury: " (6) plus a 40-character description gives 46/28 + 2 = 3.
                lineCounts[1] += charCount / 28 + 2;
            }
        }
        lineCounts[1] += 2;
        // The talent label is destroyed and recreated from its prefab on every Refresh, and
        // renamed so the next Find locates it.
        dfControl talentColumn = this.shuxingPanel.Find("HERO_shuxingColumn2");
        dfControl talentContent = talentColumn.Find("HERO_shuxingContent2");
        if (talentContent != null)
        {
            talentColumn.RemoveControl(talentContent);
            UnityEngine.Object.Destroy(talentContent.gameObject);
        }
        talentContent = talentColumn.AddPrefab("UIPanel/HeroUI/HERO_shuxingContent2");
        talentContent.name = "HERO_shuxingContent2";
        talentContent.RelativePosition = new UnityEngine.Vector3(28f, 74f);
        (talentContent as dfRichTextLabel).Text = talentText;
        // The new label's world rotation is set to the carrier rotation stored in quaternion for
        // statuses 2 and 3; status 1 leaves it at identity.
        if (this.rotateStatus == 2)
        {
            talentContent.gameObject.transform.rotation = new UnityEngine.Quaternion(0f, 0.866025448f, 0f, 0.5f);
        }
        else if (this.rotateStatus == 3)
        {
            talentContent.gameObject.transform.rotation = new UnityEngine.Quaternion(0f, -0.866025448f, 0f, 0.5f);
        }
        (this.shuxingPanel.Find("HERO_shuxingContent3") as dfLabel).Text = "    " + StrDict.GetStr("CORTEGE_MEMOIRIST_" + this.cortegeProperty.typeID);
        // The memoir text is estimated at 39 characters per line plus one, so 100 characters gives
        // 3 lines.
        lineCounts[2] = StrDict.GetStr("CORTEGE_MEMOIRIST_" + this.cortegeProperty.typeID).Length / 39 + 1;
        for (int columnIndex = 1; columnIndex <= 3; columnIndex++)
        {
            dfControl column = this.shuxingPanel.Find("HERO_shuxingColumn" + columnIndex);
            dfControl line = column.Find("HERO_shuxingLine" + columnIndex);
            dfControl title = column.Find("HERO_shuxingTitle" + columnIndex);
            dfControl content;
            dfControl contentRight;
            dfControl shadowLeft;
            dfControl shadowRight;
            if (columnIndex == 1)
            {
                content = column.Find("HERO_shuxingContent1_left");
                contentRight = column.Find("HERO_shuxingContent1_right");
                shadowLeft = column.Find("HERO_shuxingContent1Shadow_left");
                shadowRight = column.Find("HERO_shuxingContent1Shadow_right");
            }
            else
            {
                content = column.Find("HERO_shuxingContent" + columnIndex);
                contentRight = null;
                shadowLeft = null;
                shadowRight = null;
            }
            UnityEngine.Vector2 columnSize = column.Size;
            UnityEngine.Vector2 lineSize = line.Size;
            UnityEngine.Vector2 titleSize = title.Size;
            UnityEngine.Vector2 contentSize = content.Size;
            // Column height is title height + lines × 22 + 43, with a minimum of 180. For example,
            // a 30-unit title and 6 lines give 30 + 132 + 43 = 205.
            float height = System.Math.Max(titleSize.y + (float)lineCounts[columnIndex - 1] * 22f + 43f, 180f);
            columnSize.y = height;
            column.Size = columnSize;
            title.RelativePosition = new UnityEngine.Vector3((columnSize.x - titleSize.x) / 2f, 5f);
            if (columnIndex == 1)
            {
                // Column 1 has fixed left and right text positions; each shadow sits one unit
                // right and two down from its label.
                content.RelativePosition = new UnityEngine.Vector3(35f, 23f + titleSize.y);
                contentRight.RelativePosition = new UnityEngine.Vector3(240f, 23f + titleSize.y);
                shadowLeft.RelativePosition = new UnityEngine.Vector3(36f, 25f + titleSize.y);
                shadowRight.RelativePosition = new UnityEngine.Vector3(241f, 25f + titleSize.y);
            }
            else
            {
                content.RelativePosition = new UnityEngine.Vector3((columnSize.x - contentSize.x) / 2f, 23f + titleSize.y, 0f);
            }
            // One coroutine is started per column; it sizes the divider line once the frame in
            // which the text was set has ended.
            base.StartCoroutine(this.delayResize(line, 5f + titleSize.y, content));
        }
        dfLabel nameLabel = this.cortegeModel.Find("HERO_yingxiongName") as dfLabel;
        nameLabel.SetQualityColor(cortegeConfig.quality);
        if (this.isRole)
        {
            if (this.hideAllBtn)
            {
                // A role shows the foreign name in a foreign view, otherwise the player's role
                // name; other corteges show their object name.
                nameLabel.Text = this.foreignName;
            }
            else
            {
                nameLabel.Text = GameData.roleProperty.Name;
            }
        }
        else
        {
            nameLabel.Text = CommonUtil.GetObjectName(4, this.cortegeProperty.typeID);
        }
        // The star strip is the original width times AdvanceLevel, so 20 × 3 = 60, and level 0
        // collapses it to zero width.
        this.rankStar.Size = new UnityEngine.Vector2(this.rankStarSize.x * (float)this.cortegeProperty.AdvanceLevel, this.rankStarSize.y);
        dfLabel rankLabel = this.cortegeModel.Find("HERO_yingxiongRankNumber") as dfLabel;
        if (this.cortegeProperty.AdvanceLevel == 0)
        {
            rankLabel.Text = string.Empty;
        }
        else
        {
            rankLabel.Text = "+" + this.cortegeProperty.AdvanceLevel.ToString();
        }
        (this.cortegeModel.Find("HERO_yingxiongCategory") as dfSprite).SpriteName = this.categoryToSprite[cortegeConfig.quality - 1];
        this.RefreshButtonHotDot();
    }

    /// <summary>
    /// Waits until the end of the current frame, then gives the line control a fixed width of 438,
    /// the content's height at that point, and the vertical offset computed by Refresh.
    /// </summary>
    private IEnumerator delayResize(dfControl c, float y, dfControl contentLeft)
    {
        yield return new UnityEngine.WaitForEndOfFrame();
        c.Size = new UnityEngine.Vector2(438f, contentLeft.Size.y);
        c.RelativePosition = new UnityEngine.Vector3(11f, y);
    }

    /// <summary>
    /// Creates the model for this type id and parents it under the cortegeModel control on the GUI
    /// layer, with a fixed local position, a 160-degree turn and 0.7 scale. The model must have a
    /// child named "Shadow(Clone)", because Transform.Find returns null otherwise and the following
    /// .gameObject access fails.
    /// </summary>
    private void AddModel()
    {
        this.heroModel = HeroModel.CreateByTypeID(this.cortegeProperty.typeID);
        this.heroModel.transform.parent = this.cortegeModel.gameObject.transform;
        this.heroModel.SetLayer("GUI");
        this.heroModel.SetLocalPosition(new UnityEngine.Vector3(-0.15f, -0.6f, 1f));
        this.heroModel.SetLocalRotation(new UnityEngine.Vector3(0f, 160f, 0f));
        this.heroModel.SetLocalScale(new UnityEngine.Vector3(0.7f, 0.7f, 0.7f));
        this.shadowObject = this.heroModel.gameObject.transform.Find("Shadow(Clone)").gameObject;
    }

    /// <summary>
    /// Callback for the jinjie, qianghua and major-build sub-screens. It stops any drag coroutine,
    /// snaps the carrier to the current status, rebuilds the screen, shows the model and shadow
    /// again, re-registers the tutorial actions and calls QuestUIHandle.PopComplete.
    /// </summary>
    private void Reappear()
    {
        base.StopCoroutine("rotateUpdate");
        this.dragOngoing = 0;
        this.rotater.gameObject.transform.rotation = this.quaternion[this.rotateStatus - 1];
        this.Refresh();
        this.heroModel.gameObject.SetActive(true);
        this.shadowObject.SetActive(true);
        Tutorial.CallbackFunc[] callbacks = new Tutorial.CallbackFunc[]
        {
            delegate
            {
                JinjieUIHandle.CreateJinjie(this.heroPanel, this.id, new JinjieUIHandle.Callback(this.Reappear), this.heroModel);
            },
            delegate
            {
                this.Close(null, null);
            },
            delegate
            {
                this.DragStart(null, null);
            },
            delegate
            {
                this.DragEnd(null, null);
            },
            delegate
            {
                this.MajorBuild(null, null);
            }
        };
        Tutorial.GetInstance().ProcessTutorial(19, callbacks, null, new dfControl[]
        {
            this.jinjieBtn,
            this.closeBtn,
            this.majorBuildBtn
        });
        QuestUIHandle.PopComplete();
    }

    /// <summary>
    /// Starts the carrier tween to endIndex. clickTag 1 and 2 come from the arrow buttons; clickTag
    /// 0 comes from a drag.
    /// </summary>
    private void rotation(int endIndex, int clickTag)
    {
        // Only the target panel is raised here; flags of other visible panels are cleared.
        for (int i = 1; i <= 3; i++)
        {
            if (endIndex == i)
            {
                this.visible[i - 1] = true;
                this.panelList[i - 1].SetZOrder(2);
            }
            else if (this.visible[i - 1])
            {
                this.visible[i - 1] = false;
            }
        }
        // For a left click Rotate chose rotateStatus - 1, so endIndex + 1 (wrapping 4 to 1) is the
        // panel being left. For example, status 1 gives endIndex 3 and previous 1. The outgoing
        // panel stays at z-order 2 while the incoming one drops to 1, and the tween runs between
        // their stored rotations.
        if (clickTag == 1)
        {
            int previous = endIndex + 1;
            if (previous > 3)
            {
                previous = 1;
            }
            this.panelList[previous - 1].SetZOrder(2);
            this.panelList[endIndex - 1].SetZOrder(1);
            this.rotaterTween.StartValue = this.quaternion[previous - 1];
            this.rotaterTween.EndValue = this.quaternion[endIndex - 1];
        }
        else if (clickTag == 2)
        {
            // Mirror of the left case: endIndex - 1, wrapping 0 to 3, is the panel being left.
            int previous = endIndex - 1;
            if (previous < 1)
            {
                previous = 3;
            }
            this.panelList[previous - 1].SetZOrder(2);
            this.panelList[endIndex - 1].SetZOrder(1);
            this.rotaterTween.StartValue = this.quaternion[previous - 1];
            this.rotaterTween.EndValue = this.quaternion[endIndex - 1];
        }
        else
        {
            // After a drag the tween starts from wherever the drag left the carrier, and scrolling
            // is turned back on for the panel the drag began on, unless its window entry is null.
            this.rotaterTween.StartValue = this.rotater.gameObject.transform.rotation;
            this.rotaterTween.EndValue = this.quaternion[endIndex - 1];
            if (this.contentWindowList[this.dragPanelIndex - 1] != null)
            {
                (this.contentWindowList[this.dragPanelIndex - 1] as dfScrollPanel).DisableScroll = false;
            }
        }
        this.rotateStatus = endIndex;
        this.rotaterTween.Play();
        // The panel's own float tween plays only for button rotations.
        if (clickTag != 0)
        {
            this.panelTween[endIndex - 1].Play();
        }
        // Reaching status 3 lets the tutorial close out any drag and open major build.
        if (this.rotateStatus == 3)
        {
            Tutorial.CallbackFunc[] callbacks = new Tutorial.CallbackFunc[]
            {
                delegate
                {
                    this.dragEnd();
                    this.MajorBuild(null, null);
                }
            };
            Tutorial.GetInstance().ProcessTutorial(21, callbacks, null, new dfControl[]
            {
                this.majorBuildBtn
            });
        }
    }

    /// <summary>
    /// Settles a horizontal drag on a panel from roll. The 15-degree bias means a left swipe needs
    /// roll above 75 and a right swipe needs roll below -45. Beyond ±180 after the bias the target
    /// moves two steps. For example, roll 90 at status 3 gives 75, so the target is 4, which wraps
    /// to 1; roll -50 gives -65, one step down.
    /// </summary>
    private void dragEnd()
    {
        float angle = this.roll - 15f;
        int target = this.rotateStatus;
        if (this.dragOngoing == 2)
        {
            if (angle > 60f && angle <= 180f)
            {
                target = this.rotateStatus + 1;
            }
            else if (angle > 180f)
            {
                target = this.rotateStatus + 2;
            }
            else if (angle < -60f && angle >= -180f)
            {
                target = this.rotateStatus - 1;
            }
            else if (angle < -180f)
            {
                target = this.rotateStatus - 2;
            }
            // Targets are wrapped back into 1 to 3. A two-step move from 3 gives 5, which becomes
            // 2.
            if (target > 3)
            {
                target -= 3;
            }
            if (target < 1)
            {
                target += 3;
            }
            this.rotation(target, 0);
        }
    }

    /// <summary>
    /// Polls the pointer every 0.03 s while a panel is pressed, classifying the drag and then
    /// turning the carrier with it. It runs until DragEnd or Reappear stops it by name.
    /// </summary>
    private IEnumerator rotateUpdate()
    {
        while (true)
        {
            yield return new UnityEngine.WaitForSeconds(0.03f);
            UnityEngine.Vector2 pointer = this.heroPanel.GetManager().ScreenToGui(UnityEngine.Input.mousePosition);
            if (this.dragOngoing == 0)
            {
                // Vertical movement is tested first and locks the drag as a scroll. With halfWidth
                // 300, the drag becomes a scroll past 150 units vertically, or a rotation past 100
                // units horizontally if no tween is playing.
                if (System.Math.Abs(pointer.y - this.dragStartPos.y) > this.halfWidth / 2f)
                {
                    this.dragOngoing = 1;
                }
                else if (System.Math.Abs(pointer.x - this.dragStartPos.x) > this.halfWidth / 3f && !this.rotaterTween.IsPlaying)
                {
                    this.dragOngoing = 2;
                    // Scrolling is turned off on the pressed panel's window so a horizontal drag
                    // turns the carrier instead of scrolling the content.
                    if (this.contentWindowList[this.dragPanelIndex - 1] != null)
                    {
                        (this.contentWindowList[this.dragPanelIndex - 1] as dfScrollPanel).DisableScroll = true;
                    }
                }
            }
            if (this.dragOngoing == 2)
            {
                // Moving the pointer left by halfWidth gives +60 degrees; moving it right by twice
                // halfWidth gives -120 degrees.
                this.roll = (this.dragStartPos.x - pointer.x) * 60f / this.halfWidth;
                this.visible = new bool[3];
                // Each panel is raised to z-order 2 while the roll keeps it within its angle
                // window, so the panels turning toward the viewer draw in front.
                if (this.roll >= -76f && this.roll <= 94f)
                {
                    this.visible[this.rotateStatus - 1] = true;
                }
                if ((this.roll >= 43f && this.roll <= 213f) || this.roll <= -145f)
                {
                    int next = this.rotateStatus + 1;
                    if (next > 3)
                    {
                        next -= 3;
                    }
                    this.visible[next - 1] = true;
                }
                if ((this.roll >= -176f && this.roll <= -26f) || this.roll >= 163f)
                {
                    int previous = this.rotateStatus - 1;
                    if (previous < 1)
                    {
                        previous += 3;
                    }
                    this.visible[previous - 1] = true;
                }
                // The offset matches the stored rotation for the current status (+120 for status
                // 2, -120 for status 3), so the drag turns relative to the carrier's resting
                // angle.
                float offset = 0f;
                if (this.rotateStatus == 2)
                {
                    offset = 120f;
                }
                else if (this.rotateStatus == 3)
                {
                    offset = -120f;
                }
                // Converts degrees to half-angle radians (π/360 per degree) and builds a Y-axis
                // quaternion (0, sin, 0, cos). For example, a total of 60 degrees gives (0, 0.5,
                // 0, 0.866).
                double halfAngle = (this.roll + offset) * System.Math.PI / 360.0;
                this.rotater.gameObject.transform.rotation = new UnityEngine.Quaternion(0f, (float)System.Math.Sin(halfAngle), 0f, (float)System.Math.Cos(halfAngle));
                for (int i = 0; i < 3; i++)
                {
                    if (this.visible[i])
                    {
                        this.panelList[i].SetZOrder(2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requires player level 4 and an advance level below the maximum. It hides the model shadow
    /// and opens the jinjie sub-screen, which calls Reappear when done.
    /// </summary>
    public void Jinjie(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        if (GameData.PlayerLevel < 4)
        {
            string hint = string.Format(StrDict.GetStr("activity_less_level"), 4);
            CommonUtil.DisplayHint(hint);
            return;
        }
        if (this.reachMaxRank)
        {
            CommonUtil.DisplayHint("reached_max_rank");
            return;
        }
        this.shadowObject.SetActive(false);
        JinjieUIHandle.CreateJinjie(this.heroPanel, this.id, new JinjieUIHandle.Callback(this.Reappear), this.heroModel);
    }

    /// <summary>
    /// Opens the qianghua sub-screen with the same shadow hiding and Reappear callback as Jinjie,
    /// but with no level check.
    /// </summary>
    public void Qianghua(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.shadowObject.SetActive(false);
        QianghuaUIHandle.CreateQianghua(this.heroPanel, this.id, new QianghuaUIHandle.Callback(this.Reappear));
    }

    public void Shengji(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The button Tag is the slot. For a role the slot selects the cortegeData pair starting at
        // key 65 + 2 × slot; otherwise slot 0 is the talent skill and any other slot is the awake
        // skill.
        int slot = (int)control.Tag;
        Dictionary<string, object> args = new Dictionary<string, object>();
        if (this.isRole)
        {
            int skillId = System.Convert.ToInt32(this.cortegeProperty.cortegeData[65 + slot * 2]);
            int skillLevel = System.Convert.ToInt32(this.cortegeProperty.cortegeData[65 + slot * 2 + 1]);
            args.Add("skill_id", skillId);
            args.Add("skill_level", skillLevel);
            args.Add("cortege_id", this.cortegeProperty.ID);
            // The sub-screen's callback is Refresh, not Reappear, since this path leaves the model
            // and shadow as they are. The role path passes no cortege property.
            HeroShengJiUIHandle.Create(this.heroPanel.gameObject, args, new HeroShengJiCallback(this.Refresh), null);
        }
        else
        {
            int skillId = 0;
            int skillLevel = 0;
            if (slot == 0)
            {
                skillId = this.cortegeProperty.TalentSkillID;
                skillLevel = this.cortegeProperty.TalentSkillLevel;
            }
            else
            {
                skillId = this.cortegeProperty.AwakeSkillID;
                skillLevel = this.cortegeProperty.AwakeSkillLevel;
            }
            args.Add("skill_id", skillId);
            args.Add("skill_level", skillLevel);
            args.Add("cortege_id", this.cortegeProperty.ID);
            HeroShengJiUIHandle.Create(this.heroPanel.gameObject, args, new HeroShengJiCallback(this.Refresh), this.cortegeProperty);
        }
    }

    /// <summary>
    /// Requires player level 4, then hides the shadow and opens the skill configuration screen,
    /// which calls Reappear when done.
    /// </summary>
    public void MajorBuild(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        if (GameData.PlayerLevel < 4)
        {
            string hint = string.Format(StrDict.GetStr("activity_less_level"), 4);
            CommonUtil.DisplayHint(hint);
            return;
        }
        this.shadowObject.SetActive(false);
        SkillConfigUI.Create(this.heroPanel.gameObject, new SkillConfigCallback(this.Reappear));
    }

    /// <summary>
    /// Detaches every handler Init attached. A new delegate built from the same target and method
    /// compares equal to the one added earlier, so -= removes it.
    /// </summary>
    private void OnDestroy()
    {
        this.jinjieBtn.Click -= new MouseEventHandler(this.Jinjie);
        this.qianghuaBtn.Click -= new MouseEventHandler(this.Qianghua);
        for (int i = 0; i < 2; i++)
        {
            this.shengjiBtn[i].Click -= new MouseEventHandler(this.Shengji);
        }
        for (int j = 0; j < 3; j++)
        {
            this.shengjiMajorBtn[j].Click -= new MouseEventHandler(this.Shengji);
        }
        this.majorBuildBtn.Click -= new MouseEventHandler(this.MajorBuild);
        this.closeBtn.Click -= new MouseEventHandler(this.Close);
        this.leftRotate.Click -= new MouseEventHandler(this.Rotate);
        this.rightRotate.Click -= new MouseEventHandler(this.Rotate);
        for (int k = 0; k < 3; k++)
        {
            this.panelList[k].MouseDown -= new MouseEventHandler(this.DragStart);
            this.panelList[k].MouseUp -= new MouseEventHandler(this.DragEnd);
        }
        this.cortegeModel.MouseDown -= new MouseEventHandler(this.ModelMouseDown);
        this.cortegeModel.MouseUp -= new MouseEventHandler(this.ModelMouseUp);
        if (this.callback != null)
        {
            this.callback.Invoke();
        }
    }

    /// <summary>
    /// Destroys the view through ViewController and clears the static active flag. Tutorial actions
    /// call it with null arguments.
    /// </summary>
    public void Close(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        ViewController.DestroyView();
        HeroUIHandle.isHeroUIActive = false;
    }

    public void Rotate(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag 1 steps to the previous status, wrapping 1 to 3; tag 2 steps to the next status,
        // wrapping 3 to 1.
        int direction = (int)control.Tag;
        if (direction == 1)
        {
            int target = this.rotateStatus - 1;
            if (target < 1)
            {
                target = 3;
            }
            this.rotation(target, direction);
        }
        else if (direction == 2)
        {
            int target = this.rotateStatus + 1;
            if (target > 3)
            {
                target = 1;
            }
            this.rotation(target, direction);
        }
    }

    /// <summary>
    /// Does nothing while the tutorial disables rotation. A null control, from a tutorial action,
    /// treats the current front panel as the pressed one. The coroutine is started by name so
    /// StopCoroutine with the same string can end it.
    /// </summary>
    public void DragStart(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        if (!Tutorial.GetInstance().GetHeroStatusRotationEnable())
        {
            return;
        }
        this.dragStartPos = this.heroPanel.GetManager().ScreenToGui(UnityEngine.Input.mousePosition);
        this.dragOngoing = 0;
        if (control == null)
        {
            this.dragPanelIndex = this.rotateStatus;
        }
        else
        {
            this.dragPanelIndex = (int)control.Tag;
        }
        base.StartCoroutine("rotateUpdate");
    }

    /// <summary>
    /// Settles the carrier only if the drag became a rotation; scrolls and taps just reset the
    /// state to -1.
    /// </summary>
    public void DragEnd(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        if (this.dragOngoing == 2)
        {
            this.dragEnd();
        }
        this.dragOngoing = -1;
        base.StopCoroutine("rotateUpdate");
    }

    /// <summary>
    /// A release within 10 ticks plays a random animation; longer holds are treated as turning the
    /// model.
    /// </summary>
    public void ModelMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (this.modelTouchTime < 10)
        {
            this.modelAction();
        }
        base.StopCoroutine("modelUpdate");
    }

    /// <summary>
    /// Records the press point and the model's current euler angles as the base for modelUpdate.
    /// </summary>
    public void ModelMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.modelPos = this.heroPanel.GetManager().ScreenToGui(UnityEngine.Input.mousePosition);
        this.modelRotate = this.heroModel.gameObject.transform.rotation.eulerAngles;
        this.modelTouchTime = 0;
        base.StartCoroutine("modelUpdate");
    }

    private void modelAction()
    {
        if (this.isRole)
        {
            this.heroModel.RandomAnimation(4);
        }
        else
        {
            this.heroModel.RandomAnimation(2);
        }
    }

    /// <summary>
    /// Turns the model about Y by a third of the horizontal pointer movement, measured from the
    /// press. For example, moving 90 units right gives -30 degrees of yaw.
    /// </summary>
    private IEnumerator modelUpdate()
    {
        while (true)
        {
            yield return new UnityEngine.WaitForSeconds(0.03f);
            UnityEngine.Vector2 pointer = this.heroPanel.GetManager().ScreenToGui(UnityEngine.Input.mousePosition);
            this.modelTouchTime++;
            float turn = (pointer.x - this.modelPos.x) / 3f;
            UnityEngine.Vector3 euler = this.modelRotate;
            euler.y -= turn;
            this.heroModel.gameObject.transform.rotation = UnityEngine.Quaternion.Euler(euler);
        }
    }

    /// <summary>
    /// Opens the screen for a cortege in GameData.cortegeList, with all buttons shown. Below player
    /// level 4 it only shows a hint. Every transform named "RootPanel" in the new view gets its own
    /// handle.
    /// </summary>
    public static void CreateHeroUI(long id, HeroUIHandle.Callback cb, int initRotationStatus = 3)
    {
        if (GameData.PlayerLevel < 4)
        {
            string hint = string.Format(StrDict.GetStr("activity_less_level"), 4);
            CommonUtil.DisplayHint(hint);
            return;
        }
        UnityEngine.GameObject heroView = ViewController.CreateView("UIPanel/HeroUI/HeroUIPanel", null);
        heroView.transform.position = new UnityEngine.Vector3(0f, 0f, 0f);
        UnityEngine.Transform[] childTransforms = heroView.GetComponentsInChildren<UnityEngine.Transform>(true);
        for (int i = 0; i < childTransforms.Length; i++)
        {
            if (childTransforms[i].name == "RootPanel")
            {
                HeroUIHandle heroUIHandle = childTransforms[i].gameObject.AddComponent<HeroUIHandle>();
                heroUIHandle.callback = cb;
                heroUIHandle.id = id;
                heroUIHandle.hideAllBtn = false;
                heroUIHandle.cortegeProperty = GameData.cortegeList[id];
                heroUIHandle.Init(initRotationStatus);
            }
        }
    }

    /// <summary>
    /// Same as the id overload but takes the property directly. When foreign is set it hides the
    /// buttons and uses foreignRoleName. It marks the screen active even when the view holds no
    /// "RootPanel".
    /// </summary>
    public static void CreateHeroUI(CortegeProperty cp, HeroUIHandle.Callback cb, int initRotationStatus = 3, bool foreign = false, string foreignRoleName = "")
    {
        if (GameData.PlayerLevel < 4)
        {
            string hint = string.Format(StrDict.GetStr("activity_less_level"), 4);
            CommonUtil.DisplayHint(hint);
            return;
        }
        UnityEngine.GameObject heroView = ViewController.CreateView("UIPanel/HeroUI/HeroUIPanel", null);
        heroView.transform.position = new UnityEngine.Vector3(0f, 0f, 0f);
        UnityEngine.Transform[] childTransforms = heroView.GetComponentsInChildren<UnityEngine.Transform>(true);
        for (int i = 0; i < childTransforms.Length; i++)
        {
            if (childTransforms[i].name == "RootPanel")
            {
                HeroUIHandle heroUIHandle = childTransforms[i].gameObject.AddComponent<HeroUIHandle>();
                heroUIHandle.callback = cb;
                heroUIHandle.id = cp.ID;
                heroUIHandle.cortegeProperty = cp;
                if (foreign)
                {
                    heroUIHandle.hideAllBtn = true;
                    heroUIHandle.foreignName = foreignRoleName;
                }
                heroUIHandle.Init(initRotationStatus);
            }
        }
        HeroUIHandle.isHeroUIActive = true;
    }

    public static bool getHeroUIActive()
    {
        return HeroUIHandle.isHeroUIActive;
    }

    /// <summary>
    /// Updates the hint dots for non-role corteges. The qianghua dot shows while the cortege's
    /// level is below the role cortege's level. Each skill dot reads limitList at the skill's
    /// current level: type 1 compares AdvanceLevel, type 2 compares Level, and a value of 0 means
    /// no requirement. For example, awake level 2 with limit {type 2, value 30} and Level 35 shows
    /// the dot.
    /// </summary>
    private void RefreshButtonHotDot()
    {
        if (this.isRole)
        {
            return;
        }
        CommonUtil.HotDotTip(this.qianghuaBtn, new UnityEngine.Vector2(101f, -10f), 1, false).SetVisible(this.cortegeProperty.Level < GameData.roleCortege.Level);
        HeroShengJiUIHandle.UpgradeLimit[] limits = HeroShengJiUIHandle.limitList;
        bool canUpgrade = false;
        // A skill id of 0 or a level at or past the end of limitList leaves its dot hidden.
        if (this.cortegeProperty.AwakeSkillID != 0 && this.cortegeProperty.AwakeSkillLevel < limits.Length)
        {
            HeroShengJiUIHandle.UpgradeLimit awakeLimit = limits[this.cortegeProperty.AwakeSkillLevel];
            if (awakeLimit.type == 1)
            {
                if (awakeLimit.value == 0 || this.cortegeProperty.AdvanceLevel >= awakeLimit.value)
                {
                    canUpgrade = true;
                }
            }
            else if (awakeLimit.type == 2 && (awakeLimit.value == 0 || this.cortegeProperty.Level >= awakeLimit.value))
            {
                canUpgrade = true;
            }
        }
        CommonUtil.HotDotTip(this.shengjiBtn[1], new UnityEngine.Vector2(104f, -10f), 1, false).SetVisible(canUpgrade);
        canUpgrade = false;
        if (this.cortegeProperty.TalentSkillID != 0 && this.cortegeProperty.TalentSkillLevel < limits.Length)
        {
            HeroShengJiUIHandle.UpgradeLimit talentLimit = limits[this.cortegeProperty.TalentSkillLevel];
            if (talentLimit.type == 1)
            {
                if (talentLimit.value == 0 || this.cortegeProperty.AdvanceLevel >= talentLimit.value)
                {
                    canUpgrade = true;
                }
            }
            else if (talentLimit.type == 2 && (talentLimit.value == 0 || this.cortegeProperty.Level >= talentLimit.value))
            {
                canUpgrade = true;
            }
        }
        CommonUtil.HotDotTip(this.shengjiBtn[0], new UnityEngine.Vector2(104f, -10f), 1, false).SetVisible(canUpgrade);
    }

    /// <summary>
    /// Callback type for the view's owner; CreateHeroUI stores it and OnDestroy invokes it.
    /// </summary>
    public delegate void Callback();
}
