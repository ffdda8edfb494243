/*
 * Lazily created singleton that loads fight configuration from CSV resources and caches it in
 * dictionaries: skill values keyed by skill ID, effect name lists keyed by type ID, and computed
 * start positions keyed by round. Each Get method fills its cache on first use, so later reads are
 * a dictionary lookup. ClearAllConfig drops the two CSV caches so the next Get reloads them, and
 * it also clears the hero controller's loaded skill definitions; the start position cache is left
 * as is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class FightConfigHelper : IFightConfig {

	/// <summary>
	/// Set once, by the first read of Instance.
	/// </summary>
	private static FightConfigHelper _instance;
	private Dictionary<int, SkillConfig> _loadedSkillConfig;
	private Dictionary<int, Vector3> _fightStartPositionDict;
	private Dictionary<int, List<String>> _loadedSkillEffectConfig;

	public static FightConfigHelper Instance
	{
		get
		{
			if( _instance == null)
			{
				_instance = new FightConfigHelper();
			}
			return _instance;
		}
	}




	public Dictionary<int, SkillConfig> LoadedSkillConfig {
		get {
			return _loadedSkillConfig;
		}
		set {
			_loadedSkillConfig = value;
		}
	}

	public Dictionary<int, Vector3> FightStartPositionDict {
		get {
			return _fightStartPositionDict;
		}
		set {
			_fightStartPositionDict = value;
		}
	}

	public Dictionary<int, List<string>> LoadedSkillEffectConfig {
		get {
			return _loadedSkillEffectConfig;
		}
		set {
			_loadedSkillEffectConfig = value;
		}
	}

	/// <summary>
	/// Each line is a type ID followed by effect names, so "5,a,b" maps 5 to [a, b], and a later
	/// line with the same ID replaces the earlier list. Reading stops at the first empty line or at
	/// end of stream, so lines after a blank one are not read.
	/// </summary>
	private void ReadSkillEffectConfig()
	{
		if (_loadedSkillEffectConfig != null)
		{
			return;
		}

		_loadedSkillEffectConfig = new Dictionary<int, List<string>>();
		Stream stream = ResourceManager.LoadCsv( "skill_effect_config",false );
		var streamReader = new StreamReader(stream);
		List<string> effectList = null;
		var lineStr = default(string);
		while (true)
		{
			// A new list for every line, so no two dictionary entries share a list.
			effectList = new List<string>();
			lineStr = streamReader.ReadLine();
			if (lineStr == null || lineStr.Length <= 0)
			{
				break;
			}
			
			var strs = lineStr.Split(',');
			if (strs.Length > 0)
			{
				var typeID = Convert.ToInt32(strs[0]);

				for (int i = 1; i < strs.Length; i++)
				{
					effectList.Add(strs[i]);
				}
				
				_loadedSkillEffectConfig[typeID] = effectList;
			}
		}
		stream.Close();
	}

	/// <summary>
	/// An unknown ID gives null, not an empty list.
	/// </summary>
	public List<String> GetSkillEffectConfig(int id)
	{
		if (_loadedSkillEffectConfig == null)
		{
			ReadSkillEffectConfig();
		}
		if (!_loadedSkillEffectConfig.ContainsKey(id))
		{
			return null;
		}
		return _loadedSkillEffectConfig[id];
	}

	/// <summary>
	/// The first line is a header used only to fix the expected column count, and any data row of
	/// another length throws. Column 0 is the skill ID, columns 3 to 18 are floats parsed with the
	/// invariant culture so '.' is the decimal mark on any device locale, and column 19 is the AI
	/// type; columns 1 and 2 are not read.
	/// </summary>
	public void ReadSkillConfig()
	{

		if (_loadedSkillConfig != null)
		{
			return ;
		}
		_loadedSkillConfig = new Dictionary<int, SkillConfig>();
		Stream stream = ResourceManager.LoadCsv( "skill_value",true );
		var streamReader = new StreamReader(stream);
		string str=streamReader.ReadLine();
		if (str != null)
		{
			var strs2 = str.Split(',');
			if( strs2.Length <= 0)
				throw new Exception("the length of header of skill_value is empty");
				
			var lineStr=streamReader.ReadLine();
			while (lineStr != null)
			{
				var strs = lineStr.Split(',');
				if(strs.Length!=strs2.Length)
					throw new Exception("the length of data is not equal to the length of header");
				var skillConfig = new SkillConfig();
				var skillID =  Convert.ToInt32(strs[0]);
				skillConfig.skillID = skillID;
				skillConfig.damageBase = (float)Convert.ToDouble(strs[3], CultureInfo.InvariantCulture);
				skillConfig.damagePlus = (float)Convert.ToDouble(strs[4], CultureInfo.InvariantCulture);
				skillConfig.healBase = (float)Convert.ToDouble(strs[5], CultureInfo.InvariantCulture);
				skillConfig.healPlus = (float)Convert.ToDouble(strs[6], CultureInfo.InvariantCulture);
				skillConfig.buffDurationBase = (float)Convert.ToDouble(strs[7], CultureInfo.InvariantCulture);
				skillConfig.buffEffectBase = (float)Convert.ToDouble(strs[8], CultureInfo.InvariantCulture);
				skillConfig.buffEffectPlus = (float)Convert.ToDouble(strs[9], CultureInfo.InvariantCulture);
				skillConfig.buff2DurationBase = (float)Convert.ToDouble(strs[10], CultureInfo.InvariantCulture);
				skillConfig.buff2EffectBase = (float)Convert.ToDouble(strs[11], CultureInfo.InvariantCulture);
				skillConfig.buff2EffectPlus = (float)Convert.ToDouble(strs[12], CultureInfo.InvariantCulture);
				skillConfig.debuffDurationBase = (float)Convert.ToDouble(strs[13], CultureInfo.InvariantCulture);
				skillConfig.debuffEffectBase = (float)Convert.ToDouble(strs[14], CultureInfo.InvariantCulture);
				skillConfig.debuffEffectPlus = (float)Convert.ToDouble(strs[15], CultureInfo.InvariantCulture);
				skillConfig.cdTime = (float)Convert.ToDouble(strs[16], CultureInfo.InvariantCulture);
				skillConfig.damage = (float)Convert.ToDouble(strs[17], CultureInfo.InvariantCulture);
				skillConfig.healRate = (float)Convert.ToDouble(strs[18], CultureInfo.InvariantCulture);
				skillConfig.skillAIType = Convert.ToInt32(strs[19]);
				// A repeated skill ID is logged and that later row is dropped, so the first row
				// wins.
				if(_loadedSkillConfig.ContainsKey(skillID))
				{
					Debug.LogError("type ID duplicate"+skillID);
				}
				else
				_loadedSkillConfig.Add(skillID,skillConfig);
				lineStr=streamReader.ReadLine();
				
			}
		}
		
		stream.Close();
	}

	/// <summary>
	/// An unknown ID yields a new default SkillConfig rather than null.
	/// </summary>
	public SkillConfig GetSkillConfig(int id)
	{
		if(_loadedSkillConfig==null)
		{
			ReadSkillConfig();
		}
		if (!_loadedSkillConfig.ContainsKey(id))
		{
			var skillConfig = new SkillConfig();
			return skillConfig;
		}
		return _loadedSkillConfig[id];
	}

	public Stream LoadSkill(int id)
	{
		Stream ss = ResourceManager.LoadSkill(string.Format("skill{0}", id));
		return ss;
	}

	/// <summary>
	/// Two fight types share one fixed position taken from FightConfig. For the others, Z is the
	/// start entry Z plus fightForwardDef[0] through fightForwardDef[round], minus half of
	/// battleLength. For example, start Z 0, steps 10 and 5 and battleLength 8 give round 1 a Z of
	/// 0+10+5-4 = 11. The loop needs at least round+1 entries in fightForwardDef.
	/// </summary>
	public Vector3 GetFightStartPos(int round)
	{
		if(FightHandle.fightType == FightHandle.TYPE_OF_MANYI_BOSS || FightHandle.fightType == 13){
			return new Vector3(FightConfig.manyiStartEnterPos[0],FightConfig.manyiStartEnterPos[1],FightConfig.manyiStartEnterPos[2]);
		}
		if (_fightStartPositionDict == null)
		{
			_fightStartPositionDict = new Dictionary<int, Vector3>();
		}
		if (!_fightStartPositionDict.ContainsKey(round))
		{
			float posZ = FightConfig.startEnterPos[2];
			for (int i = 0; i <= round; i++)
			{
				posZ += FightConfig.fightForwardDef[i];
			}
			posZ -= FightConfig.battleLength/2.0f;
			
			Vector3 pos = new Vector3(FightConfig.startEnterPos[0],FightConfig.startEnterPos[1],posZ);
			_fightStartPositionDict.Add(round, pos);
		}
		return _fightStartPositionDict[round];
	}
	
	
	public static void ClearAllConfig()
	{
		Instance.LoadedSkillConfig = null;
		Instance.LoadedSkillEffectConfig = null;
		
		HeroController.loadedSkillDef.Clear();
	}
}
