/*
 * On each left mouse press, casts a ray from this camera through the pointer and calls Touched on
 * the hit object's TouchHandler, but only if that object is active in the hierarchy.
 */
using UnityEngine;

	[RequireComponent(typeof(Camera))]
	public class TouchHitTest : MonoBehaviour {

		void Update () {
			if (Input.GetMouseButtonDown (0)) {
				HitTest(Input.mousePosition); 
			}
		}

		void HitTest (Vector2 screenPosition) {
			RaycastHit hitInfo;
			// camera refers to the Camera component, which RequireComponent ensures is present.
			Ray r = camera.ScreenPointToRay(screenPosition);
			if (Physics.Raycast (r, out hitInfo)) {
				GameObject hitGameObject = hitInfo.transform.gameObject;
				TouchHandler handler = hitGameObject.GetComponent<TouchHandler>();
				if ((hitGameObject.activeInHierarchy) && (handler != null)) {				
					handler.Touched(); 
				}
			}
		}
	}
