/*
 * Shows one hero-source panel for a hero type. Create instantiates the prefab once, attaches this
 * handler, adds it to the first active dfGUIManager, finds its controls into static fields and
 * attaches EquipSourceUIHandler_new with the same type ID. Start then fills the hero details from
 * the type's CortegeConfig and binds the close button. While a panel exists, Create returns it and
 * only updates TypeID. Closing destroys the panel, and OnDestroy clears instance so the next
 * Create builds a new one.
 */
using System.Linq;
using UnityEngine;

public class HeroSourceUIHandler : MonoBehaviour
{
    /// <summary>
    /// Rich-text color codes indexed by quality - 1 and clamped to the last entry: quality 1 gives
    /// #EE00A6, 2 gives #A57D00, and 3 or higher gives #005DC7.
    /// </summary>
    private static readonly string[] rgbToStr = {"#EE00A6", "#A57D00", "#005DC7"};
	private static readonly string[] categoryToSprite = {"jia", "yi", "bing", "ding"};

    // 英雄类型ID
    public static int TypeID;

    // 实例
	public static GameObject instance = null;

	// 控件
	private static dfButton CloseBtn;

	/// <summary>
	/// Static controls belong to the single live panel and are reassigned by InitAllControl on each
	/// new creation.
	/// </summary>
	private	static dfPanel HeroBasePanel;

	private	static dfPanel HeroSourcePanel;

    // 创建静态函数
    public static GameObject Create(GameObject root, int heroType)
    {
        // TypeID is set before the existing-panel check. A panel that is already open keeps the
        // details its Start already drew.
        TypeID = heroType;
        if (instance)
        {
            return instance;
        }
        instance = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/HeroUI/HeroSourceUIPanel")) as GameObject;
        instance.AddComponent<HeroSourceUIHandler>();

        // The panel joins the first active dfGUI manager and is brought to the front of its
        // siblings.
        dfGUIManager guiManager = dfGUIManager.ActiveManagers.FirstOrDefault();
        guiManager.AddControl(instance.GetComponent<dfControl>());

        dfPanel panel = instance.GetComponent<dfPanel>();
        panel.BringToFront();

        // Must run before the component below is added and before Start, because both use the
        // static panels it finds.
        InitAllControl();

        EquipSourceUIHandler_new equipSourceScript = HeroSourcePanel.gameObject.AddComponent<EquipSourceUIHandler_new>();
        equipSourceScript.EquipTypeID = HeroSourceUIHandler.TypeID;

        return instance;
    }

    /// <summary>
    /// 找到所有控件
    /// </summary>
	private static void InitAllControl()
	{
		// 找到关闭按钮
		CloseBtn = instance.transform.Find("CloseBtn").GetComponent<dfButton>();
		// 找到英雄基础界面
		HeroBasePanel = instance.transform.Find("HeroBasePanel").GetComponent<dfPanel>();
		// 找到英雄来源面板
		HeroSourcePanel = instance.transform.Find("HeroSourcePanel").GetComponent<dfPanel>();
	}

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
	private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Destroying the root runs OnDestroy, which unbinds this handler and clears instance.
		Destroy(instance);
	}

    /// <summary>
    /// 销毁方法
    /// </summary>
    private void OnDestroy()
    {
        CloseBtn.Click -= OnClickCloseBtn;
        instance = null;
    }

    /// <summary>
    /// 游戏对象创建时调用
    /// </summary>
	private void Awake()
	{

	}

    /// <summary>
    /// 初始化相关信息
    /// </summary>
	private void InitHeroInfo()
	{
		// 找到英雄详细信息界面
		dfControl infoPanel = HeroBasePanel.Find("HERO_yingxiongInfoPanel");
		
		#region heroInfoPanel

        // 配置表信息
        CortegeConfig config = CortegeProperty.GetCortegeConfig(TypeID);

        // 找到英雄头像界面元素
		dfSprite previewSprite = infoPanel.Find("HERO_yingxiongInfoPortrait") as dfSprite;
        // Portrait, name and name color all come from TypeID. Quality also drives the quality
        // sprite and the rarity color below.
        CommonUtil.SetIcon(previewSprite, (int)eIconType.Cortege,TypeID); 

		// 找到英雄名字
		dfLabel HeroNameLabel = infoPanel.Find("HERO_yingxiongInfoName") as dfLabel;
		HeroNameLabel.Text = CommonUtil.GetObjectName(eIconType.Cortege, TypeID);
		// 颜色根据qua字段进行调整
		HeroNameLabel.SetQualityColor(config.quality);

		// 设置英雄品质
		dfSprite qualitySprite = infoPanel.Find("QualitySprite") as dfSprite;
		// Quality is 1-based: quality 1 maps to index 0. Values outside 1..4 throw here.
		qualitySprite.SpriteName = categoryToSprite[config.quality - 1];


		// 设置英雄定位
		dfLabel positionLabel = infoPanel.Find("HERO_yingxiongInfoCategory") as dfLabel;
		// Both the label text and the sprite name are built from the category number; for example,
		// category 2 gives cortege_category_2 and lineup_2.
		positionLabel.Text = "cortege_category_" +  config.category.ToString();
		// 设置英雄定位精灵
		dfSprite positionSprite = infoPanel.Find("CategorySprite") as dfSprite;
		positionSprite.SpriteName = "lineup_" + config.category.ToString();
		
		// 设置稀有度
		dfRichTextLabel rarityLabel = infoPanel.Find("HERO_yingxiongInfoRarity") as dfRichTextLabel;
        // For example, quality 2 picks #A57D00. The rarity number comes from a second config
        // lookup for the same TypeID.
        rarityLabel.Text = string.Format(" <span style=\"color: {0};\">{1}{2}</span><br>",
            rgbToStr[Mathf.Min(config.quality - 1, rgbToStr.Length - 1)],
            StrDict.GetStr("rarity"),
            CortegeProperty.GetCortegeConfig(TypeID).rarity);
		
		// 设置英雄属性
		dfRichTextLabel labelLeft = infoPanel.Find("HERO_yingxiongInfoAttrLeft") as dfRichTextLabel;
		dfRichTextLabel labelRight = infoPanel.Find("HERO_yingxiongInfoAttrRight") as dfRichTextLabel;


		string str;
		// Each label gets two lines, because the second Format prepends the first line through
		// {0}. The left label shows max HP and physical attack; the right shows physical and magic
		// defence.
		str = string.Format("{0}: <span style=\"color: #C8C8C8;\">{1}</span><br>", 
                                  StrDict.GetPropertyName(4, (int)ePropertyList.ATTR_MAXHP),
                                  config.baseMaxHp);
		str = string.Format("{0}{1}: <span style=\"color: #C8C8C8;\">{2}</span><br>", str, 
                                  StrDict.GetPropertyName(4, (int)ePropertyList.ATTR_PHYSICALATTACK),
                                  config.basePhysicalAttack);
        
        
        labelLeft.Text = str;
		
		str = string.Format("{0}: <span style=\"color: #C8C8C8;\">{1}</span><br>", 
                                  StrDict.GetPropertyName(4, (int)ePropertyList.ATTR_PHYSDEF),
                                  config.basePhysicalDefence);
		str = string.Format("{0}{1}: <span style=\"color: #C8C8C8;\">{2}</span><br>", str, 
		                          StrDict.GetPropertyName(4, (int)ePropertyList.ATTR_MAGICDEF),
                                  config.baseMagicDefence);
		labelRight.Text = str;

		#endregion 

		#region heroIntroduce

		// 找到英雄简介界面
		dfControl introducePanel = HeroBasePanel.Find("HERO_introductionPanel");
		
		// 找到简介界面
		dfRichTextLabel heroIntroduceLabel = introducePanel.Find("HERO_zhuanjistring") as dfRichTextLabel;
		
		// 找到英雄简介
		string heroIntruduce = StrDict.GetStr("CORTEGE_MEMOIRIST_" + TypeID);
		// The biography string is keyed by TypeID and wrapped in a paragraph that begins with
		// preserved spaces as an indent.
		heroIntroduceLabel.Text = "<p><span whiteSpaceCollapse=\"preserve\" >      </span>" + heroIntruduce + "</p>";

		#endregion
	}

	private void RegisterAllEvent()
	{
		// 关闭
		CloseBtn.Click += OnClickCloseBtn;
	}

	// Use this for initialization
	private void Start()
	{
		// Runs after Create has filled the static controls, so InitHeroInfo can read
		// HeroBasePanel. The close handler is bound here and unbound in OnDestroy.
		InitHeroInfo();
		RegisterAllEvent();
	}

}
