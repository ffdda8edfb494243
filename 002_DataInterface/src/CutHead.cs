using UnityEngine;

/// <summary>
/// Holds only a renderer reference; this class has no behaviour.
/// </summary>
public class CutHead : MonoBehaviour {
	public Renderer body;
	// Use this for initialization
	void Start () {
	
	}
}
