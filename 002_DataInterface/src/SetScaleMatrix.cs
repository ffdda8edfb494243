using UnityEngine;

public class SetScaleMatrix : MonoBehaviour {

	// Use this for initialization
	void Start () {
        SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
	}
}
