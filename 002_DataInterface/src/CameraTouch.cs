/*
 * Casts each touch from this camera into the scene and passes begin, move and end to an
 * IModelTouchEx found on the hit object. A touch that ends without moving more than moveThrehold
 * from its start counts as a tap and goes to HitTest, which prefers a HeroModel over a ModelTouch.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class CameraTouch : MonoBehaviour
{
	/// <summary>
	/// Compared against squared pixel distance, so 100 means about 10 pixels.
	/// </summary>
	public int moveThrehold = 100;
	private Vector2 touchStart;
	private bool isMoved;
	public bool touchEnabled = true;

	void Update()
	{
        if (TouchScreenKeyboard.visible == true)
        {
            return;
        }		
		
        foreach (var touch in Input.touches)
        {
			
            if (touch.phase == TouchPhase.Began)
            {
                TouchBegan(touch.position);
            }
			else if(touch.phase == TouchPhase.Moved)
			{
				TouchMoved(touch.position);
			}
			else if (touch.phase == TouchPhase.Ended)
			{
                TouchEnd(touch.position);
            }
        }
	}

	/// <summary>
	/// Only the MonoBehaviour returned by GetComponent is tested, so the handler must be that
	/// component. Returns null when nothing is hit or that component does not implement the
	/// interface.
	/// </summary>
	private IModelTouchEx CheckTouch(Vector2 screenPosition)
	{
		IModelTouchEx target = null;

		Ray ray = camera.ScreenPointToRay(screenPosition);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit))
		{
			GameObject hitObject = hit.transform.gameObject;
			MonoBehaviour beTouched = hitObject.GetComponent<MonoBehaviour>();
			target = beTouched as IModelTouchEx;
		}
			
		return target;
	}

	void TouchMoved(Vector2 screenPosition)
	{
		if(!isMoved)
		{
			if( (screenPosition - touchStart).sqrMagnitude > moveThrehold ){				
				isMoved = true;
				Debug.Log((screenPosition - touchStart).sqrMagnitude + " move is ture");
			}
		}
		// The raycast is repeated for every event, so events reach whatever is under the finger
		// now, not the object touched at the start.
		IModelTouchEx target = CheckTouch(screenPosition);

		if (target != null)
			target.TouchMoved(screenPosition);		
		
	}

	void TouchBegan(Vector2 screenPosition)
	{
		isMoved = false; // 这里保证一开始就是false的
		touchStart = screenPosition;
		IModelTouchEx target = CheckTouch(screenPosition);

		if (target != null)
			target.TouchBegan(screenPosition);
	}

	void TouchEnd(Vector2 screenPosition)
	{
		IModelTouchEx target = CheckTouch(screenPosition);

		if (target != null)
			target.TouchEnd(screenPosition);

		// isMoved is shared by all fingers, so a move by any finger since the last begin cancels
		// the tap.
		if (!isMoved)
		{
		    HitTest(screenPosition);
		}
	}

	void HitTest(Vector2 screenPosition)
	{
		Ray ray = camera.ScreenPointToRay(screenPosition);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit))
		{
            GameObject hitObject = hit.transform.gameObject;
            HeroModel hero = hitObject.GetComponent<HeroModel>();
            if (hero != null)
            {
                hero.TouchedModel();
                return;
            }

            ModelTouch modeltouch = hitObject.GetComponent<ModelTouch>();
            // A hero returns early, so an object with both components only gets the HeroModel
            // call. Inactive objects are skipped.
            if (hitObject.activeInHierarchy && modeltouch != null && null != modeltouch)
                modeltouch.TouchedModel();
		}
	}
}
