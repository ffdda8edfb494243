/*
 * Empty template for an NcEffectBehaviour subclass, in which every Unity callback and the gizmo
 * hook has an empty body.
 */
using UnityEngine;

public class EffectScriptSample : NcEffectBehaviour
{
    // ------------------------------------------------
    // MonoBehaviour functions
    // ------------------------------------------------
    void Awake () {}
	void Start () {}
	void Update () {}
	void FixedUpdate () {}
	public void LateUpdate () {}

    //ギズモ描画
	void OnDrawGizmos () {}
}
