using UnityEngine;

public class FightProcessProxy : MonoBehaviour {
	
	// Use this for initialization
	void Awake()
	{
		// Attaches the "FightProcess" script through ResourceManager as soon as this object wakes.
		ResourceManager.Instance.LoadScript(gameObject, "FightProcess");
	}
}
