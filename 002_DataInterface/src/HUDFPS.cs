/*
 * Shows the frame rate in a GUIText, averaging per-frame rates over each updateInterval and
 * coloring the text by the result; the object survives scene loads.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour {
	
	public float updateInterval = 0.5F;
	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	void Start(){
			
		if( !GetComponent(typeof(GUIText))){
			gameObject.AddComponent<GUIText>();
		}
		timeleft = updateInterval;
		DontDestroyOnLoad(this.gameObject);
	}
	
	void Update(){
		
		timeleft -= Time.deltaTime;
		// Adds the instantaneous rate timeScale/deltaTime each frame; e.g. 30 frames of 0.0166 s
		// at timeScale 1 sum to about 1800, and dividing by 30 gives about 60 FPS.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			guiText.text = format;
		
			// Below 10 is red, 10 up to under 30 is yellow, and 30 or more is green.
			if(fps < 10)
				guiText.material.color = Color.red;
			else if(fps < 30)
				guiText.material.color = Color.yellow;
			else
				guiText.material.color = Color.green;
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
