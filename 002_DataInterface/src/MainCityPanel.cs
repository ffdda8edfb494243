/*
 * Turns horizontal drags on a city view into z-axis rotation of the object tagged MainCitySphere,
 * and forwards taps to TouchHandler components under the pointer. Mouse down records the start
 * point and the pressed object. Mouse move rotates once the drag passes a threshold. Mouse up
 * reports a tap or releases the pressed object. While released, FixedUpdate coasts on the last
 * drag speed and eases the angle back inside the limits.
 */
using UnityEngine;

public class MainCityPanel : MonoBehaviour
{
	public float isMoveThreshold = 15f;

	public float friction = 0.9f;

	public float deltaTime = 0.02f;

	public float bounceBack = 5f;

	private Vector3 maxRotation = new Vector3(0f, 0f, 26f);

	private Vector3 minRotation = new Vector3(0f, 0f, -20f);

	private GameObject rotateObject;

	private Camera mainCityCamera;

	private GameObject objectMouseDown;

	private bool isDown;

	private bool isMoved;

	private Vector2 mouseStart;

	private float moveSpeed;

	private Vector2 moveDelta;

	private float moveDir;

	private bool needBounce;

	private int bounceDir;

	private float bounceSpeed;

	private Vector3 bounceDestination;

	private void Start()
	{
		this.rotateObject = GameObject.FindWithTag("MainCitySphere");
		GameObject cameraObject = GameObject.FindWithTag("MainCityCamera");
		if (cameraObject != null)
		{
			this.mainCityCamera = cameraObject.GetComponent<Camera>();
		}
	}

	public void SetMaxRotaion(float left, float right)
	{
	}

	/// <summary>
	/// Raw Euler z lies in 0..360, so a result between maxRotation.z and 180 counts as beyond the
	/// upper limit; a refused step returns false and leaves the transform unchanged.
	/// </summary>
	private bool RotateCamera(Vector3 rotate)
	{
		Vector3 localEulerAngles = this.rotateObject.transform.localEulerAngles;
		if (localEulerAngles.z + rotate.z >= this.maxRotation.z && localEulerAngles.z + rotate.z <= 180f)
		{
			return false;
		}
		if (localEulerAngles.z + rotate.z <= this.minRotation.z && localEulerAngles.z + rotate.z > 180f)
		{
			return false;
		}
		this.rotateObject.transform.Rotate(rotate);
		return true;
	}

	public void OnCityMouseMove(dfControl source, dfMouseEventArgs args)
	{
		if (this.isDown && this.rotateObject != null)
		{
			// A press counts as a drag only after horizontal travel exceeds isMoveThreshold, 15
			// pixels by default, so small jitter still ends as a tap.
			if (!this.isMoved && Mathf.Abs(args.Position.x - this.mouseStart.x) > this.isMoveThreshold)
			{
				this.isMoved = true;
			}
			if (this.isMoved)
			{
				Vector3 realRotate = this.GetRealRotate();
				// Dragging applies only inside the limits widened by bounceBack, -25 to 31 degrees
				// with the defaults; for example z 10 with MoveDelta.x 4 becomes 14.
				if (realRotate.z > this.minRotation.z - this.bounceBack && realRotate.z < this.maxRotation.z + this.bounceBack)
				{
					// Speed is the pixel delta per frame time; the pixel delta itself is added to z
					// as degrees, and SetRealRotate clamps the result.
					float speed = args.MoveDelta.x / Time.deltaTime;
					realRotate = new Vector3(realRotate.x, realRotate.y, realRotate.z + args.MoveDelta.x);
					this.SetRealRotate(realRotate);
					// The last speed is kept so FixedUpdate can coast after release.
					this.moveSpeed = speed;
				}
			}
		}
	}

	public void OnCityMouseDown(dfControl source, dfMouseEventArgs args)
	{
		this.isDown = true;
		this.isMoved = false;
		this.mouseStart = args.Position;
		this.moveSpeed = 0f;
		if (this.mainCityCamera != null)
		{
			Ray ray = this.mainCityCamera.ScreenPointToRay(args.Position);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit))
			{
				// The pressed object is remembered so the release reaches it even if the pointer
				// has moved elsewhere.
				this.objectMouseDown = raycastHit.transform.gameObject;
				TouchHandler touchHandler = this.objectMouseDown.GetComponent<TouchHandler>();
				if (touchHandler != null)
				{
					touchHandler.MouseDown();
				}
			}
		}
	}

	/// <summary>
	/// Maps the 0..360 Euler z to a signed angle, so 340 becomes -20 and limits compare directly.
	/// </summary>
	private Vector3 GetRealRotate()
	{
		Vector3 localEulerAngles = this.rotateObject.transform.localEulerAngles;
		if (localEulerAngles.z > 180f)
		{
			localEulerAngles = new Vector3(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z - 360f);
		}
		return localEulerAngles;
	}

	/// <summary>
	/// Clamps z to the widened limits; with defaults a requested 40 is set as 31 and -30 as -25.
	/// </summary>
	private void SetRealRotate(Vector3 rotation)
	{
		if (rotation.z < this.minRotation.z - this.bounceBack)
		{
			this.rotateObject.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, this.minRotation.z - this.bounceBack);
		}
		else if (rotation.z > this.maxRotation.z + this.bounceBack)
		{
			this.rotateObject.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, this.maxRotation.z + this.bounceBack);
		}
		else
		{
			this.rotateObject.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
		}
	}

	private void FixedUpdate()
	{
		if (!this.isDown)
		{
			if (!this.needBounce)
			{
				Vector3 realRotate = this.GetRealRotate();
				// A bounce toward the upper limit starts when z is at or past it while moveSpeed
				// is not positive, or when z reaches the widened edge; the lower case mirrors
				// this, and speed is zeroed.
				if ((this.moveSpeed <= 0f && realRotate.z >= this.maxRotation.z) || realRotate.z >= this.maxRotation.z + this.bounceBack)
				{
					this.needBounce = true;
					this.bounceDir = -1;
					this.moveSpeed = 0f;
					this.bounceDestination = this.maxRotation;
				}
				else if ((this.moveSpeed <= 0f && realRotate.z <= this.minRotation.z) || realRotate.z <= this.minRotation.z - this.bounceBack)
				{
					this.needBounce = true;
					this.bounceDir = 1;
					this.moveSpeed = 0f;
					this.bounceDestination = this.minRotation;
				}
			}
			if (this.needBounce)
			{
				float step = this.bounceSpeed * Time.deltaTime * (float)this.bounceDir;
				Vector3 realRotate = this.GetRealRotate();
				float targetZ = realRotate.x + step;
				// The bounce ends once the target reaches bounceDestination.z in bounceDir,
				// snapping to it and clearing needBounce.
				if (this.bounceDir > 0 && targetZ - this.bounceDestination.z >= 0f)
				{
					targetZ = this.bounceDestination.z;
					this.needBounce = false;
				}
				else if (this.bounceDir < 0 && targetZ - this.bounceDestination.z <= 0f)
				{
					targetZ = this.bounceDestination.z;
					this.needBounce = false;
				}
				this.SetRealRotate(new Vector3(realRotate.x, realRotate.y, targetZ));
			}
			else
			{
				Vector3 realRotate = this.GetRealRotate();
				float offset = this.moveSpeed * Time.deltaTime;
				// Only positive offsets are capped, at 300 degrees per step.
				offset = Mathf.Min(300f, offset);
				realRotate = new Vector3(realRotate.x, realRotate.y, realRotate.z + offset);
				this.SetRealRotate(realRotate);
				if (this.moveSpeed > 0f)
				{
					// Friction lowers speed by friction times the step time, 0.018 with friction
					// 0.9 and a 0.02 s step.
					this.moveSpeed -= this.friction * Time.deltaTime;
				}
				else
				{
					this.moveSpeed += this.friction * Time.deltaTime;
				}
			}
			if (Mathf.Abs(this.moveSpeed) > 10f)
			{
				// Above 10 the camera also turns by moveSpeed × deltaTime × 0.05, so 200 gives 0.2
				// degrees; a refused turn stops the motion, and speed then decays by the friction
				// factor.
				float dis = this.moveSpeed * this.deltaTime * 0.05f;
				if (!this.RotateCamera(Vector3.forward * dis))
				{
					this.moveSpeed = 0f;
				}
				this.moveSpeed *= this.friction;
			}
		}
	}

	public void OnCityMouseUp(dfControl source, dfMouseEventArgs args)
	{
		this.isDown = false;
		// A release without a drag is a tap on whatever the ray hits at the release point.
		if (!this.isMoved)
		{
			Debug.Log("OnMouseUp: " + args.Position);
			if (this.mainCityCamera != null)
			{
				Ray ray = this.mainCityCamera.ScreenPointToRay(args.Position);
				RaycastHit raycastHit;
				if (Physics.Raycast(ray, out raycastHit))
				{
					GameObject hitObject = raycastHit.transform.gameObject;
					TouchHandler touchHandler = hitObject.GetComponent<TouchHandler>();
					if (touchHandler != null)
					{
						touchHandler.Touched();
					}
				}
			}
		}
		// MouseUp always goes to the object pressed at mouse down, which is then cleared.
		if (this.objectMouseDown != null)
		{
			TouchHandler touchHandler = this.objectMouseDown.GetComponent<TouchHandler>();
			if (touchHandler != null)
			{
				touchHandler.MouseUp();
			}
			this.objectMouseDown = null;
		}
	}
}
