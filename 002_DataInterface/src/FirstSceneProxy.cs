using UnityEngine;

public class FirstSceneProxy : MonoBehaviour {
	
	// Use this for initialization
	void Start()
	{
		// Loads the "FirstScene" script in Start, so other objects' Awake has already run.
		ResourceManager.Instance.LoadScript(gameObject, "FirstScene");
	}
	
}
