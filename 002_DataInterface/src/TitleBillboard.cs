/*
 * Turns this object about its vertical axis to face the camera tagged MainCityCamera, updating
 * only on every third frame.
 */
using UnityEngine;

public class TitleBillboard : MonoBehaviour
{
    
	void Start ()
    {
		GameObject mainCamera =  GameObject.FindWithTag("MainCityCamera");
        if (mainCamera != null)
        {
            camera = mainCamera.GetComponent<Camera>();
        }
	}
	
    void Update()
    {
		if(camera!=null && Time.frameCount%3==0){
			Vector3 targetPos = camera.transform.position - this.transform.position;
			// Zeroing x and z keeps only the height difference, so LookAt aims at a point level
			// with this object and the turn stays about the vertical axis.
			targetPos.x = targetPos.z = 0f;
			this.transform.LookAt(camera.transform.position - targetPos);
		}
    }
	
    public Camera camera;
}
