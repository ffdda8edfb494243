/*
 * Drives the camera's local position and rotation from six animation curves, all sampled at one
 * parameter, CurTime, kept in 0..1. Horizontal drags by a single tracked finger change CurTime.
 * TouchMoved applies each step once the drag passes MinMoveDistance, and TouchEnd applies the last
 * step and saves CurTime to PlayerPrefs under a key built from the role ID and SceneType. Start
 * reads the saved value back, clamps it and places the camera, so the chosen view carries over to
 * the next session.
 */
using UnityEngine;

public class CameraAnimationCurve : MonoBehaviour {

	public AnimationCurve AnimPositionX;
	public AnimationCurve AnimPositionY;
	public AnimationCurve AnimPositionZ;
	public AnimationCurve AnimRoationX;
	public AnimationCurve AnimRoationY;
	public AnimationCurve AnimRoationZ;
	public Camera OwnerCamera;
	public float Speed;
	public float CurTime;
	public int SceneType;
	public float MinMoveDistance = 0.05f;
	
	private Vector3 StartPosition;
	private Vector3 EndPosition;
	private Vector3 StartRotation;
	private Vector3 EndRotation;
	private Vector2 CurPosition;
	private bool isMoving = false;
	public bool touchEnabled = true;
	
	/// <summary>
	/// -1 means no finger is tracked. Only the first finger to begin is followed until it ends, and
	/// other touches are ignored meanwhile.
	/// </summary>
	private int _fingerId = -1;
	
	// Use this for initialization
	void Start () {
		OwnerCamera = this.GetComponent<Camera>();
		if(OwnerCamera == null)
			OwnerCamera = Camera.main;
		
		ReadConfigFromCache();
		// Clamping after the read keeps a stored or inspector value outside 0..1 from sampling the
		// curves past their ends.
		CurTime = ClampFloat(CurTime, 0.0f, 1.0f);
		DoMove();
	}
	
	/// <summary>
	/// Returns _p limited to [_s, _e], e.g. ClampFloat(1.3, 0, 1) gives 1. The upper bound is
	/// checked first.
	/// </summary>
	float ClampFloat(float _p, float _s, float _e){
		float returnFloat = (float)_p;
		if(_p > _e)
			returnFloat = (float)_e;
		else if(_p < _s)
			returnFloat = (float)_s;
		
		return returnFloat;
	}
	
	Vector3 ClampPoint(Vector3 _p, string type="position"){
		Vector3 returnPoint = _p;
		Vector3 start = StartPosition;
		Vector3 end = EndPosition;
		if(type == "rotation"){
			start = StartRotation;
			end = EndRotation;
		}
		
		returnPoint.x = ClampFloat(_p.x, start.x, end.x);
		returnPoint.y = ClampFloat(_p.y, start.y, end.y);
		returnPoint.z = ClampFloat(_p.z, start.z, end.z);
		return returnPoint;
	}
	
	/// <summary>
	/// Overwrites all three components of _p with the curve values at CurTime. The incoming values
	/// are discarded, so the caller's transform only supplies the variable.
	/// </summary>
	void ChangePoint(ref Vector3 _p, string type="position"){
		AnimationCurve animx = AnimPositionX;
		AnimationCurve animy = AnimPositionY;
		AnimationCurve animz = AnimPositionZ;
		if(type == "rotation"){
			animx = AnimRoationX;
			animy = AnimRoationY;
			animz = AnimRoationZ;
		}
		_p.x = animx.Evaluate(CurTime);
		_p.y = animy.Evaluate(CurTime);
		_p.z = animz.Evaluate(CurTime);
	}
	
	/// <summary>
	/// Rotation curves are read as Euler angles in degrees and turned back into a quaternion with
	/// Quaternion.Euler.
	/// </summary>
	public void DoMove(){
		Vector3 cameraCurPosition = OwnerCamera.transform.localPosition;
		Quaternion cameraCurRocation = OwnerCamera.transform.localRotation;
		Vector3 cameraCurRoationEuler = cameraCurRocation.eulerAngles;
		ChangePoint (ref cameraCurPosition);
		ChangePoint (ref cameraCurRoationEuler, "rotation");
		OwnerCamera.transform.localPosition = cameraCurPosition;
		OwnerCamera.transform.localRotation = Quaternion.Euler(cameraCurRoationEuler);
		
	}

	void Update () {
		if(touchEnabled)
		{
			// Keeps the drag threshold in 0..1. It is measured as a fraction of screen width.
			MinMoveDistance = ClampFloat(MinMoveDistance, 0.0f, 1.0f);
	        if (TouchScreenKeyboard.visible == true)
	        {
	            return;
	        }	
				
			foreach (var touch in Input.touches)
	        {
				
	            if (touch.phase == TouchPhase.Began)
	            {
	                if (_fingerId == -1)
	                {
	                    _fingerId = touch.fingerId;
	                    TouchBegan(touch.position);
	                }
	            }
	            else if (touch.phase == TouchPhase.Moved)
	            {
	                if (touch.fingerId == _fingerId)
	                {
	                    TouchMoved(touch.position);
	                }
	            }
	            else if (touch.phase == TouchPhase.Ended)
	            {
	                if (touch.fingerId == _fingerId)
	                {
	                    _fingerId = -1;
	                    TouchEnd(touch.position);
	                }
	            }
	        }			
		}
	}
	
   	void TouchBegan(Vector2 screenPosition)
    {
		CurPosition = screenPosition;
    }

	void TouchMoved(Vector2 screenPosition)
    {
		// Horizontal change since the last applied position, as a fraction of screen width. For
		// example, a 108-pixel move on a 1080-wide screen gives 0.1, which passes the default 0.05
		// threshold.
		float sub = ((float)screenPosition.x - (float)CurPosition.x)/(float)Screen.width;
		// Once the threshold is passed, isMoving stays true until TouchEnd, so later small moves
		// are applied too.
		if(Mathf.Abs(sub) >= MinMoveDistance)
			isMoving = true;
		
		if(isMoving){
			float subValue = sub * Speed;
			// Subtracting makes a rightward drag lower CurTime. With Speed 2 and sub 0.1, CurTime
			// 0.5 becomes 0.3.
			CurTime -= subValue;
			CurTime = ClampFloat(CurTime, 0.0f, 1.0f);
			DoMove();
			// CurPosition advances only when a step is applied, so moves below the threshold add
			// up against the touch start.
			CurPosition = screenPosition;
		}
    }
	
	void TouchEnd(Vector2 screenPosition)
	{
		if(isMoving){
			// Applies the distance left over since the last Moved event before the value is saved.
			float sub = ((float)screenPosition.x - (float)CurPosition.x)/(float)Screen.width;
			float subValue = sub * Speed;
			CurTime -= subValue;
			CurTime = ClampFloat(CurTime, 0.0f, 1.0f);
			WriteConfigToCache();
			DoMove();
			
			CurPosition = screenPosition;
			isMoving = false;
		}
	}
	
	void ReadConfigFromCache()
	{
		long roleid = GameData.roleProperty.ID;
		float cur = PlayerPrefs.GetFloat(roleid + "CameraAniCurveConfig_" + SceneType + "_CurTime");
		// GetFloat returns 0 for a missing key, so a stored 0 is treated as missing and the
		// inspector value is kept.
		if(cur != 0){
			CurTime = cur;
		}
	}
	
	void WriteConfigToCache()
	{
		PlayerPrefs.SetFloat(GameData.roleProperty.ID + "CameraAniCurveConfig_" + SceneType + "_CurTime", CurTime);
	}
}
