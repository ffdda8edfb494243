/*
 * Follows a target with a dead zone. Nothing moves until the camera's z is more than moveThreshold
 * from the target plus offset. FixedUpdate then moves the camera straight toward that point at
 * moveSpeed units per second until it is within about 0.03 units, and then waits again.
 */
using UnityEngine;

public class FightCameraMovement : MonoBehaviour {

	public GameObject target;

	public bool needAdjust = false;
	public Vector3 targetPos;
	public Vector3 newPos;
	public Vector3 offset;
	private float moveThreshold = 1.0f;
	private Vector3 relPos = new Vector3 (0f, 0f, 0f);
	private float moveSpeed = 4.1f;

	public void ClearCameraTarget()
	{
		target = null;
	}

	public void SetCameraTarget(GameObject _target, Vector3 _offset)
	{
		target = _target;
		offset = _offset;
		needAdjust = false;
	}

	void FixedUpdate () {
		if(target != null){
			Vector3 targetPos = target.transform.position + offset;
			if(needAdjust == false){
				if(Mathf.Abs(targetPos.z - this.transform.position.z) > moveThreshold){
					needAdjust = true;
					
					//record the new stable point
					newPos = (target.transform.position + relPos);
				}
			}
			
			if(needAdjust)
			{
				//go toward the new established point
				Vector3 _targetPos = targetPos + relPos;
				// The goal is recomputed every step from the target's current position, so a
				// moving target is chased until the camera catches it.
				transform.position = Vector3.MoveTowards (transform.position, _targetPos, moveSpeed * Time.deltaTime);
				if((transform.position - _targetPos).sqrMagnitude < 0.001f)
				{
					//have arrived
					Debug.Log ("adjust end");
					needAdjust = false;
				}
			}
		}
	}
}
