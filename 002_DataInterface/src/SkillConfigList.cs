/*
 * Asset that holds a serialized list of skill configuration entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillConfigList : ScriptableObject
{
	public List<SkillConfig> Config;
}
