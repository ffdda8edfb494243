/*
 * Turns server fight messages, which are dictionaries of string values, into HeroData lists, and
 * uses them in two ways: to compute a fight's result offline or to set up a live fight.
 * GetFightData stores the message, id, type and seed in static fields and sets isPVP. It then
 * fills the static attackList and defenceList through GetFightList, queues models, skill effects
 * and skill configs into ResourceLoader, and loads a scene. CalculateFightResult instead builds
 * its own lists and runs a seeded FightController through each defence wave in turn. isPVP must be
 * set before the loading helpers run, because they choose between the PvP skill and the three
 * main-hero skills by it.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// Every member shown is static, so state set by one call, such as fightType or isPVP, is seen by
/// every later call.
/// </summary>
public class FightHandle : MonoBehaviour {

	// Server fight types (as in the global FightType) under the names the fight screens use. The
	// screens tie 1 to the tollgate, 8 to ZhuLu's city fight and 15 to the family guard battle; the
	// others name no screen and take unused numbers.
	public enum FightType
	{
		FIGHT_TYPE_GENERAL_COMBAT = 1,
		FIGHT_TYPE_WIELD_HERO = 8,
		FIGHT_TYPE_FAMILY_PVP = 15,
		FIGHT_TYPE_CITY_ACTIVITY = 21,
		FIGHT_TYPE_KINGPVP = 22,
		FIGHT_TYPE_TRAIL_FIELD = 23,
		FIGHT_TYPE_WAVE_CHALLENGE = 24,
		FIGHT_TYPE_GOLD_HERO = 25,
		FIGHT_TYPE_EXP_HERO = 26,
	}
	// The "FightType" FightEndMsg gives the end screen for each reply it handles.
	public const int TYPE_OF_MANYI_BOSS = 2;
	public const int TYPE_OF_RANK = 4;
	public const int TYPE_OF_CITY = 8;
	public const int TYPE_OF_GGZJ = 11;
	public const int TYPE_OF_GANG_BOSS = 12;
	
	/// <summary>
	/// Filled by GetFightData with the living heroes of "attack_lineup"; it is cleared and reused
	/// on each call.
	/// </summary>
	public static List<HeroData> attackList;
	/// <summary>
	/// One inner list per defence wave, in wave order "1", "2" and so on.
	/// </summary>
	public static List<List<HeroData>> defenceList;
	/// <summary>
	/// Emptied and rebuilt by each SetFightPrize call.
	/// </summary>
	public static List<FightLoot> prizeTableList = new List<FightLoot>();
	/// <summary>
	/// Default scene pool; GetFightData picks one entry uniformly, so "junying", listed twice, is
	/// chosen 2 times in 9.
	/// </summary>
	public static List<string> sceneDef = new List<string>{
		"qiuling",
		"changcheng",
		"bingshan",
		"cunzhuang",
		"junying",
		"hebian",
		"gongdian",
		"junying",
		"zhulin",
	};
	
	public static FightEndCallBack endCallback;
	public static FightEndCallBackEx endCallbackEx;
	
	/// <summary>
	/// The whole message last passed to GetFightData.
	/// </summary>
	public static Dictionary<string, object> fightMsg;
	public static int fightID;
	public static int fightType;
	public static int fightSeed;
    /// <summary>
    /// Set by GetFightData from fightType and read by AddHeroSkillConfigTask and the effect
    /// helpers.
    /// </summary>
    public static bool isPVP;
	static System.Action ky;

	/// <summary>
	/// Splits on sp and parses each piece, so "3,5,7" with ',' gives {3,5,7}; an empty piece, as
	/// from a trailing separator, throws FormatException.
	/// </summary>
	public static int[] ConvertToIntArray(string source, char sp) {
		string[] sp_list = source.Split(sp);
		int[] result = new int[sp_list.Length];
		for (int i = 0; i < sp_list.Length; ++i) {
			result[i] = System.Convert.ToInt32(sp_list[i]);
		}
		return result;
	}
	
	/// <summary>
	/// Turns 1-based positions into 0-based indices: "1|3|2" gives {0,2,1}.
	/// </summary>
	public static int[] ConvertToSkillSeq(string source) {
		string[] s_skillOrders = source.Split('|');
		int[] skillOrders = new int[s_skillOrders.Length];
		for (int i = 0; i < s_skillOrders.Length; ++i)
            skillOrders[i] = System.Convert.ToInt32(s_skillOrders[i]) - 1;
		return skillOrders;
	}

	public static int ConvertToInt(object value) {
		return (int)System.Convert.ToDouble(value as string, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public static float ConvertToFloat(object value) {
		return (float)System.Convert.ToDouble(value as string, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Parses integers only, with no culture, so "12.5" throws FormatException, unlike
	/// ConvertToInt; a non-string value gives 0.
	/// </summary>
	public static long ConvertToLong(object value) {
		return System.Convert.ToInt64(value as string);
	}
	
	/// <summary>
	/// Every key read here must be present in data, or the indexer throws KeyNotFoundException.
	/// </summary>
	public static HeroData ConvertToHeraData(Dictionary<string, object> data) {
		HeroData heroData = new HeroData();
		
		heroData.ID = ConvertToLong(data["id"]);
		heroData.TypeID = ConvertToInt(data["type_id"]);
		heroData.Level = ConvertToInt(data["level"]);
		heroData.EquipOrder = ConvertToInt(data["equip_order"]);
		heroData.BaseMaxHP = ConvertToLong(data["max_hp"]);
		heroData.BasePhysicalDamage = ConvertToInt(data["physical_attack"]);
		heroData.BaseMagicDamage = ConvertToInt(data["magic_attack"]);
		heroData.BasePhysicalDefence = ConvertToInt(data["physical_defence"]);
		heroData.BaseMagicDefence = ConvertToInt(data["magic_defence"]);
		heroData.AbsoluteDamage = ConvertToInt(data["absolute_damage"]);
		heroData.AbsoluteDefence = ConvertToInt(data["absolute_defence"]);
		heroData.BaseHitValue = ConvertToInt(data["veracity"]);
		heroData.BaseDodgeValue = ConvertToInt(data["duck"]);
		heroData.BaseHitChance = ConvertToFloat(data["veracity_rate"]);
		heroData.BaseDodgeChance = ConvertToFloat(data["duck_rate"]);
		heroData.BaseCriticalValue = ConvertToInt(data["erupt_value"]);
		heroData.BaseResistCriticalValue = ConvertToInt(data["against_erupt_value"]);
		heroData.BaseCriticalChance = ConvertToFloat(data["erupt_rate"]);
		heroData.BaseResistCriticalChance = ConvertToFloat(data["against_erupt_rate"]);
		heroData.BaseCriticalDamage = ConvertToInt(data["erupt_damage"]);
		heroData.BaseResistCriticalDamage = ConvertToInt(data["erupt_tenacity"]);		
		heroData.CureEffect = ConvertToInt(data["cure_effect"]);
		heroData.CureEffectRate =  ConvertToFloat(data["cure_effect_rate"]);
		heroData.BaseMoveSpeed = (float)ConvertToInt(data["move_speed"]);
		heroData.AttackPlusPower = ConvertToInt(data["attack_reply"]);
        heroData.CurrentPower = ConvertToInt(data["cur_energy"]);
        heroData.CurrentHP = ConvertToLong(data["cur_hp"]);
        heroData.PowerPerSecond = ConvertToInt(data["auto_reply"]);
        // Must be a '|'-separated string; a missing or non-string value leaves null and Split
        // throws.
        heroData.SkillSeq = ConvertToSkillSeq(data["cycle_skill_order"] as string);
        heroData.NormalSkillID = ConvertToInt(data["normal_skill_id"]);
		heroData.TalentSkillID = ConvertToInt(data["talent_skill_id"]);
		heroData.TalentSkillLevel = ConvertToInt(data["talent_skill_level"]);
		heroData.AwakeSkillID = ConvertToInt(data["awake_skill_id"]);
		heroData.AwakeSkillLevel = ConvertToInt(data["awake_skill_level"]);
		heroData.TalismanAbsoluteDamageRate = ConvertToInt(data["talisman_absolute_damage_rate"]);
		heroData.TalismanAbsoluteDefenceRate = ConvertToInt(data["talisman_absolute_defence_rate"]);
		// The three slots keep the key order attack, defence, all; the level and plus-level arrays
		// below follow the same order.
		heroData.MainHeroSpID = new int[3];
		heroData.MainHeroSpID[0] = ConvertToInt(data["big_attack_skill_id"]);
		heroData.MainHeroSpID[1] = ConvertToInt(data["big_defence_skill_id"]);
		heroData.MainHeroSpID[2] = ConvertToInt(data["big_all_skill_id"]);
		heroData.MainHeroSpLevel = new int[3];
		heroData.MainHeroSpLevel[0] = ConvertToInt(data["big_attack_skill_level"]);
		heroData.MainHeroSpLevel[1] = ConvertToInt(data["big_defence_skill_level"]);		
		heroData.MainHeroSpLevel[2] = ConvertToInt(data["big_all_skill_level"]);
		heroData.MainHeroSpPlusLevel = new int[3];
		heroData.MainHeroSpPlusLevel[0] = ConvertToInt(data["big_attack_plus_skill_level"]);
		heroData.MainHeroSpPlusLevel[1] = ConvertToInt(data["big_defence_plus_skill_level"]);		
		heroData.MainHeroSpPlusLevel[2] = ConvertToInt(data["big_all_plus_skill_level"]);
		heroData.PvPSkillID = ConvertToInt(data["pvp_auto_skill_id"]);
		heroData.PvPSkillLevel = ConvertToInt(data["pvp_auto_skill_level"]);
		// Shifted to 0-based like SkillSeq, so type 1 gives index 0 and a 0 gives -1.
		heroData.PVPSkillIndex = ConvertToInt(data["pvp_auto_skill_type"]) - 1;
		heroData.BaseConfigAttackRange = ConvertToInt(data["damage_scope"]);
		int attackSpeed = ConvertToInt(data["attack_speed"]);
		// Example: attack_speed 50 gives 50 * 0.03 = 1.5, which GetGameTime then converts.
		float realAttackSpeed = attackSpeed * 0.03f;
		heroData.BaseAttackSpeed = (float)FightController.GetGameTime(realAttackSpeed);

		// Kept raw; AddHeroSkillConfigTask later splits it on '|' into skill IDs.
		heroData.HeroTalentList = data["open_talent"] as string;		
		
		return heroData;
	}
	
	/// <summary>
	/// Both sections are keyed "1" to N and walked by count, so a gap in the numbering throws
	/// KeyNotFoundException. Heroes with CurrentHP &lt;= 0 are dropped. Results are appended, so
	/// callers pass empty lists.
	/// </summary>
	public static void GetFightList(Dictionary<string, object> msg, ref List<HeroData> aList, ref List<List<HeroData>> dList, bool onlyCal = false) {

		Dictionary<string, object> m_list = msg["attack_lineup"] as Dictionary<string, object>;
		Dictionary<string, object> e_list = msg["defense_series"] as Dictionary<string, object>;
		
		int countAttack = m_list.Count;
		int countDefence = e_list.Count;
		
		for (int i = 1; i <= countAttack; ++i) {
			HeroData hero = ConvertToHeraData(m_list[i.ToString()] as Dictionary<string, object>);
			if (hero.CurrentHP <= 0) {
				continue;
			}
			aList.Add(hero);
		}

		// Each wave keeps its own list even when all its heroes are dropped, so dList.Count always
		// equals the number of waves in the message.
		for (int i = 1; i <= countDefence; ++i) {
			List<HeroData> tmpList = new List<HeroData>();
			Dictionary<string, object> defenceCell = e_list[i.ToString()] as Dictionary<string, object>;
			Dictionary<string, object> tmpHeroList = defenceCell["defense_lineup_data"] as Dictionary<string, object>;
			for (int j = 1; j <= tmpHeroList.Count; ++j) {
				HeroData hero = ConvertToHeraData(tmpHeroList[j.ToString()] as Dictionary<string, object>);
				if (hero.CurrentHP <= 0) {
					continue;
				}
				tmpList.Add(hero);
			}
			dList.Add(tmpList);
		}
	}

	/// <summary>
	/// Works on fresh local lists, so the static attackList and defenceList used by a live fight
	/// are left alone.
	/// </summary>
	public static FightResult CalculateFightResult(Dictionary<string, object> msg, string prefix = "") {
		List<HeroData> calAttackList = new List<HeroData>();
		List<List<HeroData>> calDefenceList= new List<List<HeroData>>();
		int seed = System.Convert.ToInt32(msg["fight_seed"] as string);
		int fight_type = System.Convert.ToInt32(msg["fight_type"] as string);
		GetFightList(msg, ref calAttackList, ref calDefenceList, true);
		FightController fightController = new FightController();
		// CurrentFightType is static on FightController, so it is set before the run.
		FightController.CurrentFightType = fight_type;
		FightResult result1 = CalculateFightResult(fightController, calAttackList, calDefenceList, seed, prefix);
		return result1;
	}
	
	public static int GetPvPSkillID() {
		return GameData.roleCortege.PvpAutoSkillId;
	}

	/// <summary>
	/// Each entry is passed as FightLoot(object_type, attach_type, attach_count, 1); note that
	/// object_type comes first. An empty "prize" section leaves the list empty.
	/// </summary>
	public static void SetFightPrize(Dictionary<string, object> msg) {
		prizeTableList.Clear();
		Dictionary<string, object> prize_list = msg["prize"] as Dictionary<string, object>;
		int prizeCount = prize_list.Count;
		for (int i = 1; i <= prizeCount; ++i) {
			Dictionary<string, object> prizeData = prize_list[i.ToString()] as Dictionary<string, object>;
			int type = System.Convert.ToInt32(prizeData["attach_type"] as string);
			int obj_type = System.Convert.ToInt32(prizeData["object_type"] as string);
			int attach_count = System.Convert.ToInt32(prizeData["attach_count"] as string);
			FightLoot prize = new FightLoot(obj_type, type, attach_count, 1);
			prizeTableList.Add(prize);
		}
	}
	
	public static FightResult CalculateFightResult(FightController fightController, List<HeroData> calAttackList, List<List<HeroData>> calDefenceList, int seed, string prefix = "") {
		FightLog fightLog = new FightLog();
		// A new FightLog and the config helper are placed in FightController's static fields, and
		// the seed is set, before Init and the wave loop.
		FightController.FightLog = fightLog;
		FightController.ConfigHelper = FightConfigHelper.Instance;
		FightCalculate.SetSeed(seed);
		fightController.Init(true, null);
		// Attackers are set up once and carry their HP and power from wave to wave.
		fightController.InitMyList(calAttackList);	
		int defenceIndex = 0;
		bool gameEnded = false;
		bool waveCompleted = false;
		int roundCount = 0;
		FightResult result = FightResult.Processing;
		// gameEnded is never set in this loop; it ends only by a return or by the break after the
		// last wave.
		while (!gameEnded) {
			roundCount = 0;
			waveCompleted = false;
			result = FightResult.Processing;
			// An empty calDefenceList makes this index throw ArgumentOutOfRangeException.
			fightController.InitEnemyList(calDefenceList[defenceIndex], 0);
			fightController.Start();
			// roundCount is reset for each wave, so maxFightLoop caps each wave separately.
			while (!waveCompleted) {
				++roundCount;
				result = fightController.ProcessFight();
				// A lost wave or reaching maxFightLoop ends the whole fight at once, and no later
				// waves are played.
				if (result == FightResult.Failed) {
					return result;
				}
				if (roundCount >= FightConfig.maxFightLoop) {
					return result;
				}
				// Processing means the wave is still running. Any other result ends the wave.
				if (result != FightResult.Processing) {
					Debug.Log(result);
					break;
				}
			}
			// Example: with 3 waves, after index 2 defenceIndex becomes 3 and the loop breaks,
			// returning that last wave's result.
			++defenceIndex;
			
			if (defenceIndex >= calDefenceList.Count) {
				break;
			}

			// Between waves each attacker heals MaxHP * HpRegeneration, truncated; with MaxHP
			// 10000 and a rate of 0.2 that is 2000.
			for (int i = 0; i < fightController.MyList.Count; ++i) {
				long maxHp = fightController.MyList[i].MaxHP;
				ChangeLog log = ChangeLog.GetChangeLog(ModifyReason.Regeneration, fightController.MyList[i]);
				fightController.MyList[i].ApplyHeal((int)(maxHp * FightConfig.HpRegeneration), log);
			}
			
			// Power gained is PowerRegeneration * PowerPerSecond, truncated; with 3 and 5 that is
			// 15.
			for (int i = 0; i < fightController.MyList.Count; ++i) {
				ChangeLog log = ChangeLog.GetChangeLog(ModifyReason.Regeneration, fightController.MyList[i]);
				int value = (int)(FightConfig.PowerRegeneration * fightController.MyList[i].Data.PowerPerSecond);
				fightController.MyList[i].AddPower(value, log);
			}
		}
		
		return result;
	}

    /// <summary>
    /// Steps run in this order: read the ids, set isPVP, refill the lists, queue loads, pick a
    /// scene, load it.
    /// </summary>
    public static void GetFightData(Dictionary<string, object> msg)
    {
        FightController.ConfigHelper = FightConfigHelper.Instance;
		
		fightID = System.Convert.ToInt32(msg["fight_id"] as string);
        fightType = System.Convert.ToInt32(msg["fight_type"] as string);
        fightSeed = System.Convert.ToInt32(msg["fight_seed"] as string);
		// Types 3, 4, 5, 7, 9 and 16 count as PvP; every other type does not.
		if (fightType == 3 || fightType == 4 || fightType == 9 || fightType == 5 
			|| fightType == 7 || fightType == 16)
		{
			isPVP = true;
		}else {
			isPVP = false;
		}
        fightMsg = msg;
        // The lists are cleared rather than replaced, because GetFightList appends to them.
        if (attackList == null)
            attackList = new List<HeroData>();
        else
            attackList.Clear();

        if (defenceList == null)
            defenceList = new List<List<HeroData>>();
        else
            defenceList.Clear();
		
		
        GetFightList(msg, ref attackList, ref defenceList);
		for (int i = 0; i < attackList.Count; ++i) {
			AddHeroEffectToLoadList(attackList[i]);
			AddModelToResourceLoader(attackList[i]);		
		}
		
		// Skill configs are queued once per hero list, here for all attackers together.
		AddHeroSkillConfigTask(attackList);
		
		for (int i = 0; i < defenceList.Count; ++i) {
			List<HeroData> heroList = defenceList[i];
			AddHeroSkillConfigTask(heroList);
			for (int j = 0; j < heroList.Count; ++j) {
				AddModelToResourceLoader(heroList[j]);
				AddHeroEffectToLoadList(heroList[j]);
			}
		}
		
		// Queued after the per-list skill tasks added above.
		ResourceLoader.Instance.AddToLoadTask(()=>{
			FightConfigHelper.Instance.ReadSkillConfig();			
		});
		
		// Range with int bounds excludes the maximum, so indices run from 0 to 8.
		int sceneIndex = UnityEngine.Random.Range(0, sceneDef.Count);
		string sceneName = sceneDef[sceneIndex];		
		
		// Types 2 and 13 use "bossdongyi". Type 2 reads the first defender of the first wave, so
		// that wave needs at least one living hero.
		if (fightType == 2)
		{
			if (defenceList[0][0].TypeID == 401111001 || defenceList[0][0].TypeID == 401111002)
			{
				sceneName = "bossdongyi";
			}else
			{
				sceneName = "bossdongyi";				
			}
		}
		else if (fightType == 13) {
			sceneName = "bossdongyi";
		}
		else if (fightType == 14) {
			// Only 2, 3 and 4 change the scene; any other value keeps the random pick.
			switch(ZhuluBoss.bossFightMainType)
			{
			case 2:
				sceneName = "gongdian";
				break;
			case 3:
				sceneName = "changcheng";
				break;
			case 4:
				sceneName = "guanai";
				break;
			default:
				break;
			}
		}
		else if (fightType == 1) {
			// TollgateUIHandle.requestTollgateID must already name the requested tollgate.
			TollgateConfig config = TollgateProperty.GetTollgateConfig(TollgateUIHandle.requestTollgateID);			
			sceneName = config.sceneName;
		}
		else {
			// Types 4, 5, 6, 9 and 10 get fixed scenes; the remaining types keep the random pick.
			switch(fightType)
			{
			case 9:
				sceneName = "hebian";
				break;
			case 5:
				sceneName = "qiuling";
				break;
			case 4:
				sceneName = "gongdian";
				break;
			case 10:
				sceneName = "guanai";
				break;
			case 6:
				sceneName = "changcheng";
				break;
			}
		}

		SceneManager.Instance.LoadScene(sceneName);
    }
	
	/// <summary>
	/// Maps the hero's TypeID to its cortege resource id and stores it as ResourceID. With resource
	/// 1001 the path queued is "Characters/1001/1001".
	/// </summary>
	static void AddModelToResourceLoader(HeroData heroData) {
		CortegeConfig config =  CortegeProperty.GetCortegeConfig(heroData.TypeID);
		int typeID = config.resource;

		heroData.ResourceID = typeID;
		StringBuilder sb = new StringBuilder();
		ResourceLoader.Instance.AddToLoadList(sb.AppendFormat("Characters/{0}/{1}", typeID, typeID).ToString());
	}
	
	
	/// <summary>
	/// Same as AddModelToResourceLoader, but the path goes to the asynchronous load list.
	/// </summary>
	static void AddHeroModelToAsynLoad(HeroData heroData) {
		CortegeConfig config =  CortegeProperty.GetCortegeConfig(heroData.TypeID);
		int typeID = config.resource;
		
		heroData.ResourceID = typeID;
		StringBuilder sb = new StringBuilder();
		ResourceLoader.Instance.AddToAsynLoadList(sb.AppendFormat("Characters/{0}/{1}", typeID, typeID).ToString());
	}
	
	/// <summary>
	/// Collects the normal, talent and awake skills, the open talents, and then either the three
	/// main-hero skills or the PvP skill. GetSkillDef is called for each ID when the loader runs
	/// the task. Duplicate IDs are not removed.
	/// </summary>
	static void AddHeroSkillConfigTask(List<HeroData> heroList) {
		List<int> needLoadSkillList = new List<int>();
		for (int i = 0; i < heroList.Count; ++i) {
			HeroData heroData = heroList[i];
			needLoadSkillList.Add(heroData.NormalSkillID);
			needLoadSkillList.Add(heroData.TalentSkillID);
			needLoadSkillList.Add(heroData.AwakeSkillID);
			// Example: "101|102" adds 101 and 102; a null or empty list adds nothing.
			if (heroData.HeroTalentList != null && heroData.HeroTalentList.Length > 0) {
				string[] opTalents = heroData.HeroTalentList.Split('|');
				for (int j = 0; j < opTalents.Length; ++j) {
					int skillID = System.Convert.ToInt32(opTalents[j]);
					needLoadSkillList.Add(skillID);
				}
			}
			if (!isPVP) {
				for (int j = 0; j < heroData.MainHeroSpID.Length; ++j) {
					needLoadSkillList.Add(heroData.MainHeroSpID[j]);
				}
			}else {
				needLoadSkillList.Add(heroData.PvPSkillID);
			}
		}
		
		ResourceLoader.Instance.AddToLoadTask(()=>{
			for (int i = 0; i < needLoadSkillList.Count; ++i) {
				int skillID = needLoadSkillList[i];
				HeroController.GetSkillDef(skillID);
			}
		});
		
		// Added on every call, so once for the attackers and once for each wave.
		ResourceLoader.Instance.AddToLoadList("Fight/Trophy");
	}

	static void AddHeroEffectToAsynLoad(HeroData heroData) {
		AddSkillEffectToAsynLoadList(heroData.AwakeSkillID);
		if (!isPVP) {
			for (int i = 0; i < heroData.MainHeroSpID.Length; ++i) {
				AddSkillEffectToAsynLoadList(heroData.MainHeroSpID[i]);
			}
		}else {
			AddSkillEffectToAsynLoadList(heroData.PvPSkillID);
		}
	}
	
	/// <summary>
	/// Queues effects only for the awake skill and for the main-hero or PvP skills; the normal and
	/// talent skills are not included.
	/// </summary>
	static void AddHeroEffectToLoadList(HeroData heroData) {
		AddSkillEffectToLoadList(heroData.AwakeSkillID);
		if (!isPVP) {
			for (int i = 0; i < heroData.MainHeroSpID.Length; ++i) {
				AddSkillEffectToLoadList(heroData.MainHeroSpID[i]);
			}	
		}else {
			AddSkillEffectToLoadList(heroData.PvPSkillID);
		}
	}
	
	/// <summary>
	/// Queues every effect file listed for the skill; a skill with no entry, which returns null,
	/// adds nothing.
	/// </summary>
	static void AddSkillEffectToLoadList(int skillID) {
		List<string> file_list = FightConfigHelper.Instance.GetSkillEffectConfig(skillID);
		if (file_list != null) {
			for (int j = 0; j < file_list.Count; ++j) {
				ResourceLoader.Instance.AddToLoadList(file_list[j]);
			}
		}
	}
	
	static void AddSkillEffectToAsynLoadList(int skillID) {
		List<string> file_list = FightConfigHelper.Instance.GetSkillEffectConfig(skillID);
		if (file_list != null) {
			for (int j = 0; j < file_list.Count; ++j) {
				ResourceLoader.Instance.AddToAsynLoadList(file_list[j]);
			}
		}
	}
}

/// <summary>
/// LogError and LogStr go straight to the Unity console, while AddToLog keeps lines in memory until
/// WriteLog.
/// </summary>
public class FightLog : IFightLog{
	List<string> logStrList = new List<string>();
	public FightLog() {}
	
	public void LogError(string log) {
		Debug.LogError(log);
	}
	
	public void LogStr(string log) { Debug.Log(log); }
	
	public void AddToLog(string log) {
		if (logStrList == null) {
			logStrList = new List<string>();
		}
		logStrList.Add(log);
	}
	
	/// <summary>
	/// The file is named "_Log_" plus name, in test_hero beside the data folder, and
	/// FileMode.Create overwrites it. The buffer is not cleared, so each later call writes all
	/// lines again. A missing folder throws DirectoryNotFoundException.
	/// </summary>
	public void WriteLog(string name = "fight") {
		string filePath = System.IO.Path.Combine(Application.dataPath, "..//test_hero/_Log_" + name);
		System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create);
		System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
		for (int i = 0; i < logStrList.Count; ++i) {
			sw.WriteLine(logStrList[i]);
		}
		sw.Flush();
		fs.Close();
	}
}
