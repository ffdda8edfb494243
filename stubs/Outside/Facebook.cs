// Stands in for the Facebook Unity SDK 6.x (FB and its delegates), a sign-in service: never logged in
// unless a test sets FB.IsLoggedIn itself.
namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public FBResult(string error)
	{
		Error = error;
	}

	public string Error { get; private set; }
}

public class FB
{
	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn { get; set; }

	public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void ActivateApp()
	{
	}

	// Sign-in is refused: the callback gets an error and IsLoggedIn stays as it was.
	public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
	{
		if (callback != null)
			callback(new FBResult("login refused"));
	}
}
