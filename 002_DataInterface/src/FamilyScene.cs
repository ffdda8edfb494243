using UnityEngine;

public class FamilyScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Entry point of the guild scene; opens the guild home UI.
        FamilyHomeUI.Create();
	}
}
