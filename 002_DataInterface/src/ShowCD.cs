/*
 * Shows a skill cooldown as a radial fill that drains over the cooldown and a number sprite named
 * CD plus the remaining whole seconds.
 */
using UnityEngine;


public class ShowCD : MonoBehaviour
{
	dfRadialSprite cdTip;
	dfSprite num;
	
	// Use this for initialization
	void Start()
	{
		cdTip = gameObject.GetComponent<dfRadialSprite>();

		GameObject numObj = transform.Find("num").gameObject;
		if(null != numObj)
		{
			num = numObj.GetComponent<dfSprite>();

		}
	}

	bool startUpdate = false;
	float cd;

	float remainCD;
	int previsCD;
	
	public void StartUpdate (float _cd)
	{
		startUpdate = true;
		this.enabled = true;
		this.cd = _cd;
		// A fractional cooldown is truncated for the number: with 2.5 the sprite shows CD2 and
		// first changes after 1.5 s, when remainCD reaches 1.0.
		previsCD = (int)_cd;
		remainCD = _cd;

		cdTip.FillAmount = 1.0f;
		cdTip.IsVisible = true;
		num.IsVisible = true;
		num.SpriteName = string.Format("CD{0}", previsCD);
	}

	void FixedUpdate ()
	{
		if(startUpdate)
		{
			float remaining = remainCD - Time.deltaTime;
			float percent = remaining/cd;
			remainCD = remaining;
			cdTip.FillAmount = percent;

			// Each time remainCD falls a full second below the shown count, the count steps down;
			// reaching zero hides the fill and disables the component.
			if(previsCD - remainCD >= 1.0f)
			{
				previsCD--;
				if(previsCD <= 0)
				{
					startUpdate = false;
					this.enabled = false;
					cdTip.IsVisible = false;
				}
				else
				{
					num.SpriteName = string.Format("CD{0}",previsCD);
				}
			}
		}
	}


}
