using System;
using System.Net.Sockets;

/// <summary>
/// One packet as NetTCPClient receives it: the 10-byte header first, then the body its size announces
/// (size = header + body), into a buffer as large as NetPacket's.
/// </summary>
public class NetBitStream
{
	public byte[] BYTES = new byte[32768 + LuaPacket.MSG_HEADER_SIZE];
	public int CurrentLength;
	public int BodyLength;
	public Socket _socket;

	public int Length
	{
		get { return CurrentLength; }
	}

	public void DecodeHeader()
	{
		BodyLength = BitConverter.ToInt32(BYTES, 2) - LuaPacket.MSG_HEADER_SIZE;
	}
}
