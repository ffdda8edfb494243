/*
 * Component that Create attaches to a parent to record a linked object. Runtime speed changes are
 * then forwarded to that linked object.
 */
using UnityEngine;

//-----------------------------------------------
// チルドを親から分離するエフェクト
//-----------------------------------------------
public class NcDetachObject : NcEffectBehaviour
{
    public GameObject	m_LinkGameObject;

	// 親から分離
	public static void Create( GameObject parentObj, GameObject linkObject )
	{
		NcDetachObject	pComponent	= parentObj.AddComponent< NcDetachObject >();

		pComponent.m_LinkGameObject = linkObject;
	}
	
	// ランタイム中にスピードを調整したい
	public override void OnUpdateEffectSpeed( float fSpeedRate, bool bRuntime )
	{
		// Speed changes made outside runtime are ignored.
		if( bRuntime )
		{
			AdjustSpeedRuntime( m_LinkGameObject, fSpeedRate );
		}
	}
}
