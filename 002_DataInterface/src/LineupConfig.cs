/*
 * Static lineup constants and lookup tables. The two order-open maps stay empty until init fills
 * them from role_level_config.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public static class LineupConfig
{
	public static int FateCount = 6;
	public static int PropertyCount = 4;
	public static int EquipCortegeCount = 6;
	public static int CheerCortegeCount = 8;
	public static int EquipCount = 8; // 装备数
	public static int MaxAdvanceLevel = 8; // 追随开启等级 和 还需增加战力 上限
	public static List<int> PropertyList = new List<int>(){eHeroAttr.eHeroAttr_CriRate,
															eHeroAttr.eHeroAttr_CriDamage,
															eHeroAttr.eHeroAttr_DoubleRate,
															eHeroAttr.eHeroAttr_HarmfulSkillRate};

	public static Dictionary<int, int> EquipOrderOpenLevel = new Dictionary<int, int> (); // 英雄等级到装备开启格子数的映射
	public static Dictionary<int, int> CheerOrderOpenLevel = new Dictionary<int, int> (); // 英雄等级到追随格子开启等级的映射

	/// <summary>
	/// Index 0 maps to an empty string, so valid category and type values run from 1 to 4.
	/// </summary>
	public static List<string> CateToSprite = new List<string> (){"", "jia", "yi", "bing", "ding"};
	public static List<string> TypeToSprite = new List<string>() {"", "lineup_1", "lineup_2", "lineup_3", "lineup_4"};

	/// <summary>
	/// The property and value maps share keys 1 to 8, so both must be read with the same key.
	/// </summary>
	public static Dictionary<int, string> CheerEffectPropertyMap = new Dictionary<int, string>(){{1, "damage"},{2, "armor"}, {3, "magicResist"}, {4, "hitPoint"}, 
		{5, "damage"},{6, "armor"}, {7, "magicResist"}, {8, "hitPoint"}, };
	public static Dictionary<int, string> CheerEffectValueMap = new Dictionary<int, string>(){{1, "50"},{2, "50"}, {3, "50"}, {4, "100"}, 
		{5, "100"},{6, "100"}, {7, "100"}, {8, "300"}, };

	public static void init()
	{
		// Returns early once the maps are filled, so repeated calls do no work. If the config
		// yields no rows, the maps stay empty and every call reads the config again.
		if (EquipOrderOpenLevel.Count > 0) {
			return;
		}

		JArray roleLevelConfig = JSONConfigManager.GetArrayConfigData ("role_level_config");
		// Row i stands for level i + 1, and only the first level at which a count value appears is
		// kept. For example, cortege_count values 1, 1, 2 give {1: 1, 2: 3}, so each map goes from
		// a count to the level where that count is first reached.
		for (int i = 0; i < roleLevelConfig.Count; i++) {
			JObject levelConfigItem = roleLevelConfig[i] as JObject;
			int equipOrderNum = (int)levelConfigItem["cortege_count"];
			int cheerOrderNum = (int)levelConfigItem["cheer_cortege_count"];
			if (!EquipOrderOpenLevel.ContainsKey(equipOrderNum)) {
				EquipOrderOpenLevel.Add(equipOrderNum, (i + 1));
			}
			if (!CheerOrderOpenLevel.ContainsKey(cheerOrderNum)) {
				CheerOrderOpenLevel.Add(cheerOrderNum, (i+1));
			}
		}
	}
}
