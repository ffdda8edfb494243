/*
 * Destroys this GameObject destroyTime seconds after Start, counted in scaled game time by
 * WaitForSeconds.
 */
using UnityEngine;
using System.Collections;

public class SelfDestroy : MonoBehaviour {
	public float destroyTime = 2.0f;
	public bool needDestroy = true;
	
	// Use this for initialization
	void Start () {
		StartCoroutine("DestroyCoroutine");
	}
	
	IEnumerator DestroyCoroutine()
	{
		yield return new WaitForSeconds(destroyTime);	
		Destroy(gameObject);
	}
}
