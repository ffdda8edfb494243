using UnityEngine;

public class AddForceToRigidbody : MonoBehaviour {

	public Vector3 applyForce;
	
	// Use this for initialization
	void Start () {
		//prevent it to glitch and spin
		rigidbody.freezeRotation = true;
		//add force to drop the pie
		gameObject.rigidbody.AddForce(applyForce);
	}
	
	/// <summary>
	/// Only the stored force changes; after Start it no longer affects the body, because the force
	/// is applied once there.
	/// </summary>
	public void SetForce(Vector3 force)
	{
		applyForce = force;
	}
}
