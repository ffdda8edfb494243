/*
 * Wraps the Facebook SDK. InitFacebook reuses an already initialized SDK by logging an app
 * activation and calling back at once, or else starts initialization. FacebookLogin skips the
 * login prompt when a session already exists.
 */
using UnityEngine;

public class FacebookHelper : MonoBehaviour
{

	public void InitFacebook(Facebook.InitDelegate onInitComplete)
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}
		else
		{
			// Initialize the Facebook SDK
			FB.Init(onInitComplete);
		}
	}

	public void FacebookLogin(Facebook.FacebookDelegate loginCallback)
	{
		if (FB.IsLoggedIn)
		{

			// Reuse existing token
			Debug.Log("Facebook Logged in");
			// The callback gets null instead of a login result here, so callers must handle a null
			// argument.
			loginCallback(null);
		}
		else
		{
			FBLogin(loginCallback);
		}
	}

	void FBLogin(Facebook.FacebookDelegate loginCallback)
	{
		FB.Login("user_about_me",loginCallback);
	}


}
