/*
 * Reads and caches where each item type can be obtained, names each source, and opens the screen a
 * source row points to. GetSourceConfig builds, from the equip_output config, a map from output
 * type to its tagSourceData entries and keeps it in AllSourceList by type id. GetSourceName and
 * OnJumpSourceTarget both dispatch on output type to a tollgate, activity or shop helper. The jump
 * helpers first compare the player level with the source's level and show a hint instead of
 * navigating when it is too low.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public static class SourceUtil
{
	//全部的产出列表
	public static Dictionary<int, Dictionary<int, List<tagSourceData>>> AllSourceList =
		new Dictionary<int, Dictionary<int, List<tagSourceData>>>();

	/// <summary>
	/// 获取对应类型的来源列表
	/// </summary>
	/// <param name="TypeID">填入类型ID</param>
	/// <returns>来源列表，键为产出类型，1为关卡，2为活动，3为商店</returns>
	public static Dictionary<int, List<tagSourceData>> GetSourceConfig(int TypeID)
	{
		//如果缓存中有该ID的来源，则直接返回
		if (AllSourceList.ContainsKey(TypeID))
		{
			// Cached maps are returned by reference, so a caller that sorts or edits the lists
			// changes the cache for every later caller.
			return AllSourceList[TypeID];
		}

		Dictionary<int, List<tagSourceData>> SourceList =
			new Dictionary<int, List<tagSourceData>>();

		JArray JA = JSONConfigManager.GetConfigData("equip_output")[TypeID.ToString()] as JArray;
		// A type with no config entry gets a new empty map that is not cached, so the config is
		// read again on the next call.
		if (JA == null)
		{
			//该类型的装备，没有对应的产出表，则直接返回空表
			return SourceList;
		}

		// Entries are grouped by output_type in config order, and each group's list is created the
		// first time that type appears. All four fields go through Convert.ToInt32.
		for (int I = 0; I < JA.Count; I++)
		{
			JObject JObj = JA[I] as JObject;
			int outputType = System.Convert.ToInt32(JObj["output_type"]);
			int mainIndex = System.Convert.ToInt32(JObj["main_index"]);
			int subIndex = System.Convert.ToInt32(JObj["sub_index"]);
			int level = System.Convert.ToInt32(JObj["level"]);

			tagSourceData sourceData = new tagSourceData(outputType, mainIndex, subIndex, level);
			if (!SourceList.ContainsKey(outputType))
			{
				List<tagSourceData> SList = new List<tagSourceData>();
				SourceList.Add(outputType, SList);
			}
			SourceList[outputType].Add(sourceData);
		}

		//将配置放入缓存
		AllSourceList.Add(TypeID, SourceList);

		return SourceList;
	}

	/// <summary>
	/// 获取关卡名字
	/// </summary>
	/// <param name="mainIndex">0为scenario</param>
	/// <param name="subIndex"></param>
	/// <returns></returns>
	public static string GetTollgateName(int mainIndex, int subIndex)
	{
		// The scenario main index gets one shared label. Any other main index is named through a
		// key built from subIndex alone.
		if (mainIndex == (int)TollgateType.TT_scenario)
		{
			string sName = StrDict.GetStr("tollgate_prize");
			return sName;
		}
		string bossName = StrDict.GetStr("TOLLGATE_NAME_"+subIndex);

		return bossName;
	}

	public static string GetActivityName(int mainIndex, int subIndex)
	{
		string activityName = StrDict.GetStr("source_name_activity_" + mainIndex);
		return activityName;
	}

	public static string GetShopName(int mainIndex, int subIndex)
	{
		string shopName = StrDict.GetStr("source_name_shop_" + mainIndex);
		return shopName;
	}


	/// <summary>
	/// 获取对应产出类型的名字
	/// </summary>
	/// <param name="outputType">1为关卡，2为活动，3为商店</param>
	/// <param name="mainIndex"></param>
	/// <param name="subIndex"></param>
	/// <returns></returns>
	public static string GetSourceName(int outputType, int mainIndex, int subIndex)
	{
		switch ((eSourceType)outputType)
		{
			case eSourceType.eSourceType_Tollgate:
				return GetTollgateName(mainIndex, subIndex);
			case eSourceType.eSourceType_Activity:
				return GetActivityName(mainIndex, subIndex);
			case eSourceType.eSourceType_Shop:
				return GetShopName(mainIndex, subIndex);
			default:
				Print.Ef("错误的产出类型:[{0}]", outputType);
				// An unknown output type is logged and given a fixed fallback label, so the slot
				// still shows text.
				return "暂无来源";
		}
	}

	public static void OnSwitchTollgate(int mainIndex, int subIndex, int level)
	{
		// Each jump helper starts with the same gate: below the source's level, a hint with the
		// required level is shown and nothing opens.
		if (GameData.PlayerLevel < level)
		{
			CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("activity_less_level"), level));
			return;
		}
		// Only positive main indexes navigate. When SetTargetTollgate returns false, the tollgate
		// screen is not created and a hint is shown instead.
		if (mainIndex > 0)
		{
			if (TollgateUIHandle.SetTargetTollgate(mainIndex, subIndex))
			{
				TollgateUIHandle.Create();
			}
			else
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("tollgate_not_open"), level));
			}
		}
	}
	/*
	 1排位赛，2夺宝赛，3副本，4探险，5冒险，6公会战，7杀常典兵，8楼兰猎人，9时空猎人，10剿灭猎手，11阵容升星引导
	 */
	public static void OnSwitchActivity(int mainIndex, int subIndex, int level)
	{
		if (GameData.PlayerLevel < level)
		{
			CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("activity_less_level"), level));
			return;
		}

		// Activity ids 3, 4 and 19 open one screen, and 6 and 20 share another. Ids 9 to 13 are
		// accepted without opening anything, and any other id is only logged.
		switch (mainIndex)
		{
			//类型1为排位赛，跳转到pvp界面
			case 1:
				HeroRank.Create();
				break;
			//类型2为夺宝赛时，跳转到夺宝界面
			case 2:
				DuobaoSelectUIHandle.Create(null);
				break;
			//类型3为副本，跳转到副本界面
			//类型4为探险，跳转到探险界面
			//类型19为天界之战，跳转到天界之战主界面
			case 3:
			case 4:
			case 19:
				ZhuLuViewHandler.Create(false);
				break;
			//类型5为冒险（漫夷宝贝），跳转到漫夷宝贝主界面
			case 5:
				ManyiUI.Create();
				break;
			//类型6为公会战（弑神之战），跳转到弑神之战主界面
			case 6:
			//类型20为一骑讨,跳转到一骑讨界面
			case 20:
				GGZJMainHandle.Create(false);
				break;
			//类型7为杀常典兵，跳转到常典兵主界面
			case 7:
				Shachangdianbing.CreateShachangdianbing(false);
				break;
			//类型8为楼兰猎手，跳转到楼兰猎手主界面
			case 8:
				LouLanUIHandle.Create();
				break;
			//类型9为时空猎人
			case 9:
				break;
			//类型10为剿灭猎手
			case 10:
				break;
			//类型11为阵容升星引导
			case 11:
				break;
			//类型12为智慧之书
			case 12:
				break;
			//类型13为通行证获取
			case 13:
				break;
			default:
				Print.Pf("错误的玩法类型:[{0}]", mainIndex);
				break;
		}

	}


	public static void OnSwitchShop(int mainIndex, int subIndex, int level, dfControl source)
	{
		if (GameData.PlayerLevel < level)
		{
			CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("activity_less_level"), level));
			return;
		}
		// The hub opens on the screen the source row is on (its top control), which the player sees;
		// the main city may be hidden under another view.
		dfControl top = source;
		while (top.Parent != null) top = top.Parent;
		ShopUnionUIHandle.Create(top.gameObject);
	}


	public static void OnJumpSourceTarget(dfControl control, dfMouseEventArgs args)
	{
		// The Tag is the tagSourceData set on the slot in EquipSourceUIHandler.OnSwitchPage. The
		// shop case also passes the clicked control, so the shop opens under that row's top-level
		// control.
		tagSourceData targetData = control.Tag as tagSourceData;

		switch ((eSourceType)targetData.OutputType)
		{
			case eSourceType.eSourceType_Tollgate:
				OnSwitchTollgate(targetData.MainIndex, targetData.SubIndex, targetData.Level);
				break;
			case eSourceType.eSourceType_Activity:
				OnSwitchActivity(targetData.MainIndex, targetData.SubIndex, targetData.Level);
				break;
			case eSourceType.eSourceType_Shop:
				OnSwitchShop(targetData.MainIndex, targetData.SubIndex, targetData.Level, control);
				break;
			default:
				Print.Ef("错误的产出类型:[{0}]", targetData.OutputType);
				break;
		}
	}
}
