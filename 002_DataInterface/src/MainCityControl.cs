/*
 * Lets the player turn the main city by dragging, tap objects in it, and zoom with two fingers.
 * Drag events rotate the object tagged MainCitySphere around x and z within minRotation and
 * maxRotation. After release, FixedUpdate carries the z rotation on with decaying speed and
 * springs it back when it ends past a limit, using the isDown, moveSpeed and needBounce state that
 * the mouse handlers set. Presses and taps are raycast through the MainCityCamera and passed to
 * ClickHandler components. A pinch, tracked with the dfGestureBase state, narrows the city
 * camera's field of view, and isMultiTouch blocks the single-finger handlers while it lasts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainCityControl : dfGestureBase {

	// Use this for initialization
	void Start () {
		dfControl control = GetComponent<dfControl>();
		dfGUIManager manager = control.GetManager();
		screenSize = manager.GetScreenSize();

		mainCamera = manager.RenderCamera;

		rotateObject = GameObject.FindWithTag("MainCitySphere");

		GameObject cityCameraObj = GameObject.FindWithTag("MainCityCamera");
		if(null != cityCameraObj)
		{
			mainCityCamera = cityCameraObj.GetComponent<Camera>();
		}

		GameObject city = GameObject.FindGameObjectWithTag("City");
	}

	/// <summary>
	/// Distance in args.Position units that the pointer must travel from mouseStart on either axis
	/// before a press counts as a drag rather than a tap.
	/// </summary>
	float isMoveThreshold = 15;
	/// <summary>
	/// Degrees per second taken off moveSpeed for each second of coasting.
	/// </summary>
	float friction = 20f;
	float deltaTime = 0.02f;
	/// <summary>
	/// Degrees by which z may pass its limits before it is clamped; x is instead held this far
	/// inside its limits.
	/// </summary>
	float bounceBack = 5f;
	/// <summary>
	/// With these limits and bounceBack 5, SetRealRotate clamps z to -15..28 and x to -6..13.
	/// </summary>
	Vector3 maxRotation = new Vector3(18f, 0f, 23f);
	Vector3 minRotation = new Vector3(-11f, 0f, -10f);
	/// <summary>
	/// Degrees per second at which a bounce returns z to its limit.
	/// </summary>
	float bounceSpeed = 10f;

	GameObject rotateObject;
	Camera mainCityCamera;

	GameObject objectMouseDown;
	bool isDown = false;
	bool isMoved = false;
	Vector2 mouseStart;
	float moveSpeed;
	float moveDir;
	Vector2 moveDelta;
	bool needBounce;
	Vector3 bounceDestination;
	float bounceDir;
	float lastDistance;
	bool isMultiTouch;
	
	public float SizeDelta { get; protected set; }

	Vector2 screenSize;
	Camera mainCamera;

	/// <summary>
	/// Sets the max rotaion.
	/// </summary>
	/// <param name="left">Left.</param>
	/// <param name="right">Right.</param>
	public void SetMaxRotaion(float left, float right)
	{
	}

	/// <summary>
	/// Rotates the camera.
	/// </summary>
	/// <returns><c>true</c>, if camera was rotated, <c>false</c> otherwise.</returns>
	/// <param name="rotate">Rotate.</param>
	bool RotateCamera (Vector3 rotate)
	{
		// Works on raw localEulerAngles in 0..360, where values above 180 stand for negative
		// angles; it does not rotate when the summed z would land between maxRotation.z and 180.
		Vector3 original = rotateObject.transform.localEulerAngles;
		if(original.z + rotate.z >= maxRotation.z && original.z + rotate.z <= 180f)
		{
			return false;
		}

		if(original.z + rotate.z <= minRotation.z && original.z + rotate.z > 180f)
		{
			return false;
		}

		rotateObject.transform.Rotate(rotate);
		return true;
	}

	public void OnCityMouseMove(dfControl source, dfMouseEventArgs args)
	{
		if(isDown && rotateObject != null && !isMultiTouch)
		{
			if(!isMoved)
			{
				// Either axis passing the threshold starts the drag; once set, isMoved stays true
				// until the next press.
				if(Mathf.Abs(args.Position.x - mouseStart.x) > isMoveThreshold || Mathf.Abs(args.Position.y - mouseStart.y) > isMoveThreshold)
				{
					isMoved = true;
				}
			}

			if(isMoved)
			{
				Vector3 originalAngles = GetRealRotate();
				// Dragging applies only while z is inside the overshoot range widened by one more
				// degree (-16..29 with the current values) and x is within its raw limits.
				if(originalAngles.z > minRotation.z - bounceBack - 1 && originalAngles.z < maxRotation.z + bounceBack + 1
				   && originalAngles.x >= minRotation.x && originalAngles.x <= maxRotation.x)
				{
					// take care of the movement ourselves
					float xx = screenSize.x*(args.MoveDelta.x/mainCamera.pixelWidth);
					float yy = screenSize.y*(args.MoveDelta.y/mainCamera.pixelHeight);

					originalAngles.x -= yy/25;
					originalAngles.z += xx/25;
					SetRealRotate(originalAngles);

					if(xx > 0)
					{
						moveDir = 1f;
					}
					else
					{
						moveDir = -1f;
					}
					// Release speed for coasting in degrees per second: a 30-unit horizontal step
					// in a 0.02 s frame gives 30/25/6/0.02 = 10.
					moveSpeed = Mathf.Abs(xx/25/6)/Time.deltaTime;
				}
			}
		}
	}

	public void OnCityMouseDown(dfControl source, dfMouseEventArgs args)
	{
		isDown = true;
		isMoved = false;
		// Each press clears the drag and coasting state, so touching the city stops any spin still
		// running.
		mouseStart = args.Position;
		moveSpeed = 0f;
		
		if(mainCityCamera != null && !isMultiTouch)
		{
			Ray ray = mainCityCamera.ScreenPointToRay(args.Position);
			RaycastHit info;
			if(Physics.Raycast(ray, out info))
			{
				// Kept so that OnCityMouseUp can send MouseUp to the same object even if the
				// pointer has moved away.
				objectMouseDown = info.transform.gameObject;
				ClickHandler handler = objectMouseDown.GetComponent<ClickHandler>();
				if(handler != null)
				{
					handler.MouseDown(source, args);
				}
			}
		}
	}

	Vector3 GetRealRotate()
	{
		// Maps Unity's 0..360 angles to -180..180, so a stored z of 350 becomes -10 and can be
		// compared with the negative limits.
		Vector3 original = rotateObject.transform.localEulerAngles;
		if(original.z > 180f)
		{
			original = new Vector3(original.x, original.y, original.z - 360f);
		}
		if(original.x > 180f)
		{
			original = new Vector3(original.x - 360f, original.y, original.z);
		}

		return original;
	}

	void SetRealRotate(Vector3 rotation)
	{
		// x is kept inside its limits by bounceBack while z may pass them by bounceBack; the
		// result replaces the whole local rotation.
		if(rotation.x > maxRotation.x - bounceBack)
		{
			rotation.x = maxRotation.x - bounceBack;
		}
		
		if(rotation.x < minRotation.x + bounceBack)
		{
			rotation.x = minRotation.x + bounceBack;
		}

		if(rotation.z < minRotation.z - bounceBack)
		{
			rotateObject.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, minRotation.z - bounceBack);
		}
		else if(rotation.z > maxRotation.z + bounceBack)
		{
			rotateObject.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, maxRotation.z + bounceBack);
		}
		else
		{
			rotateObject.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
		}
	}

	void FixedUpdate()
	{
		// Runs only while no finger is down and no pinch is active, once per fixed timestep.
		if(!isDown && !isMultiTouch)
		{
			if(!needBounce)
			{
				Vector3 originalAngles = GetRealRotate();

				// A bounce starts when coasting has stopped past a limit, or at once when z
				// reaches the full overshoot bound; the destination is that limit's z, and
				// coasting speed is dropped.
				if((moveSpeed <= 0 && originalAngles.z >= maxRotation.z) || originalAngles.z >= maxRotation.z + bounceBack)
				{
					needBounce = true;
					bounceDir = -1;
					moveSpeed = 0;
					bounceDestination = maxRotation;
				}
				else if((moveSpeed <= 0 && originalAngles.z <= minRotation.z) || originalAngles.z <= minRotation.z - bounceBack)
				{
					needBounce = true;
					bounceDir = 1;
					moveSpeed = 0;
					bounceDestination = minRotation;
				}
			}

			if(needBounce)
			{
				float moveZ = bounceSpeed * Time.deltaTime * bounceDir;

				Vector3 realRotate = GetRealRotate();
				float targetZ = realRotate.z + moveZ;
				// When this step would cross the destination, z is snapped to it and the bounce
				// ends.
				if(bounceDir > 0 && targetZ - bounceDestination.z >= 0)
				{
					targetZ = bounceDestination.z;
					needBounce = false;
				}
				else if(bounceDir < 0 && targetZ - bounceDestination.z <= 0)
				{
					targetZ = bounceDestination.z;
					needBounce = false;
				}

				SetRealRotate(new Vector3(realRotate.x, realRotate.y, targetZ));
			}
			else if(moveSpeed > 0f)
			{
				Vector3 originalAngles = GetRealRotate();
				float moveZ = moveSpeed * Time.deltaTime * moveDir;
				originalAngles = new Vector3(originalAngles.x, originalAngles.y, originalAngles.z + moveZ);
				SetRealRotate(originalAngles);
				// With friction 20, a speed of 10 degrees per second runs out after about 0.5 s; a
				// negative result ends coasting at the next check.
				moveSpeed -= friction * Time.deltaTime;
			}
		}
	}

	public void OnCityMouseUp(dfControl source, dfMouseEventArgs args)
	{
		isDown = false;
		// Only a press that never passed the move threshold counts as a tap; the hit object's
		// dfControl, which may be null, is passed to Touched.
		if(!isMoved && !isMultiTouch)
		{
			Debug.Log("OnMouseUp: " + args.Position);
			if(mainCityCamera != null)
			{
				Ray ray = mainCityCamera.ScreenPointToRay(args.Position);
				RaycastHit info;
				if(Physics.Raycast(ray, out info))
				{
					GameObject target = info.transform.gameObject;
					dfControl cotrol = target.GetComponent<dfControl>();
					ClickHandler handler = target.GetComponent<ClickHandler>();
					if(handler != null)
					{
						handler.Touched(cotrol, args);
					}
				}
			}
		}

		// MouseUp goes to the pressed object whether the press became a drag or a tap.
		if(objectMouseDown != null)
		{
			ClickHandler handler = objectMouseDown.GetComponent<ClickHandler>();
			if(handler != null)
			{
				handler.MouseUp(source, args);
			}
			objectMouseDown = null;
		}
	}



	//MultiTouch
	public void OnMultiTouchEnd()
	{
		endGesture();
		// isMultiTouch stays set for half a second after the pinch ends, so lifting the fingers is
		// not read as a drag or a tap.
		StartCoroutine(DelayFun1(0.5f));
	}

	IEnumerator DelayFun1(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		isMultiTouch = false;
	}
	
	public void OnMultiTouch(dfControl sender, dfTouchEventArgs args)
	{
		List<Touch> touches = args.Touches;
		// Ready, Failed and Ended restart detection; a resize-like movement then moves Detecting
		// to Possible, and further ones move to Changed.
		if (this.State == dfGestureState.Ready || this.State == dfGestureState.Failed || this.State == dfGestureState.Ended)
		{
			this.State = dfGestureState.Detecting;
		}
		else if (this.State == dfGestureState.Detecting)
		{
			if ( isResizeMovement(args.Touches))
			{
				this.State = dfGestureState.Possible;
				this.StartPosition = this.CurrentPosition = getCenter(touches);
				// Distance between the first two touches, used as the baseline for the next
				// SizeDelta.
				lastDistance = Vector2.Distance(touches[0].position, touches[1].position);

				SizeDelta = 0;

				isMultiTouch = true;
			}
		}
		else if( this.State == dfGestureState.Possible || this.State == dfGestureState.Changed)
		{
			if ( isResizeMovement(touches))
			{
				this.State = dfGestureState.Changed;
				this.CurrentPosition = getCenter(touches);
				float distance = Vector2.Distance(touches[0].position, touches[1].position);
				SizeDelta = distance - lastDistance;
				lastDistance = distance;
				
				// Spreading the fingers by 80 units lowers the field of view by 2; only spreading
				// is applied, and only while the result stays above 15, so pinching in does not
				// widen the view.
				float newFieldOfView = mainCityCamera.fieldOfView - SizeDelta / 40;
				if(SizeDelta > 0 && newFieldOfView > 15)
				{
					mainCityCamera.fieldOfView = newFieldOfView;
				}
			}
		}
	}
	
	Vector2 getCenter(List<Touch> touches)
	{
		Vector2 v = Vector2.zero;
		for (int i = 0; i < touches.Count; i++) 
		{
			v += touches[i].position;
		}
		// Mean position of all touches; callers reach it only after isResizeMovement has confirmed
		// at least two.
		return v / touches.Count;
	}
	
	bool isResizeMovement(List<Touch> touches)
	{
		if (touches.Count < 2)
			return false;
		
		Touch t1 = touches[0];
		// Each finger's movement is reduced to a unit direction and compared with the line joining
		// the two fingers; movement mostly along that line, toward or away from the other finger,
		// passes the threshold.
		Vector2 d1 = (t1.deltaPosition * (Time.deltaTime / t1.deltaTime)).normalized;
		Touch t2 = touches[1];
		Vector2 d2 = (t2.deltaPosition * (Time.deltaTime / t2.deltaTime)).normalized;
		float r1 = Vector2.Dot(d1, (t1.position - t2.position).normalized);
		float r2 = Vector2.Dot(d2, (t2.position - t1.position).normalized);
		return (Mathf.Abs(r1) >= 0.21460181f || Mathf.Abs(r2) >= 0.21460181f);
	}
	
	void endGesture()
	{
		// A gesture that never changed ends as Failed and a changed one as Ended, and in both
		// cases the field of view returns to 35; any other state goes straight to Ready.
		if (this.State == dfGestureState.Possible || this.State == dfGestureState.Changed)
		{
			if (this.State == dfGestureState.Possible)
			{
				this.State = dfGestureState.Failed;
			}
			else
			{
				this.State = dfGestureState.Ended;
			}

			lastDistance = SizeDelta = 0;

			mainCityCamera.fieldOfView = 35;
		}
		else
		{
			this.State = dfGestureState.Ready;
		}
	}
}
