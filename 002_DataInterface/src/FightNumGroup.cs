/*
 * Owns one floating number or tip; after existTime seconds it returns its digit objects to
 * FightNumPool, then destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FightNumGroup : MonoBehaviour {
	public float existTime = 2.0f;
	private List<GameObject> _numList = new List<GameObject>();
	
	public List<GameObject> NumList {
		get { return _numList; }
	}
	
	void Start() {
		StartCoroutine("ReclyleNum");
	}
	
	IEnumerator ReclyleNum()
	{
		yield return new WaitForSeconds(existTime);
		for (int i = 0; i < _numList.Count; ++i) {
			// Recycling reparents the digits to the pool first, so destroying this object does not
			// destroy them.
			FightNumPool.Instance.RecyleObj(_numList[i]);
		}
		Destroy(gameObject);
	}
}
