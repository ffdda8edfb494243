using System.Collections.Generic;

/// <summary>
/// INetProxy for the 001 screens: sends through Network.
/// </summary>
public class NetProxy : INetProxy
{
	public void SendCommonMsg(eMsgEventID EventID, Dictionary<string, object> msg)
	{
		Network.SendCommonMsg(EventID, msg);
	}
}
