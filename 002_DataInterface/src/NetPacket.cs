/*
 * Holds one message in a buffer of 32768 bytes plus the header, whose first two bytes carry the
 * message ID in BitConverter byte order.
 */
using System;
using System.Net.Sockets;

public class NetPacket 
{
	public NetPacket() 
	{
		_bytes = new byte[32768 + LuaPacket.MSG_HEADER_SIZE];
	}
	
	public void CopyBytes(NetBitStream stream)
	{
		stream.BYTES.CopyTo(_bytes,0);
		_length = stream.Length;
	}
	
	public void SetIDOnly(ushort msgid)
	{
		byte[] buffer = BitConverter.GetBytes(msgid);
		buffer.CopyTo(_bytes,0);
		_length = 12;
	}

	public void TOID(out ushort msg_id)
	{
		msg_id = BitConverter.ToUInt16 (_bytes, 0);
	}

	public byte[] _bytes;
	public Socket _peer;
	public string _error = string.Empty;
	protected int _length;
};
