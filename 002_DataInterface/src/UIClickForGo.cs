/*
 * On a UI mouse-up, casts a ray from the camera given to SetClickCamera through the pointer
 * position and looks up a TouchHandler on the object hit. Nothing happens until a camera is set.
 */
using UnityEngine;

public class UIClickForGo : MonoBehaviour {
	private Camera camera = null;

	public void SetClickCamera(Camera c)
	{
		camera = c;
	}
	
   	public void OnMouseUp(dfControl sender, dfMouseEventArgs args)
	{
		if(camera != null)
		{
			Ray ray = camera.ScreenPointToRay((Vector3)args.Position );
	        RaycastHit hit;
	        if( Physics.Raycast(ray, out hit) )
	        {
				GameObject go = hit.transform.gameObject;
				TouchHandler th = go.GetComponent<TouchHandler>();
			}
		}
	}
}
