/*
 * Fits a BoxCollider to the assigned renderer's world bounds in this object's local space, and
 * draws a wire sphere around those bounds when the object is selected.
 */
using UnityEngine;

public class ShowBound : MonoBehaviour {

    public Renderer renderer;

    void Start()
    {
        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        Bounds b = renderer.bounds;
        Matrix4x4 m = transform.worldToLocalMatrix;
        Vector3 e = b.extents;
        bc.center = m.MultiplyPoint3x4(b.center);
        // Summing the absolute matrix terms times the world extents gives local half-sizes that
        // still enclose rotated bounds.
        bc.size= 2f * new Vector3(
            Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
            Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
            Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);   
    }

	void OnDrawGizmosSelected() {
		if (renderer != null) 
        {
			Vector3 center = renderer.bounds.center;
			float radius = renderer.bounds.extents.magnitude;
			Gizmos.color = Color.white;
    		Gizmos.DrawWireSphere (center, radius);
		}
	}
}
