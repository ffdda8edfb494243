using UnityEngine;

public class ShowBound : MonoBehaviour {

    public Renderer renderer;

    void Start()
    {
        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        bc.center = renderer.bounds.center;
        bc.size= renderer.bounds.size;   
    }

	void OnDrawGizmosSelected() {
		if (renderer != null) 
        {
			Vector3 center = renderer.bounds.center;
			// The half-diagonal of the bounds box, so the sphere encloses the whole box.
			float radius = renderer.bounds.extents.magnitude;
			Gizmos.color = Color.white;
    		Gizmos.DrawWireSphere (center, radius);
		}
	}
}
