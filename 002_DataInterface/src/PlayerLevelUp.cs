/*
 * Runs the player level-up screen. Create adds the prefab to the last entry of
 * dfGUIManager.ActiveManagers and passes the new root and the callback to
 * ResourceManager.LoadScript, naming this script and its Init method; Unity's Start then runs
 * LevelUP. LevelUP clears the GameData level-up flag, looks up the named child controls, fills in
 * the level labels and places the hero model with its win animation. It also schedules four
 * stat-gain hint lines at staggered delays and fills the prize slots from the role level config.
 * The continue button shows after the last hint, and clicking it destroys the panel and invokes
 * the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;

public class PlayerLevelUp : MonoBehaviour
{
	public dfControl PlayerLelvelUpControl;//跟节点
	public CallBackVoid callBack;
	public dfControl continueButton;//跟节点下得继续按钮
	private Dictionary<string,string> dfNameDic;//控件名和路径
	private Dictionary<string,dfControl> dfControlDic;
	HeroModel playerModel;//主场景主角模型
	
	public static void Create(dfControl rootPanel, CallBackVoid callBack)
    {
		dfGUIManager dfGUIManager = dfGUIManager.ActiveManagers.LastOrDefault();
	    dfControl PlayerLelvelUpControl = dfGUIManager.AddPrefabConcentric("UIPanel/FightUI/PlayerLevelUp");
		ResourceManager.Instance.LoadScript(PlayerLelvelUpControl.gameObject,"PlayerLevelUp","Init",new object[] {PlayerLelvelUpControl,callBack});
    }
	
	/// <summary>
	/// Must run before Start, because LevelUP searches children of PlayerLelvelUpControl and Close
	/// invokes callBack.
	/// </summary>
	public void Init(dfControl PlayerLelvelUpControl, CallBackVoid callBack)
	{
		this.PlayerLelvelUpControl = PlayerLelvelUpControl;
		this.callBack = callBack;
	}
	
	void Start()
	{
		LevelUP();
	}
	
	public void LevelUP()
	{
		GameData.IsLevelUp = false;//关闭升级奖励结算
		
		// The button is found under this component's own GameObject, not under the stored root. It
		// is hidden near the end of LevelUP and shown again by ContinueVistble.
		continueButton = base.gameObject.transform.Find("ContinuePanel").gameObject.GetComponent<dfControl>();//继续按钮提前赋值，在最后隐藏和显示
		
		dfNameDic = new Dictionary<string, string>()
		{
				{"Left_lv","LevelUpBox/player_level/Left_lv"},
				{"Left_lv_value","LevelUpBox/player_level/Left_lv_value"},
				{"Right_lv_value","LevelUpBox/player_level/Right_lv_value"},
				{"Right_lv","LevelUpBox/player_level/Right_lv"},
				{"player_level","LevelUpBox/player_level"},
				{"PrizeTip","LevelUpBox/PrizeTip"},
				{"PrizeIcon1","LevelUpBox/PrizeIcon1"},
				{"PrizeIcon2","LevelUpBox/PrizeIcon2"},
				{"bkg","bkg"},
		};
        dfControlDic = new Dictionary<string, dfControl>();
		// Every path in dfNameDic must exist under the root, since Transform.Find returns null for
		// a missing child and the .gameObject access would then throw.
		foreach(var kv in dfNameDic)
		{
			var ctl = PlayerLelvelUpControl.transform.Find(kv.Value).gameObject.GetComponent<dfControl>();	
			dfControlDic.Add(kv.Key,ctl);
		}
		(dfControlDic["bkg"] as dfTextureSprite).Texture = ResourceManager.Instance.LoadResource("Bkg/View/jinjie_bkg") as Texture;//进阶界面背景
		
		// The right label shows the current GameData.PlayerLevel and the left label shows one
		// less, so at level 12 the left reads 11 and the right reads 12.
		int lv_after = GameData.PlayerLevel - 1;
		int lv_before = GameData.PlayerLevel;
		(dfControlDic["Right_lv_value"] as dfLabel).Text = lv_before.ToString();//进阶界面右侧王冠等级
		(dfControlDic["Left_lv_value"] as dfLabel).Text = lv_after.ToString();//进阶界面左侧王冠等级
		
		
		//从Hero目录加载武将模型
		playerModel = HeroModel.CreateByTypeID(GameData.roleCortege.typeID);
		playerModel.transform.parent = PlayerLelvelUpControl.transform;
		playerModel.SetLayer("GUI");
		playerModel.SetLocalPosition(new Vector3(0f, -0.39f, -0.32f));
		playerModel.SetLocalScale(new Vector3(0.58f, 0.58f, 0.58f));
		playerModel.SetLocalRotation(new Vector3(0f, 150f, 0f));
		playerModel.SetAnimatorTrigger(HashIDs.Instance.winTrigger);
		// The four hints appear 0.2, 0.7, 1.2 and 1.7 s later. Each is a StrDict template filled
		// with one per-level delta from the current role's cortege config.
		StartCoroutine(ShowOnePorperty(string.Format(StrDict.GetStr("hp_up"),CortegeProperty.GetCortegeConfig(GameData.roleCortege.typeID).deltaMaxHp),0.2f));
		StartCoroutine(ShowOnePorperty(string.Format(StrDict.GetStr("attack_up"),CortegeProperty.GetCortegeConfig(GameData.roleCortege.typeID).deltaPhysicalAttack),0.7f));
		StartCoroutine(ShowOnePorperty(string.Format(StrDict.GetStr("PhysicalDefence_up"),CortegeProperty.GetCortegeConfig(GameData.roleCortege.typeID).deltaPhysicalDefence),1.2f));
		StartCoroutine(ShowOnePorperty(string.Format(StrDict.GetStr("MagicDefence_up"),CortegeProperty.GetCortegeConfig(GameData.roleCortege.typeID).deltaMagicDefence),1.7f));
		playerModel.UnlitTexture();//模型纹理高亮问题
		
		ShowLevelupPrize();
		continueButton.Click += new MouseEventHandler(Close);
		continueButton.SetVisible(false);
		// The 1.7 s delay equals the last hint's delay, so continue appears together with the
		// final stat line.
		StartCoroutine(ContinueVistble(1.7f));
		Tutorial.GetInstance().ProcessLevelUp(0);
	}
	//显示升级奖励
	private void ShowLevelupPrize()
	{
		JArray levelConfigs = JSONConfigManager.GetArrayConfigData("role_level_config");
		// The config array is indexed directly by PlayerLevel, so the entry at position N holds
		// the prize for reaching level N.
		JObject content = levelConfigs[GameData.PlayerLevel] as JObject;
		JArray itemArray = content["level_up_prize"] as JArray;
		// With no prize, the level block moves to y=75 and the tip and both icons are hidden. With
		// prizes, the block sits at y=20 instead.
		if(itemArray==null || itemArray.Count==0)
		{
			dfControlDic["player_level"].SetRelativePosition(new Vector3{x=500f,y=75f,z=0f});
			dfControlDic["PrizeTip"].IsVisible = false;
			(dfControlDic["PrizeIcon1"] as dfSprite).IsVisible = false;
			(dfControlDic["PrizeIcon2"] as dfSprite).IsVisible = false;
			return;
		}
		dfControlDic["player_level"].SetRelativePosition(new Vector3{x=500f,y=20f,z=0f});
		dfControlDic["PrizeTip"].IsVisible = true;
		// There are only two icon slots. A single prize hides PrizeIcon2, and prizes after the
		// second are not shown.
		for(int i=0;i<2;i++)
		{
			dfSprite rewardIcon = dfControlDic[string.Format("PrizeIcon{0}",i+1)] as dfSprite;
			JObject prize = i < itemArray.Count ? itemArray[i] as JObject : null;
			if(prize!=null)
			{
				int object_type = (int)prize["object_type"];
				int attach_type = (int)prize["attach_type"];
				CommonUtil.SetIcon(rewardIcon,object_type,attach_type,false);
				rewardIcon.IsVisible = true;
			}
			else
			{
				rewardIcon.IsVisible = false;
			}
		}
	}
	
	//进阶界面设置延迟
	private IEnumerator ContinueVistble(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		continueButton.SetVisible(true);
	}
	
	//单个属性渐变
	private IEnumerator ShowOnePorperty(string text,float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		// Each hint is a new prefab instance at the same relative position (500, 250).
		dfControl hintLine = PlayerLelvelUpControl.AddPrefab("UIPanel/MingjiangUI/attr_hintfly");
		hintLine.RelativePosition = new Vector3 {x=500f, y=250f, z=0f};
		(hintLine as dfLabel).Text = text;
	}
	
	public void Close(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Unhooking before Destroy works because a new delegate for the same method and target
		// compares equal to the one added in LevelUP.
		continueButton.Click -= new MouseEventHandler(Close);
		Destroy(PlayerLelvelUpControl.gameObject);
		if (callBack != null)
        {
            callBack.Invoke();
        }
		
	}
}
