/*
 * Fallback provider: loads via Resources.Load, returns one fixed string for any key, ignores
 * textbox requests.
 */
using UnityEngine;

public class dfResourceDefaultImpl : IDFGetResource
{
	public Object LoadResourceAtPath(string path)
	{
		return Resources.Load (path) as Object;
	}

	public string GetStr(string key)
	{
		return "Invalid";
	}

	public void ShowInputTextView (dfTextbox control)
	{

	}
}
