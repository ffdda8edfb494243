/*
 * Turns a tip once, at start, to face the main camera while keeping its own height.
 */
using UnityEngine;

public class FightStaticTip : MonoBehaviour {
	void Start() {
		if (Camera.main != null) {
			Vector3 distance = Camera.main.transform.position - transform.position;
			distance.x = distance.z = 0;
			transform.LookAt(Camera.main.transform.position - distance);
		}
	}
	
}
