using System.Collections.Generic;
using UnityEngine;
using System.Text;
public class HeroInfoSlot : MonoBehaviour {
    public dfSprite HeroIconSprit;
    public dfSprite HeroMarkSprit;
    public dfLabel HeroNameLabel;
    public dfSprite QualitySprite;
    public dfLabel HeroPowerLabel;
    public dfControl HeroPowerLine;
    public dfLabel HeroLevelLabel;
    public dfLabel HeroLevelTitleLabel;
    public dfControl HeroStarPanel;
    public dfButton HeroLeftBtn;
    public dfButton HeroRightBtn;
    public dfSprite PieceSpriteControl;
    public dfControl RootPanel;
    public dfControl MainPanel;
    public CortegeProperty HeroInfo;
    public DebrisProperty PieceInfo;
    /// <summary>
    /// Indexed by quality (HeroInfo.Config.quality or PieceInfo.quality), so valid indices are 0 to
    /// 4; index 0 maps to an empty sprite name, and any value above 4 makes the lookup throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static readonly List<string> CateToSprite = new List <string>{string.Empty, "jia", "yi", "bing", "ding"};
	/// <summary>
	/// Indexed by HeroInfo.Config.category with the same 0 to 4 range; category 0 yields an empty
	/// sprite name.
	/// </summary>
	public static readonly List<string> CateToIcon = new List<string>{string.Empty, "lineup_1", "lineup_2", "lineup_3", "lineup_4"};

	/// <summary>
	/// Set once RegisterEvent has attached handlers, so that InitOneHero, which runs again from
	/// every refresh callback, does not subscribe the same handlers a second time.
	/// </summary>
	private bool isRegistered = false;
	/// <summary>
	/// The level label and its title are shifted sideways by the name length; their first local
	/// positions are saved here and restored before each shift so repeated refreshes do not push
	/// them further each time.
	/// </summary>
	private bool levelBaseSaved = false;
	private Vector3 levelBaseLocal;
	private Vector3 levelTitleBaseLocal;
    /// <summary>
    /// Mirrors the two branches of RegisterEvent, choosing hero or fragment mode by whether
    /// HeroInfo is set, and removes the handlers attached in that mode.
    /// </summary>
    public void OnDestroy()
    {
		//释放事件，保证只创建一次
		if(HeroInfo != null)
        {
            HeroLeftBtn.Click -= OnClickHeroUpgrade;
            HeroRightBtn.Click -= OnClickHeroAdvance;
			HeroIconSprit.Click -= OnClickHeroInfo;
        }
		else
		{
            HeroLeftBtn.Click -= OnClickCompose;
            HeroIconSprit.Click -= OnClickPieceInfo;
		}
    }
    /// <summary>
    /// FindControls must run before InitOneHero because the init reads every control it resolves;
    /// passing false lets RegisterEvent attach the three hero click handlers.
    /// </summary>
    public static HeroInfoSlot CreateHero(dfControl RootPanel, dfControl ScrollPanel, CortegeProperty HeroInfo)
    {
        dfControl HeroInfoPanelControl = ScrollPanel.AddPrefab("UIPanel/HeroList/HeroInfoPanel");
        HeroInfoSlot HeroInfoPanelScript = HeroInfoPanelControl.gameObject.AddComponent<HeroInfoSlot>();
        HeroInfoPanelScript.HeroInfo = HeroInfo;
        HeroInfoPanelScript.RootPanel = RootPanel;
        HeroInfoPanelScript.MainPanel = HeroInfoPanelControl;
        HeroInfoPanelScript.FindControls();
        HeroInfoPanelScript.InitOneHero(false);
        return HeroInfoPanelScript;
    }
    /// <summary>
    /// Same creation path as CreateHero, but only PieceInfo is set, so HeroInfo stays null and
    /// later calls treat this slot as a fragment row.
    /// </summary>
    public static HeroInfoSlot CreatePiece(dfControl RootPanel, dfControl ScrollPanel, DebrisProperty PieceInfo)
    {
        dfControl HeroInfoPanelControl = ScrollPanel.AddPrefab("UIPanel/HeroList/HeroInfoPanel");
        HeroInfoSlot HeroInfoPanelScript = HeroInfoPanelControl.gameObject.AddComponent<HeroInfoSlot>();
        HeroInfoPanelScript.PieceInfo = PieceInfo;
        HeroInfoPanelScript.RootPanel = RootPanel;
        HeroInfoPanelScript.MainPanel = HeroInfoPanelControl;
        HeroInfoPanelScript.FindControls();
        HeroInfoPanelScript.InitOnePiece();
        return HeroInfoPanelScript;
    }
    /// <summary>
    /// Each child is looked up by name under MainPanel; an "as" cast gives null when the found
    /// control has a different type.
    /// </summary>
    public void FindControls()
    {
        HeroIconSprit = MainPanel.Find("HeroIconSprit") as dfSprite;
        HeroMarkSprit = MainPanel.Find("HeroMarkSprit") as dfSprite;
        HeroNameLabel = MainPanel.Find("HeroNameLabel") as dfLabel;
        QualitySprite = MainPanel.Find("QualitySprite") as dfSprite;
        HeroPowerLabel = MainPanel.Find("HeroPowerLabel") as dfLabel;
        HeroPowerLine = MainPanel.Find("HeroPowerLine");
        HeroLevelLabel = MainPanel.Find("HeroLevelLabel") as dfLabel;
        HeroLevelTitleLabel = MainPanel.Find("HeroLevelTitleLabel") as dfLabel;
        HeroStarPanel = MainPanel.Find("HeroStarPanel");
        HeroLeftBtn = MainPanel.Find("HeroLeftBtn") as dfButton;
        HeroRightBtn = MainPanel.Find("HeroRightBtn") as dfButton;
        PieceSpriteControl = MainPanel.Find("PieceSprite") as dfSprite;
    }
    /// <summary>
    /// When IsZhulu is true this returns before isRegistered is set, so no handlers are attached
    /// and a later call with false would still register them.
    /// </summary>
    private void RegisterEvent(bool IsZhulu)
    {
		if(isRegistered)
			return;

		//没有注册过则注册事件
		if(HeroInfo != null)
        {
			//主角武将和桃园结义武将没有右边的按钮
			if(IsZhulu)
				return;
			HeroLeftBtn.Click += OnClickHeroUpgrade;
			HeroRightBtn.Click += OnClickHeroAdvance;
			HeroIconSprit.Click += OnClickHeroInfo;
        }
		else
        {
			// In fragment mode the right button opens the fragment's source view and the left
			// button sends the compose request.
			HeroRightBtn.Click += OnClickSource;
            HeroLeftBtn.Click += OnClickCompose;
            HeroIconSprit.Click += OnClickPieceInfo;
		}

		isRegistered = true;
    }
    //初始化武将
    public void InitOneHero(bool IsZhulu = false)
    {
        // Refresh callbacks call this with no argument, so IsZhulu is false there.
        RegisterEvent(IsZhulu);
        // Stars left from an earlier refresh are removed first; Destroy takes effect at the end of
        // the frame, so old and new stars coexist until then.
        foreach (Transform oldStar in HeroStarPanel.transform)
            Destroy(oldStar.gameObject);
        for (int i = 1; i <= HeroInfo.AdvanceLevel; i++)
        {
            // One star per advance level, 18 units apart: level 3 places stars at x = 0, 18 and
            // 36; a level of 0 or less adds none.
            HeroStarPanel.AddPrefabWithPosition("UIPanel/HeroList/HeroStar", new Vector3((i - 1) * 18, 0, 0));
        }
        string Name = string.Empty;
        // EquipOrder 1 takes the player's own name, hides the quality badge and moves the name
        // label to a fixed spot.
        if (HeroInfo.EquipOrder == 1)
        {
            Name = GameData.roleProperty.Name;
            QualitySprite.IsVisible = false;
            HeroNameLabel.RelativePosition = new Vector2(120, 12);
        }
        else
        {
            Name = CommonUtil.GetObjectName(4, HeroInfo.typeID);
            QualitySprite.SpriteName = CateToSprite[HeroInfo.Config.quality];
            QualitySprite.IsVisible = true;
        }
        HeroNameLabel.Text = Name;
        // Quality 0 to 3 each set a name color; any other value keeps whatever color the label
        // already had.
        switch (HeroInfo.Config.quality)
        {
            case 0:
                HeroNameLabel.Color = new Color32(0xFF, 0xF3, 0xBE, 255);
                break;
            case 1:
                HeroNameLabel.Color = new Color32(0xFF, 0x35, 0x9E, 255);
                break;
            case 2:
                HeroNameLabel.Color = new Color32(0xFF, 0xB0, 0x34, 255);
                break;
            case 3:
                HeroNameLabel.Color = new Color32(0x6A, 0xCA, 0xFF, 255);
                break;
            default:
                break;
        }
        string Power = CommonUtil.Strcat("{0}：{1}", StrDict.GetStr("rarity"), HeroInfo.Config.rarity);
        HeroPowerLabel.Text = Power;
        if (!levelBaseSaved)
        {
            levelBaseLocal = HeroLevelLabel.transform.localPosition;
            levelTitleBaseLocal = HeroLevelTitleLabel.transform.localPosition;
            levelBaseSaved = true;
        }
        // Restoring the saved base first keeps the offset applied below from stacking on top of
        // the previous refresh.
        HeroLevelLabel.transform.localPosition = levelBaseLocal;
        HeroLevelTitleLabel.transform.localPosition = levelTitleBaseLocal;
        Vector3 levelPosition = HeroLevelLabel.transform.position;
        Vector3 levelTitlePosition = HeroLevelTitleLabel.transform.position;
        //计算名字的长度
        int nameLength = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(Name).Length;
        // Offset is 0.02 per byte, capped at 0.48: 6 bytes gives 0.12, and the cap is reached at
        // 24 bytes (eight CJK characters).
        float addX = (( nameLength * 0.02f) <= 0.48f) ? (nameLength * 0.02f) : 0.48f;
        levelPosition.x += addX;
        levelTitlePosition.x += addX;
        HeroLevelTitleLabel.transform.position = levelTitlePosition;
        HeroLevelLabel.transform.position = levelPosition;
        HeroLevelLabel.Text = HeroInfo.Level.ToString();
        PieceSpriteControl.IsVisible = true;
        PieceSpriteControl.SpriteName = CateToIcon[HeroInfo.Config.category];
        PieceSpriteControl.Width = 45;
        PieceSpriteControl.Height = 46;
        CommonUtil.SetIcon(HeroIconSprit, 4, HeroInfo.typeID);
        // Only one mark is shown, checked in the order equip, cheer, defend; with none of the
        // three orders positive the mark is hidden.
        if (HeroInfo.EquipOrder > 0)
        {
            HeroMarkSprit.IsVisible = true;
            HeroMarkSprit.SpriteName = "on_equip";
        }
        else if (HeroInfo.CheerOrder > 0)
        {
            HeroMarkSprit.IsVisible = true;
            HeroMarkSprit.SpriteName = "on_cheer";
        }
		else if (HeroInfo.TaishouOrder > 0)
        {
            HeroMarkSprit.IsVisible = true;
            HeroMarkSprit.SpriteName = "on_defend";
		}
        else
            HeroMarkSprit.IsVisible = false;
        // The left button is hidden for EquipOrder 1; other heroes get the upgrade caption.
        if (HeroInfo.EquipOrder == 1)
        {
            HeroLeftBtn.IsVisible = false;
        }
        else
        {
            HeroLeftBtn.Text = StrDict.GetStr("upgrade_btn");
        }
        HeroRightBtn.Text = StrDict.GetStr("advance_btn");
        QuestUIHandle.PopComplete();
    }
	//计算前面对齐还是后面对齐的
	private float calLevelPadding(string str)
	{
		char[] chrs = str.ToCharArray();
		float result = 0f;

		foreach(char c in chrs){
			if(isChinese(c))
				result += 0.06f;
			else result += 0.03f;
		}

		result = (result <= 0.48f) ? result : 0.48f;
		return result;
	}
	/// <summary>
	/// True only when the character's code lies in U+4E00 to U+9FBF inclusive, most of the CJK
	/// Unified Ideographs block.
	/// </summary>
	private bool isChinese(char cr)
	{
		int start = System.Convert.ToInt32("4E00", 16);
		int end = System.Convert.ToInt32("9FBF", 16);
		int intTemp = System.Convert.ToString((int)cr, 10).ToInt();
		if (intTemp >= start && intTemp <= end)
		{
			return true;
		}

		return false;
	}
    //初始化碎片
    private void InitOnePiece()
    {
        // Fragments always register handlers, since HeroInfo is null and the IsZhulu early return
        // only applies to heroes.
        RegisterEvent(false);

        Vector3 Position = HeroPowerLine.RelativePosition;
        HeroPowerLine.SetRelativePosition(new Vector3(Position.x + 15, Position.y, Position.z));
        HeroLevelLabel.IsVisible = false;
        HeroLevelTitleLabel.IsVisible = false;
        string Name = CommonUtil.GetObjectName(4, PieceInfo.typeId);
        // The fragment label is the hero's name followed by the localized fragment suffix.
        HeroNameLabel.Text = CommonUtil.Strcat("{0}{1}", Name, StrDict.GetStr("fragment"));
        switch (PieceInfo.quality)
        {
            case 0:
                HeroNameLabel.Color = new Color32(0xFF, 0xF3, 0xBE, 255);
                break;
            case 1:
                HeroNameLabel.Color = new Color32(0xFF, 0x35, 0x9E, 255);
                break;
            case 2:
                HeroNameLabel.Color = new Color32(0xFF, 0xB0, 0x34, 255);
                break;
            case 3:
                HeroNameLabel.Color = new Color32(0x6A, 0xCA, 0xFF, 255);
                break;
            default:
                break;
        }
        QualitySprite.SpriteName = CateToSprite[PieceInfo.quality];
        // The localized piece_count string serves as the format, filled with the owned count and
        // the count needed to compose.
        string Power = CommonUtil.Strcat(StrDict.GetStr("piece_count"), PieceInfo.count, PieceInfo.composeCount);
        HeroPowerLabel.Text = Power;
        PieceSpriteControl.IsVisible = true;
        PieceSpriteControl.SpriteName = "hero_fragment";
        PieceSpriteControl.Width = 70;
        PieceSpriteControl.Height = 66;
        CommonUtil.SetIcon(HeroIconSprit, 4, PieceInfo.typeId);
        HeroLeftBtn.Text = StrDict.GetStr("compose_name_btn");
        HeroRightBtn.Text = StrDict.GetStr("piece_view_btn");
        // Collected 1 enables the compose button and attaches a splash effect at its center; any
        // other value grays out and disables it, so OnClickCompose cannot fire from a click.
        if (PieceInfo.collected == 1)
        {
            HeroPowerLabel.Color = new Color32(85, 200, 40, 255);
            HeroLeftBtn.IsGray = false;
            HeroLeftBtn.IsEnabled = true;
            HeroMarkSprit.IsVisible = false;
            GameObject splash = CommonUtil.GetGo("Effect/_UIEffects/UI_btn_splash");
            CommonUtil.GoAddChild(HeroLeftBtn.gameObject, splash);
            splash.transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            HeroPowerLabel.Color = new Color32(203, 168, 146, 255);
            HeroLeftBtn.IsGray = true;
            HeroLeftBtn.IsEnabled = false;
            HeroMarkSprit.IsVisible = false;
        }
    }

	//这个是升级的页面
    private void OnClickHeroUpgrade(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Opens the upgrade page for this hero's ID; the callback redraws this row through
        // InitOneHero so the new level and stars show.
        QianghuaUIHandle.CreateQianghua(RootPanel, HeroInfo.ID, () =>
        {
            InitOneHero();
        });
    }
	//这个是进阶的页面
    private void OnClickHeroAdvance(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Opens the advance page with the same refresh callback; the last argument is passed as
        // null.
        JinjieUIHandle.CreateJinjie(RootPanel, HeroInfo.ID, () =>
        {
            InitOneHero();
        },null);
    }
    private void OnClickHeroInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Opens the hero detail view and redraws this row through the same callback.
        HeroUIHandle.CreateHeroUI(HeroInfo.ID, () =>
        {
            InitOneHero();
        }, 3);
    }
    private void OnClickSource(dfControl control, dfMouseEventArgs mouseEvent)
    {
        HeroSourceUIHandler.Create(RootPanel.gameObject, PieceInfo.typeId);
    }

    private void OnClickCompose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Shows the waiting indicator before the request goes out, since the compose result comes
        // back from the server rather than from this method.
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Dictionary<string, object> msgDic = new Dictionary<string, object>() 
        { 
            { "object_type", 10 }, 
            { "type_id", PieceInfo.typeId }
        };
        // The message carries object type 10 and the fragment's type ID as its two fields.
        Network.SendCommonMsg(eMsgEventID.eMsgEventID_HeroDebrisCompose, msgDic);
    }
    private void OnClickPieceInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Shows the info view for the fragment's type ID under object type 10, the same type sent
        // in the compose message.
        CommonUtil.ShowInfo(10, PieceInfo.typeId);
    }
}
