// Stands in for the TalkingData analytics SDK calls: records nothing.
using System.Collections.Generic;
using UnityEngine;

public class TalkingData
{
	public static void Create(GameObject host)
	{
	}

	public static void SetAccountInfo()
	{
	}

	public static void ClearAccount()
	{
	}

	public static void BindRegisterAccount()
	{
	}

	// The server's guide-finished report, registered as a MsgHandler request handler.
	public static void ReceiveAction(Dictionary<string, object> msg)
	{
	}
}
