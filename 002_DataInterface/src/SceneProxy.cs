/*
 * Loads the script named in ScriptName onto this object during Awake, skipping a null or empty
 * name.
 */
using UnityEngine;

public class SceneProxy : MonoBehaviour {
	
	public string ScriptName;

	void Awake()
	{
		if (ScriptName != null && ScriptName.Length > 0)
		{
			ResourceManager.Instance.LoadScript(gameObject, ScriptName);
		}
	}
}
