/*
 * Loads the MainView script onto this object when Start runs.
 */
using UnityEngine;


public class MainManager : MonoBehaviour {
	
	// Use this for initialization
	void Awake()
	{
	}
	
	void Start()
	{
		MainStart();
	}
	
	public void MainStart()
	{
		ResourceManager.Instance.LoadScript(gameObject, "MainView");
	}	
}
