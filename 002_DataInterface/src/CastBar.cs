/*
 * Fills a progress bar over a cast time by raising the _Rate float on the bar's material each
 * fixed step. The bar hides itself once progress reaches 1 or when StopCast is called.
 */
using UnityEngine;

public class CastBar : MonoBehaviour {

	public GameObject progressBar;
	private float castTime;
	private bool showCastBar = false;
	private float speed;
	private float currentProgress;
	private Renderer renderer;
	
	public void SetCastTime(float time)
	{
		castTime = time;
		// Progress per second, so time must be positive. For example, 2 seconds gives 0.5 per
		// second and reaches 1 after two seconds.
		speed = 1.0f/time;
		
		gameObject.SetActive (true);
		currentProgress = 0.0f;
		showCastBar = true;
		
		GetBarRenderer();
		
		if(renderer != null)
		{
			renderer.material.SetFloat ("_Rate", 0.0f);
		}
	}
	
	public void StopCast()
	{
		castTime = 0.0f;
		gameObject.SetActive (false);
		showCastBar = false;
	}
	
	/// <summary>
	/// Looks for a child named Bar only when progressBar is unset, and caches the renderer so later
	/// casts skip the lookup.
	/// </summary>
	void GetBarRenderer()
	{
		if(renderer == null)
		{
			if(progressBar == null)
			{
				Transform child = gameObject.transform.Find ("Bar");
				if(child != null)
					progressBar = child.gameObject;
			}
			
			if(progressBar != null)
				renderer = progressBar.GetComponent<Renderer>();
		}
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(showCastBar)
		{
			currentProgress += Time.deltaTime * speed;
			
			if(currentProgress >= 1.0f)
			{
				StopCast();
			}
			else if(renderer != null)
			{
				renderer.material.SetFloat ("_Rate", currentProgress);
			}
		}
	}
}
