/*
 * Hides its object at Start and calls DelayFunc after delayTime seconds to show it again.
 */
using UnityEngine;

public class Delay : MonoBehaviour {
	public float delayTime = 1.0f;
	// Use this for initialization
	void Start () {
		gameObject.SetActive(false);
		Invoke("DelayFunc", delayTime);
	}
	
	void DelayFunc()
	{
		gameObject.SetActive(true);
	}
}
