using UnityEngine;

public class CharacterLighting : MonoBehaviour {

	public Transform pointLightPos;

	// Update is called once per frame
	void Update () {
	    // The world-space light position is sent every frame so the shader follows a moving light.
	    renderer.material.SetVector("_PointLight", new Vector4(pointLightPos.position.x, pointLightPos.position.y, pointLightPos.position.z, 1f));
	}
}
