/*
 * Plays a uniform scale pulse in three stages on fixed steps: grow over scaleUpTime, hold, then
 * shrink over scaleDownTime and snap back to the original scale. StartSmoothScale sets the speeds
 * and enables the component, ignoring calls while a pulse is running. FixedUpdate advances the
 * stages and disables the component when the pulse ends.
 */
using UnityEngine;

public class CharacterSmoothScale : MonoBehaviour {
	
	public float scaleUpPercent = 0.15f;
	public float scaleDownPercent = 0.2f;
	public float scaleUpTime = 0.1f;
	public float scaleDownTime = 0.2f;
	
	private float scaleUpSpeed = 1.0f;
	public ScaleStage stage;
	private float unscaleTime;
	private bool needScale = false;
	private float orignalScale;
	private float targetScale;
	private float scaleDownSpeed;
	private float time;
	public bool testSmoothScale = false;
	
	//total scale time need be shorter than buff time
	public void StartSmoothScale(float totalScaleTime, float totalScaleUpTime, float scaleRatio)
	{
		//at the first a new stage(of two to three)
		if(stage != ScaleStage.none)
			return;
		
		this.enabled = true;
		stage = ScaleStage.scaleUp;
		// The hold lasts whatever remains of totalScaleUpTime after growing. For example, 2.0 with
		// scaleUpTime 0.1 holds for 1.9 seconds.
		unscaleTime = totalScaleUpTime - scaleUpTime;
		
		// Only the x component is recorded, and the final reset sets all three axes to it.
		orignalScale = transform.localScale.x;
		
		//relative scale * original scale
		targetScale = orignalScale + orignalScale * (scaleRatio);
		
		// Example: original 1 and ratio 0.5 give a target of 1.5 and a delta of 0.5. Growth then
		// runs at 5 per second over 0.1 s, and shrinking at 2.5 per second over 0.2 s.
		float delta = Mathf.Abs (Mathf.Abs(orignalScale) - targetScale);
		scaleUpSpeed = delta/scaleUpTime;
		scaleDownSpeed = delta/scaleDownTime;
		time = 0;
		needScale = true;
	}
	
	void FixedUpdate()
	{
		if(testSmoothScale)
		{
			StartSmoothScale (1.5f, 2.0f, 1.5f);
			testSmoothScale = false;
		}
		
		if(needScale)
		{
			switch(stage)
			{
				case ScaleStage.scaleUp:
				time += Time.deltaTime;
				if(time >= scaleUpTime)
				{
					stage = ScaleStage.unscale;
					time = 0.0f;
				}
				else
				{
					transform.localScale += scaleUpSpeed * Time.deltaTime * Vector3.one;
				}
				break;
				
				case ScaleStage.unscale:
				time += Time.deltaTime;
				if(time >= unscaleTime)
				{
					stage = ScaleStage.scaleDown;
					time = 0.0f;
				}
				break;
				
				case ScaleStage.scaleDown:
				time += Time.deltaTime;
				if(time >= scaleDownTime)
				{
					needScale = false;
					transform.localScale = new Vector3(orignalScale, orignalScale, orignalScale);
					stage = ScaleStage.none;
					this.enabled = false;
				}
				else
				{
					transform.localScale -= scaleDownSpeed * Time.deltaTime * Vector3.one;
				}
				break;
			}
		}
		
	}
}
