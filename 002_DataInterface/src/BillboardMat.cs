/*
 * In Awake, gives the renderer its own copy of the prefab material with _BillboardSize set to
 * size. OnDestroy unloads the prefab asset and clears the reference.
 */
using UnityEngine;

public class BillboardMat : MonoBehaviour {

	public Material prefab;
	
	private Material mat;
	
	public float size = 2.0f;
	
	void Awake () {
		if (prefab != null) {
			Material material = Object.Instantiate (prefab) as Material;
			
			Renderer renderer = this.GetComponent<Renderer>();
			renderer.material = material;
			renderer.material.SetFloat("_BillboardSize", size);
		}
	}

	void OnDestroy()
	{
		Object.Destroy(mat);
		Resources.UnloadAsset(prefab);
		prefab = null;
	}
}
