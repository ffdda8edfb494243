/*
 * Captures the rendered screen into a texture and assigns it as the main texture of the shatter
 * object's sixth material.
 */
using UnityEngine;
using System.Collections;

public class SetScreenShatter : MonoBehaviour {

    public GameObject shatter;

	System.Collections.IEnumerator SetScreenTexture()
    {
        // ReadPixels has to run after rendering finishes, so this waits for the end of the frame.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        Material[] material = shatter.renderer.materials;
        material[5].mainTexture = tex;
    }

	// Use this for initialization
	void Start () {
        StartCoroutine(SetScreenTexture());
    }
}
