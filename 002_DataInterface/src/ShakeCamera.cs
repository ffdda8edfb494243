/*
 * Shakes the main camera by moving its local position around a stored base position in timed
 * steps, then restores that position when the time runs out. StartShake stores the settings and
 * runs ShakeCameraRoutine, first ending any shake already in progress.
 */
using UnityEngine;
using System.Collections;

public class ShakeCamera : MonoBehaviour {

	public bool checkToShaking;
	public float shakeTime = 1f;
	public float shakeAmount = 1f;
	public int frequency = 45;

	public AnimationCurve amountCurve;

	private Vector3 _originalPos;
	private Transform _camTransfrom;
	private bool _isShaking = false;
	private int _shakeSpeed = 5;
	private Vector3 _shakeRange = Vector3.one;

	public void StartShake(float duration = 0.1f,float amount = 0.5f  ,int fre = 45 )
	{
		if(_isShaking)
		{
			ShakeEnd();
			StopCoroutine("ShakeCameraRoutine");
		}
		_camTransfrom = Camera.main.transform;
		_originalPos = this.transform.localPosition;
		shakeTime = duration;
		shakeAmount = amount;
		frequency = fre;
		StartCoroutine("ShakeCameraRoutine");
	}

	private void ShakeEnd()
	{
		this.transform.localPosition = _originalPos;
		_isShaking = false;
		checkToShaking = false;
	}

	IEnumerator ShakeCameraRoutine()
	{
		if(frequency>0 && shakeTime>0)
		{
			_isShaking = true;

			// One offset is applied per period: frequency 45 gives steps about 0.022 s apart, so a
			// 0.1 s shake has about five steps. Nothing happens when frequency or shakeTime is
			// zero or less.
			float period = 1f/frequency;
			float shakeCount = (float)shakeTime/period;
			float timeStep = 1f/shakeCount;
			
			float elapsed = 0;
			float startTime = Time.time;
			float amount = shakeAmount;
			
			while(elapsed < shakeTime)
			{
				Vector3 offset = Vector3.Scale(SmoothRandom.GetVector3(_shakeSpeed), _shakeRange) * amount;
				_camTransfrom.localPosition = _originalPos + offset;
				// Flipping _shakeSpeed and the x of _shakeRange each step alternates the direction
				// of the offset.
				_shakeSpeed = - _shakeSpeed;

				elapsed = Time.time - startTime;
				_shakeRange = new Vector3(-_shakeRange.x,_shakeRange.y,_shakeRange.z);
				if(amountCurve!=null)
				{
					// When a curve is set, amount becomes shakeAmount times the curve's value at
					// the fraction of time elapsed.
					float percentComplete = elapsed/shakeTime;
					float curveValue = amountCurve.Evaluate(percentComplete);
					amount = shakeAmount * curveValue;
				}

				
				yield return new WaitForSeconds(period);
			}
			ShakeEnd( );
		}
	}
}
