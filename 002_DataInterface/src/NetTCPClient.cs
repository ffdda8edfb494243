/*
 * Runs one asynchronous TCP connection whose callbacks arrive on other threads. Connect starts a
 * connect, then ConnectionCallback starts a receive loop that alternates between reading a
 * fixed-size header and reading the body length it declares, and each complete message goes to
 * NetworkManager as a NetPacket. Connection events are reported as ID-only packets: 1 for a failed
 * resolve or refused connect, 2 for a lost connection, 3 for connected. Outgoing buffers are
 * queued by AddToMsgList and sent one at a time, each SendCallback starting the next. SetIPAndPort
 * must be called before Connect or Send.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;

public class NetTCPClient
{
	/// <summary>
	/// Written from callback threads and read by CheckSocketStatus.
	/// </summary>
	private eSocketStatus _socketStatus;
	/// <summary>
	/// True while a BeginSend is in flight; guarded by _sendLock so only one send runs at a time.
	/// </summary>
	private bool _sendingFlag;
	private NetworkManager _netMgr;
	private Socket _socket;
	private String address;
	private int remotePort;

	public int _sendTimeout = 1000;
	public int _revTimeout = 1000;
	public int _revBufSize = 8192;
	private List<NetBitStream> _msgList = new List<NetBitStream>();
	private Queue<byte[]> _sendQueue = new Queue<byte[]> ();
	private readonly object _sendLock = new object();
	public NetTCPClient()
	{
		_netMgr = NetworkManager.Instance;
	}

	public void SetIPAndPort(string ip,int port)
	{
		address = ip;
		remotePort = port;
	}

	/// <summary>
	/// Returns true once a connect has been started, not when it completes; the outcome arrives
	/// later as packet 1, 2 or 3. Only the first resolved address is used: a throw returns false,
	/// and the loop breaks after one BeginConnect.
	/// </summary>
	public bool Connect()
	{
		if (_socket != null&&_socket.Connected)
		{
			return true;
		}

		if (address.Length <= 0||remotePort <= 0) 
		{
			UnityEngine.Debug.Log("ip or port cannot be null");
			return false;
		}

		IPAddress[] ipAddresses = null;
		try 
		{
			ipAddresses =  Dns.GetHostAddresses(address);
		}
		catch(Exception e) 
		{
			UnityEngine.Debug.Log("IPAddress fail:"+e.Message);
			PushPacket (1,e.Message);
			return false;
		}

		foreach (IPAddress ipAddress in ipAddresses) 
		{
			try
			{

				IPEndPoint hostEndPoint = new IPEndPoint (ipAddress, remotePort);

				// Create the socket and connect to the server
				_socket = new Socket(hostEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				UnityEngine.Debug.Log("BeginConnect _socket:"+_socket.Handle);

				_socketStatus = eSocketStatus.Connecting;
				var _asyncResult = _socket.BeginConnect(hostEndPoint, new AsyncCallback(ConnectionCallback),_socket);
				break;

			}
			catch (System.Exception ex)
			{
				UnityEngine.Debug.Log("CONNECTION_ATTEMPT_FAILED:"+ex.Message);
				PushPacket (1,ex.Message);
				return false;
			}
		}
		return true;
	}

	private void ConnectionCallback(IAsyncResult ar)
	{
		NetBitStream _bitStream = new NetBitStream ();

		_bitStream._socket = (Socket)ar.AsyncState;
		try
		{
			UnityEngine.Debug.Log("ConnectionCallback _socket:"+_socket.Handle);
			_bitStream._socket.EndConnect(ar);
			_bitStream._socket.ReceiveBufferSize = _revBufSize;
			_socketStatus = eSocketStatus.Connected;
			PushPacket (3,string.Empty);

			// The first read asks for exactly the header size, so the header can be decoded before
			// the body length is known.
			_bitStream._socket.BeginReceive( _bitStream.BYTES, 0,LuaPacket.MSG_HEADER_SIZE,SocketFlags.None,new AsyncCallback(ReceiveHeader),_bitStream);
		}
		catch (System.Exception ex)
		{
			// Exceptions other than SocketException push no packet; only Disconnect runs.
			if(ex.GetType() == typeof(SocketException))
			{
				UnityEngine.Debug.Log("ConnectionCallback Exception:"+((SocketException)ex).SocketErrorCode);
				if(((SocketException)ex).SocketErrorCode == SocketError.ConnectionRefused)
				{
					PushPacket (1,ex.Message);
				}
				else
				{
					PushPacket (2,ex.Message);//断线
				}
			}
			Disconnect ();
		}
	}

	#region 接收
	private void ReceiveHeader(IAsyncResult ar)
	{
		NetBitStream _bitStream = (NetBitStream)ar.AsyncState;
		if (_bitStream._socket == null || !_bitStream._socket.Connected) 
		{
			_socketStatus = eSocketStatus.Disconnected;
			PushPacket (2,string.Empty);
			return;
		}
		try
		{
			SocketError errorCode;
			var read = _bitStream._socket.EndReceive(ar, out errorCode);
			_bitStream.CurrentLength += read;
			// Zero bytes read means the peer closed the connection.
			if (read < 1)
			{
				//断线
				UnityEngine.Debug.Log("ReceiveHeader read < 1 CONNECTION_LOST errorCode:"+errorCode + " _socket:"+_bitStream._socket.Handle);
				PushPacket (2,string.Empty);
				Disconnect();
				return;
			}

			// A header can arrive in pieces: after a 6-byte read the next receive asks for 4 more
			// at offset 6.
			if (_bitStream.CurrentLength != LuaPacket.MSG_HEADER_SIZE) 
			{
				_bitStream._socket.BeginReceive
				(_bitStream.BYTES,_bitStream.CurrentLength,LuaPacket.MSG_HEADER_SIZE - _bitStream.CurrentLength,SocketFlags.None,new AsyncCallback(ReceiveHeader),_bitStream);
			}
			else
			{
				// The body goes straight after the header in the same buffer: BodyLength bytes at
				// offset CurrentLength.
				_bitStream.DecodeHeader();
				_bitStream._socket.BeginReceive
				(_bitStream.BYTES,_bitStream.CurrentLength,_bitStream.BodyLength,SocketFlags.None,new AsyncCallback(ReceiveBody),_bitStream);
			}
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogError("ReceiveHeader Exception CONNECTION_LOST Exception:"+ex.ToString());
			PushPacket (2,ex.Message);
			Disconnect ();
		}
	}

	private void ReceiveBody(IAsyncResult ar)
	{
		NetBitStream _bitStream = (NetBitStream)ar.AsyncState;
		if (_bitStream._socket == null || !_bitStream._socket.Connected) 
		{
			//断线
			_socketStatus = eSocketStatus.Disconnected;
			PushPacket (2,string.Empty);
			return;
		}
		try
		{
			SocketError errorCode;
			int read = _bitStream._socket.EndReceive(ar, out errorCode);
			_bitStream.CurrentLength += read;
			if (read < 1)
			{
				PushPacket (2,string.Empty);//断线
				Disconnect();
				UnityEngine.Debug.Log("ReceiveBody read < 1 CONNECTION_LOST errorCode:"+errorCode + " _socket:"+_bitStream._socket.Handle);
				return;
			}

			// CurrentLength counts header plus body. Example: header 10, body 100, 60 bytes so far
			// gives CurrentLength 70, so 40 more are requested at offset 70.
			if(_bitStream.CurrentLength - LuaPacket.MSG_HEADER_SIZE != _bitStream.BodyLength)
			{
				_bitStream._socket.BeginReceive
				(_bitStream.BYTES,_bitStream.CurrentLength,_bitStream.BodyLength + LuaPacket.MSG_HEADER_SIZE - _bitStream.CurrentLength,SocketFlags.None,new AsyncCallback(ReceiveBody),_bitStream);
			}
			else
			{
				PushPacket2(_bitStream);
				// A fresh stream restarts the cycle with its own length counter; the finished one
				// was already copied by PushPacket2.
				NetBitStream new_bitStream = new NetBitStream();
				new_bitStream._socket = _bitStream._socket;
				new_bitStream._socket.BeginReceive
				(new_bitStream.BYTES,new_bitStream.CurrentLength,LuaPacket.MSG_HEADER_SIZE,SocketFlags.None,new AsyncCallback(ReceiveHeader),new_bitStream);
				_bitStream = null;
			}
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogError("ReceiveBody Exception CONNECTION_LOST Exception:"+ex.ToString());
			PushPacket (2,ex.Message);
			Disconnect ();
		}
	}
	#endregion
	#region 发送
	public bool Send()
	{
		lock (_sendLock)
		{
			if (!CheckSend()) 
			{
				return false;
			}
			try 
			{
				// Set before BeginSend and cleared only in SendCallback or Disconnect, so
				// CheckSend refuses a second send until this one ends.
				_sendingFlag = true;
				byte[] buffer = _sendQueue.Dequeue();
				var _asyncResult = _socket.BeginSend(buffer,0,buffer.Length,SocketFlags.None, new AsyncCallback (SendCallback), _socket);
				return true;
			} 
			catch (System.Exception ex) 
			{
				UnityEngine.Debug.LogError("Send Exception:"+ex.Message);
				PushPacket(2,string.Empty);  
				Disconnect ();
				return false;
			}
		}
	}

	private void SendCallback(IAsyncResult ar)
	{
		try
		{
			Socket handler = (Socket)ar.AsyncState;
			int nBytesSent = handler.EndSend (ar);

			lock (_sendLock)
			{
				_sendingFlag = false;
			}
			// Starts the next queued buffer, if any, so the queue drains one buffer per callback.
			Send ();
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogError("SendCallback Exception:"+ex.Message);
			PushPacket(2,string.Empty);  
			Disconnect () ;
		}
	}
	#endregion
	/// <summary>
	/// Can run on callback threads; resetting _sendingFlag and emptying the send queue means a
	/// later connection starts with nothing pending.
	/// </summary>
	public void Disconnect()
	{
		_sendingFlag = false;
		_socketStatus = eSocketStatus.Disconnected;
		try
		{
			if (_socket != null)
			{
				ClearMsgList();
				_socket.Close();
				_socket = null;
			}
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogError("Disconnect Exception:"+ex.Message);
		}
	}
	/// <summary>
	/// Status-only packet: SetIDOnly writes the ID, and _error carries the exception text, which is
	/// empty when there is none.
	/// </summary>
	private void PushPacket(ushort msgid,string exception)
	{
		NetPacket packet = new NetPacket();
		packet.SetIDOnly(msgid);
		packet._error = exception;
		packet._peer = _socket;
		_netMgr.AddPacket(packet);
	}

	private void PushPacket2(NetBitStream stream)
	{
		NetPacket packet = new NetPacket();
		stream.BYTES.CopyTo(packet._bytes,0);
		packet._peer = stream._socket;

		ushort msg_id = 0;
		packet.TOID (out msg_id);
		// ID 3000 carries a compressed payload: its length is the UInt16 at offset
		// MSG_HEADER_SIZE, and the data starts four bytes later. The decompressed bytes become
		// packet2's buffer, and only packet2 is queued.
		if (msg_id == 3000)
		{
			NetPacket packet2 = new NetPacket ();
			int len = BitConverter.ToUInt16 (packet._bytes, LuaPacket.MSG_HEADER_SIZE);
			byte[] buffer = new byte[len];
			Array.Copy (packet._bytes, LuaPacket.MSG_HEADER_SIZE + 4, buffer, 0, len);
			ZIPLib.DecompressData (buffer, out packet2._bytes);

			packet2._peer = stream._socket;
			_netMgr.AddPacket (packet2);
			buffer = null;
			packet2 = null;
		}
		else
		{
			_netMgr.AddPacket (packet);
		}
		packet = null;
	}


	public void Restart()
	{
		Disconnect();
		if(!Connect())
		{
			UnityEngine.Debug.Log("connect error");
		}
	}

	#region 发送
	public void AddToMsgList(NetBitStream msg)
	{
		_msgList.Add (msg);
	}

	public void AddToMsgList(byte[] msg_buffer)
	{
		lock (_sendLock)
		{
			_sendQueue.Enqueue (msg_buffer);
		}
	}

	/// <summary>
	/// Empties the pending send queue; a buffer already dequeued by Send is not affected.
	/// </summary>
	public void ClearMsgList()
	{
		lock (_sendLock)
		{
			_sendQueue.Clear ();
		}
	}

	/// <summary>
	/// Called only inside Send's lock, so its reads of _sendQueue and _sendingFlag are not
	/// interleaved with another Send or SendCallback.
	/// </summary>
	private bool CheckSend()
	{
		if (address.Length <= 0 || remotePort <= 0) 
		{
			UnityEngine.Debug.Log("sending Length is not available!!!!!!!!!!!!!");
			return false;	
		}
		
		if (_socket == null||!_socket.Connected) 
		{
			UnityEngine.Debug.Log("socket is null !!!!!!!!!!!!!");
			_socketStatus = eSocketStatus.Disconnected;
			return false;
		}
		// Returns false both when idle and when a send is already running; in the latter case
		// SendCallback picks up the queued buffers.
		if (_sendQueue.Count == 0 || _sendingFlag) 
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Calling this while a send is running does nothing, since CheckSend refuses.
	/// </summary>
	public void SendMsgExt()
	{
		Send ();
	}

	public eSocketStatus CheckSocketStatus()
	{
		return _socketStatus;
	}
	#endregion
}
