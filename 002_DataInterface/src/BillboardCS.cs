/*
 * Turns the object to face the camera given to SetCamera, rotating only about the vertical axis.
 * Start does this once, and Update repeats it every third frame when needUpdate is set.
 */
using UnityEngine;

public class BillboardCS : MonoBehaviour {

	public bool needUpdate = false;
	private Camera camera;

	public void SetCamera(Camera _camera)
	{
		camera = _camera;
	}
	// Use this for initialization
	void Start () {
		if (camera != null) {
			Vector3 offset = camera.transform.position - transform.position;
			// Zeroing x and z keeps only the height difference, so the look point sits level with
			// the object and it never tilts.
			offset.x = offset.z = 0;
			transform.LookAt (camera.transform.position - offset);
		}
	}

	void Update () {
		if (needUpdate && camera != null && Time.frameCount % 3 == 0) {
			Vector3 offset = camera.transform.position - transform.position;
			offset.x = offset.z = 0;
			transform.LookAt (camera.transform.position - offset);
		}
	}

}
