/*
 * Starts a dfTweenVector3 on this object with the given start, end and delay, and registers a
 * completion handler that OnDisable removes again.
 */
using UnityEngine;

public class SweepPrizeItem : MonoBehaviour {
	dfTweenVector3 _rowTween;

	TweenNotification _currentNotification;
	
	public void SetTween(Vector3 startValue ,Vector3 endValue , TweenNotification notification , float delay)
	{
		_rowTween = GetComponent<dfTweenVector3>();
		_rowTween.Play();

		_currentNotification = notification;
		_rowTween.TweenCompleted += _currentNotification;
		_rowTween.StartValue = startValue;
		_rowTween.EndValue = endValue;
		_rowTween.StartDelay = delay;
	}
	
	void OnDisable()
	{
		if(_rowTween != null)
		{
			_rowTween.TweenCompleted -= _currentNotification;
		}
	}
}
