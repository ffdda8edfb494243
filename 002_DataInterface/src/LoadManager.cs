/*
 * Starts the loading flow through ResourceManager and offers static helpers that switch scenes.
 */
using UnityEngine;

public class LoadManager : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		
	}
	
	void Start () {
		LoadStart();
	}

	public void LoadStart()
	{
		ResourceManager.Instance.AccessStaticMethod("LoadScene", "Create");
	}

	public static void LoadLevel(string name)
	{
		Application.LoadLevel(name);
	}
	
	public static void LoadLevelAsync(string name)
	{
		// Stores "Login" in Globe.loadName as the next scene, then opens the "Loading" scene.
		ResourceManager.Instance.SetStaticField("Globe", "loadName", "Login");
		Application.LoadLevel("Loading");
	}
}
