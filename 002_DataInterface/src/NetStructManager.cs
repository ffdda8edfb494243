/*
 * Converts fixed-layout structs to and from byte arrays through unmanaged memory, and on output
 * overwrites the first HeaderSize bytes with the count of bytes after them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class NetStructManager
{
	public const int HeaderSize = 4;
	public NetStructManager()
	{
	}

	[StructLayout(LayoutKind.Sequential,Pack=1)]
	public struct TestStruct
	{
		//4+2+4+4+128 = 142
		public int header;
		public ushort msgid;
		public int n;
		public float m;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string str;
	}
		
	public static byte[] getBytes(object structObj)
	{
		int size = Marshal.SizeOf(structObj);
		byte[] bytes = new byte[size];

		IntPtr structPtr = Marshal.AllocHGlobal(size);
		Marshal.StructureToPtr(structObj, structPtr, true);
		Marshal.Copy(structPtr, bytes, 0, size);
		Marshal.FreeHGlobal(structPtr);
		// For TestStruct, 142 bytes give a header value of 138.
		EncoderHeader(ref bytes);
		return bytes;
	}

	public static object fromBytes(byte[] bytes,Type type)
	{
		int size = Marshal.SizeOf(type);
		// Returns null when the buffer is shorter than the struct; extra bytes are ignored.
		if(size > bytes.Length)
		{
			return null;
		}

		IntPtr structPtr = Marshal.AllocHGlobal(size);
		Marshal.Copy(bytes,0,structPtr,size);
		object obj = Marshal.PtrToStructure(structPtr,type);
		Marshal.FreeHGlobal(structPtr);
		return obj;
	}

	public static void EncoderHeader(ref byte[] bytes)
	{
		int length = bytes.Length - HeaderSize;
		byte[] strlength = BitConverter.GetBytes(length);
		strlength.CopyTo(bytes, 0);
	}
}
