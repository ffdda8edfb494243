using UnityEngine;

public class WaveScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Feeds elapsed time to the material each frame to drive the shader animation.
		renderer.material.SetFloat("_TimeFactor", Time.time);
	}
}
