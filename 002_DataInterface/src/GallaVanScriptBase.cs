/*
 * Base component that lets a subclass fill two per-instance maps, from event IDs and from request
 * types to MsgHandler delegates. The subclass then registers or unregisters a stored delegate with
 * MsgHandler by key alone. A key missing from its map is ignored without error. Registering first
 * asks MsgHandler to remove the same stored delegate and then adds it again, so repeat calls reuse
 * one delegate instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GallaVanScriptBase : MonoBehaviour
{
	protected Dictionary<eMsgEventID, MsgHandler.MsgEventHandler> _eventReceivers = new Dictionary<eMsgEventID, MsgHandler.MsgEventHandler>();
	protected Dictionary<eMsgRequestType, MsgHandler.MsgEventHandler> _requestReceivers = new Dictionary<eMsgRequestType, MsgHandler.MsgEventHandler>();

	protected void RegistEventFun(eMsgEventID eventId)
	{
		if (_eventReceivers.ContainsKey(eventId))
		{
			MsgHandler.UnRegistEventFun(eventId, _eventReceivers[eventId]);
			MsgHandler.RegistEventFun(eventId, _eventReceivers[eventId]);
		}
	}

	protected void UnRegistEventFun(eMsgEventID eventId)
	{
		if (_eventReceivers.ContainsKey(eventId))
		{
			MsgHandler.UnRegistEventFun(eventId, _eventReceivers[eventId]);
		}
	}

	protected void RegistRequestFun(eMsgRequestType reqType)
	{
		if (_requestReceivers.ContainsKey(reqType))
		{
			MsgHandler.UnRegistRequestFun(reqType, _requestReceivers[reqType]);
			MsgHandler.RegistRequestFun(reqType, _requestReceivers[reqType]);
		}
	}

	protected void UnRegistRequestFun(eMsgRequestType reqType)
	{
		if (_requestReceivers.ContainsKey(reqType))
		{
			MsgHandler.UnRegistRequestFun(reqType, _requestReceivers[reqType]);
		}
	}
}
