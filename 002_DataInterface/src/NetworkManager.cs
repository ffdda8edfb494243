using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Takes the packets NetTCPClient hands over from its socket threads and handles them on the main
/// thread, in Update: connect notices (ids 1 failed, 2 lost, 3 connected) go to Network; common
/// events (2999: header, uint serial, Lua-table body, '\0') are parsed by MsgFormat and dispatched
/// by MsgHandler.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	static NetworkManager _instance = null;

	private readonly Queue<NetPacket> _packets = new Queue<NetPacket>();

	public static NetworkManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<NetworkManager>();
				if (_instance != null)
					return _instance;

				GameObject go = new GameObject("NetworkManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<NetworkManager>();
			}
			return _instance;
		}
	}

	public void AddPacket(NetPacket packet)
	{
		lock (_packets)
		{
			_packets.Enqueue(packet);
		}
	}

	public void Update()
	{
		while (true)
		{
			NetPacket packet;
			lock (_packets)
			{
				if (_packets.Count == 0)
				{
					break;
				}
				packet = _packets.Dequeue();
			}
			HandlePacket(packet);
		}
		Network.Update();
	}

	private void HandlePacket(NetPacket packet)
	{
		ushort msgId;
		packet.TOID(out msgId);
		if (msgId < LuaPacket.MSG_ID_BEGIN)
		{
			Network.OnSocketNotice(msgId, packet._peer, packet._error);
			return;
		}
		Network.OnReceive();
		if (msgId != (ushort)gsclMsgId.msgCommonEvent)
		{
			Debug.LogWarning("unhandled packet id:" + msgId);
			return;
		}
		int start = LuaPacket.MSG_HEADER_SIZE + 4;
		int end = BitConverter.ToInt32(packet._bytes, 2);
		while (end > start && packet._bytes[end - 1] == 0)
		{
			end--;
		}
		string body = Encoding.UTF8.GetString(packet._bytes, start, end - start);
		MsgFormat.InitEventDef();
		Dictionary<string, object> msg = MsgFormat.ParseMsgBodyPro(body);
		int eventId = msg["event_id"].ToInt();
		msg = MsgFormat.ReplaceMsgKeys(eventId, msg);
		MsgHandler.DispatchEvent((eMsgEventID)eventId, msg, body);
	}
}
