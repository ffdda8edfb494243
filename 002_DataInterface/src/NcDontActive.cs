/*
 * Destroys its own GameObject in Awake, so the object is removed once it wakes.
 */
using UnityEngine;

//-----------------------------------------------
// アクティブにされないように削除するスクリプト
//-----------------------------------------------
public class NcDontActive : NcEffectBehaviour
{
	void Awake()
	{
        Destroy(gameObject);
	}
	
	void OnEnable()
	{
	}
}
