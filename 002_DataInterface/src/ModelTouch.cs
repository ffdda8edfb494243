/*
 * Carries an integer tag and invokes touchedHandle with itself when TouchedModel runs, if set.
 */
using UnityEngine;

public class ModelTouch : MonoBehaviour
{
	public TapModelEventHandle touchedHandle
	{
		get;
		set;
	}

	public int ModelTag
	{
		get;
		set;
	}

	public void TouchedModel()
	{
		if (this.touchedHandle != null)
		{
			this.touchedHandle(this);
		}
	}
}
