/*
 * Brings its control to the front and plays its tween group, then destroys its own object once the
 * tween completes.
 */
using System;
using UnityEngine;

public class MidAutunmnCoinUIHandle : MonoBehaviour
{
	public MidAutunmnCoinUIHandle()
	{
	}

	public void Start()
	{
		dfTweenGroup tweenGroup = base.gameObject.GetComponent<dfTweenGroup>();
		base.gameObject.GetdfControl().BringToFront();
		tweenGroup.Play();
		tweenGroup.TweenCompleted += new TweenNotification(this.Completed);
	}

	private void Completed(dfTweenPlayableBase tween)
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
