using UnityEngine;

public class GameSetting : MonoBehaviour {

	GUIStyle guiStyle  = new GUIStyle();
	// Use this for initialization
	void Awake () {
		guiStyle.fontSize = 25;
		Debug.Log("GameController awake");
		// Caps the game at 30 fps. The sleepTimeout of -1 keeps the screen from dimming, and the
		// object persists across scenes.
		Application.targetFrameRate = 30;
		DontDestroyOnLoad(gameObject);
		Screen.sleepTimeout = -1;
		// Adds the audio listener at runtime, so no scene should carry its own persistent
		// listener.
		this.gameObject.AddComponent<AudioListener>();
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnApplicationQuit(){
	}	
}
