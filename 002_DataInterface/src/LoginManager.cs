/*
 * On Start, initializes the string dictionary if it is not yet done, then calls LoginUIHandle's
 * static Create through ResourceManager.
 */
using UnityEngine;

public class LoginManager : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
	}
	
	void Start ()
	{
		LoginStart();
	}
	
	public void LoginStart()
	{
		if(!StrDict.IsInit)
		{
			StrDict.InitStrDict();
		}
		
		ResourceManager.Instance.AccessStaticMethod("LoginUIHandle", "Create");
	}
	
}
