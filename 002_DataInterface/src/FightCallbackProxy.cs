using System.Collections.Generic;

/// <summary>
/// IFightCallbackProxy for the 001 screens: the fight end callbacks FightHandle calls, and the fight
/// end screen.
/// </summary>
public class FightCallbackProxy : IFightCallbackProxy
{
	public void SetFightEndCallBack(FightEndCallBack callback)
	{
		FightHandle.endCallback = callback;
	}

	public void SetFightEndCallBackEx(FightEndCallBackEx callbackEx)
	{
		FightHandle.endCallbackEx = callbackEx;
	}

	public void CreateFightEndUI(Dictionary<string, object> msg)
	{
		FightEndUIHandle.Create(msg, 0);
	}
}
