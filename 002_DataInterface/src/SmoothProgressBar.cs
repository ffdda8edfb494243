/*
 * Eases a dfProgressBar toward a target set by SetSmoothProgress, enabling itself for the motion
 * and disabling itself once within 0.001 of the target.
 */
using UnityEngine;

public class SmoothProgressBar : MonoBehaviour {

	public float speed = 4;
	public GameObject tip;

	public dfProgressBar progressBar;
	public bool canDecrease;

	bool needUpdate = false;
	float targetProgress;

	void Start ()
	{
		progressBar = GetComponent<dfProgressBar>();	
	}
	
	public void SetSmoothProgress(float progress)
	{
		// Targets above 1 are ignored.
		if(progress > 1)
		{
			return;
		}
		if(null != progressBar)
		{
			targetProgress = progress;
			needUpdate = true;
			this.enabled = true;
		}
	}

	void FixedUpdate()
	{
		if(needUpdate && null != progressBar)
		{
			if(Mathf.Abs(progressBar.Value - targetProgress) < 0.001f)
			{
				needUpdate = false;
				this.enabled = false;
			}
			else if(!canDecrease)
			{
				if(progressBar.Value < targetProgress)
				{
					progressBar.Value = Mathf.Lerp(progressBar.Value, targetProgress, Time.deltaTime * speed);
				}
				else
				{
					// Without canDecrease, a lower target wraps around: going from 0.8 to 0.3, the
					// bar fills toward 1, resets to 0 once close to it, then rises to 0.3.
					progressBar.Value = Mathf.Lerp(progressBar.Value, 1, Time.deltaTime * speed);
					if(Mathf.Abs(1 - progressBar.Value) < 0.001f)
					{
						progressBar.Value = 0;
					}
				}
			}
			else
			{
				progressBar.Value = Mathf.Lerp(progressBar.Value, targetProgress, Time.deltaTime * speed);
			}
		}
	}
}
