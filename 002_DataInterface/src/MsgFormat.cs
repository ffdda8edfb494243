/*
 * Builds binary frames for the server and parses table-text replies back into dictionaries. Every
 * frame starts with a 10-byte header from WriteMsgHead: a 2-byte message id, a 4-byte total size
 * and 4 zero bytes, in the platform's byte order. A serial number and/or a zero-terminated UTF-8
 * body follows the header. Bodies are serialized as {["event_id"]=N,name=value,...} text following
 * per-event field definitions that InitEventDef loads into EventDefList, so it must run before
 * SerializeMsg or ReplaceMsgKeys. Incoming text goes through ParseMsgBody, then ReplaceMsgKeys
 * renames the positional keys.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

public class MsgFormat
{
	/// <summary>
	/// Equals the 2 + 4 + 4 bytes written by WriteMsgHead.
	/// </summary>
	private static readonly int MsgHeadSize = 10;

	private static readonly ushort MsgCommonEventID = 2999;

	private static readonly ushort LoginLSMsgID = 3001;

	private static readonly ushort LoginGSMsgID = 1001;

	private static readonly ushort ReconnectGSMsgID = 1003;

	private static readonly ushort RetransRegMsgID = 1004;

	private static readonly uint DefaultSerialNum = 0u;

	private static readonly bool IsOpenCodeConfuse = true;

	private static Dictionary<string, int> tj;

	/// <summary>
	/// Maps an event id to its field definition array; each entry is [name, type], with a third
	/// element holding the nested event id for T and MT fields.
	/// </summary>
	private static Dictionary<int, JArray> EventDefList = new Dictionary<int, JArray>();

	public static void InitEventDef()
	{
		// Once loaded, later calls do nothing; a repeated id in the config would make Add throw.
		if (MsgFormat.EventDefList.Count > 0)
		{
			return;
		}
		JArray arrayConfigData = JSONConfigManager.GetArrayConfigData("msg_format");
		foreach (JObject eventDef in arrayConfigData)
		{
			int eventId = (int)eventDef["id"];
			JArray fieldDefs = (JArray)eventDef["def"];
			MsgFormat.EventDefList.Add(eventId, fieldDefs);
		}
	}

	public static byte[] FormatLoginLSMsg(eMsgEventID EventID, Dictionary<string, object> Msg)
	{
		string body = MsgFormat.SerializeMsg(EventID, Msg);
		// Header, 4-byte serial number, UTF-8 body and its terminator; a 20-byte body gives 10 + 4
		// + 20 + 1 = 35.
		int msgSize = MsgFormat.MsgHeadSize + 4 + Encoding.UTF8.GetByteCount(body) + 1;
		byte[] msgBuf = new byte[msgSize];
		int offset = MsgFormat.WriteMsgHead(msgBuf, MsgFormat.LoginLSMsgID, msgSize);
		MsgFormat.PushValue(msgBuf, MsgFormat.DefaultSerialNum, ref offset);
		MsgFormat.PushValue(msgBuf, body, ref offset);
		return msgBuf;
	}

	public static byte[] FormatLoginGSMsg(Dictionary<string, object> LSRspMsg)
	{
		uint accountHash = CommonUtil.GetStringHash(LSRspMsg["account"] as string);
		uint authKey = Convert.ToUInt32(LSRspMsg["auth_key"] as string);
		uint seed = Convert.ToUInt32(LSRspMsg["seed"] as string);
		string account = LSRspMsg["account"] as string;
		// Fixed 71-byte layout: header, account hash, auth key, seed, a 16-byte slot holding only
		// a terminator, and a 33-byte account slot.
		int msgSize = MsgFormat.MsgHeadSize + 4 + 4 + 4 + 16 + 33;
		byte[] msgBuf = new byte[msgSize];
		int offset = MsgFormat.WriteMsgHead(msgBuf, MsgFormat.LoginGSMsgID, msgSize);
		MsgFormat.PushValue(msgBuf, accountHash, ref offset);
		MsgFormat.PushValue(msgBuf, authKey, ref offset);
		MsgFormat.PushValue(msgBuf, seed, ref offset);
		MsgFormat.PushValue(msgBuf, string.Empty, ref offset, 16);
		// The account and its terminator must fit in 33 UTF-8 bytes; unused slot bytes stay zero
		// from the new array.
		MsgFormat.PushValue(msgBuf, account, ref offset, 33);
		return msgBuf;
	}

	public static byte[] FormatReconnectGSMsg(string account, object RandomKey)
	{
		Dictionary<string, object> msg = new Dictionary<string, object>();
		msg.Add("hash_account", CommonUtil.GetStringHash(account));
		msg.Add("account", account);
		msg.Add("random_key", RandomKey);
		string body = MsgFormat.SerializeMsg(eMsgEventID.Login_ReqSimpleKey, msg);
		body = MsgFormat.ConfuseMsgBody(body);
		// Reconnect frames carry no serial number, so only the header, the transformed body and
		// its terminator are counted.
		int msgSize = MsgFormat.MsgHeadSize + Encoding.UTF8.GetByteCount(body) + 1;
		byte[] msgBuf = new byte[msgSize];
		int offset = MsgFormat.WriteMsgHead(msgBuf, MsgFormat.ReconnectGSMsgID, msgSize);
		MsgFormat.PushValue(msgBuf, body, ref offset);
		return msgBuf;
	}

	public static byte[] FormatRetransMsg(uint MsgSerialNum)
	{
		// Header plus the 4-byte serial number being requested, 14 bytes in all.
		int msgSize = MsgFormat.MsgHeadSize + 4;
		byte[] msgBuf = new byte[msgSize];
		int offset = MsgFormat.WriteMsgHead(msgBuf, MsgFormat.RetransRegMsgID, msgSize);
		MsgFormat.PushValue(msgBuf, MsgSerialNum, ref offset);
		return msgBuf;
	}

	public static byte[] FormatCommonMsg(eMsgEventID EventID, Dictionary<string, object> Msg)
	{
		string body = MsgFormat.SerializeMsg(EventID, Msg);
		body = MsgFormat.ConfuseMsgBody(body);
		int msgSize = MsgFormat.MsgHeadSize + 4 + Encoding.UTF8.GetByteCount(body) + 1;
		byte[] msgBuf = new byte[msgSize];
		// All common events share message id 2999; the real event id travels inside the body.
		int offset = MsgFormat.WriteMsgHead(msgBuf, MsgFormat.MsgCommonEventID, msgSize);
		MsgFormat.PushValue(msgBuf, MsgFormat.DefaultSerialNum, ref offset);
		MsgFormat.PushValue(msgBuf, body, ref offset);
		return msgBuf;
	}

	/// <summary>
	/// Base64-encodes the UTF-8 body and lowers every character code by a shift of 3 to 12 taken
	/// from the Base64 length; a 24-character Base64 string uses shift 7, turning 'A' (65) into ':'
	/// (58).
	/// </summary>
	public static string ConfuseMsgBody(string src)
	{
		if (!MsgFormat.IsOpenCodeConfuse)
		{
			return src;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(src);
		src = Convert.ToBase64String(bytes);
		StringBuilder confused = new StringBuilder();
		// Base64 characters run from '+' (43) to 'z' (122), so shifted codes stay ASCII and the
		// body's UTF-8 byte count equals its length.
		int shift = src.Length % 10 + 3;
		for (int i = 0; i < src.Length; i++)
		{
			int code = (int)src[i];
			char shifted = (char)(code - shift);
			confused.Append(shifted);
		}
		return confused.ToString();
	}

	public static int WriteMsgHead(byte[] MsgBuf, ushort MsgID, int MsgSize)
	{
		// Returns 10, the offset where the payload begins.
		int offset = 0;
		byte[] idBytes = BitConverter.GetBytes(MsgID);
		idBytes.CopyTo(MsgBuf, 0);
		offset += 2;
		byte[] sizeBytes = BitConverter.GetBytes(MsgSize);
		sizeBytes.CopyTo(MsgBuf, offset);
		offset += 4;
		uint reserved = 0u;
		byte[] reservedBytes = BitConverter.GetBytes(reserved);
		reservedBytes.CopyTo(MsgBuf, offset);
		offset += 4;
		return offset;
	}

	public static void PushValue(byte[] MsgBuf, uint value, ref int offset)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		bytes.CopyTo(MsgBuf, offset);
		offset += 4;
	}

	public static void PushValue(byte[] MsgBuf, string str, ref int offset)
	{
		// Appends a zero terminator and advances by the real encoded size, so multibyte characters
		// are counted correctly.
		str += '\0';
		int byteCount = Encoding.UTF8.GetByteCount(str);
		Encoding.UTF8.GetBytes(str, 0, str.Length, MsgBuf, offset);
		offset += byteCount;
	}

	public static void PushValue(byte[] MsgBuf, string str, ref int offset, int fixedLength)
	{
		str += '\0';
		int byteCount = Encoding.UTF8.GetByteCount(str);
		Encoding.UTF8.GetBytes(str, 0, str.Length, MsgBuf, offset);
		// Advances by the slot width, not the written size, which keeps later fields at fixed
		// offsets.
		offset += fixedLength;
	}

	/// <summary>
	/// Writes fields in definition order, not dictionary order, and logs then skips any key missing
	/// from Msg; for event 5 with a single B field ok set to true the result is
	/// {["event_id"]=5,ok=1}.
	/// </summary>
	public static string SerializeMsg(eMsgEventID EventID, Dictionary<string, object> Msg)
	{
		StringBuilder serialized = new StringBuilder("{[\"event_id\"]=");
		serialized.Append((int)EventID);
		// Throws KeyNotFoundException if InitEventDef has not loaded this event.
		JArray fieldDefs = MsgFormat.EventDefList[(int)EventID];
		for (int i = 0; i < fieldDefs.Count; i++)
		{
			string key = fieldDefs[i][0].ToString();
			string type = fieldDefs[i][1].ToString().ToUpper();
			if (!Msg.ContainsKey(key))
			{
				Print.Ef("消息缺少字段 : [event={0}, key={1}]", new object[]
				{
					EventID,
					key
				});
			}
			else
			{
				serialized.Append(",");
				serialized.Append(key);
				serialized.Append("=");
				switch (type)
				{
				case "T":
					serialized.Append(MsgFormat.SerializeObject(Msg[key] as Dictionary<string, object>));
					break;
				case "MT":
					serialized.Append(MsgFormat.SerializeArray(Msg[key] as Dictionary<string, object>));
					break;
				case "B":
					// Booleans go out as 1 or 0; ReplaceMsgKeys turns 1 back into "true".
					serialized.Append(((bool)Msg[key]) ? 1 : 0);
					break;
				default:
					serialized.Append(CommonUtil.Strcat("\"{0}\"", CommonUtil.EscapeString(Msg[key].ToString())));
					break;
				}
			}
		}
		serialized.Append("}");
		return serialized.ToString();
	}

	/// <summary>
	/// Every value is escaped and quoted, and a trailing comma is kept before the closing brace, as
	/// in {a="1",}.
	/// </summary>
	public static string SerializeObject(Dictionary<string, object> Msg)
	{
		StringBuilder serialized = new StringBuilder("{");
		foreach (string key in Msg.Keys)
		{
			serialized.Append(key);
			serialized.Append("=\"");
			serialized.Append(CommonUtil.EscapeString(Msg[key].ToString()));
			serialized.Append("\",");
		}
		serialized.Append("}");
		return serialized.ToString();
	}

	/// <summary>
	/// Each row becomes [key]={field=value,} with values escaped but not quoted; row 1 with hp 5
	/// gives {[1]={hp=5,},}.
	/// </summary>
	public static string SerializeArray(Dictionary<string, object> Msg)
	{
		StringBuilder serialized = new StringBuilder("{");
		foreach (string key in Msg.Keys)
		{
			serialized.Append("[");
			serialized.Append(key);
			serialized.Append("]={");
			Dictionary<string, object> row = Msg[key] as Dictionary<string, object>;
			foreach (string itemKey in row.Keys)
			{
				serialized.Append(itemKey);
				serialized.Append("=");
				serialized.Append(CommonUtil.EscapeString(row[itemKey].ToString()));
				serialized.Append(",");
			}
			serialized.Append("},");
		}
		serialized.Append("}");
		return serialized.ToString();
	}

	/// <summary>
	/// Scans between MsgStartIndex and MsgEndIndex, which must point at an opening brace and one
	/// past its closing brace. Keys are read inside [ ], values collect later content characters,
	/// and a comma outside a nested table stores the pair as a string. A backslash in quotes is
	/// recorded and the next character kept literally. A nested brace span is parsed recursively
	/// once depth returns to zero. Example: {[1]="a",[2]={[1]="b"}} gives 1→"a" and 2→{1→"b"}; a
	/// repeated key makes Add throw.
	/// </summary>
	public static Dictionary<string, object> ParseMsgBody(string MsgBody, int MsgStartIndex, int MsgEndIndex)
	{
		Dictionary<string, object> parsed = new Dictionary<string, object>();
		int keyStart = -1;
		int keyEnd = -1;
		int valueStart = -1;
		int valueEnd = -1;
		int tableStart = -1;
		int tableEnd = -1;
		int depth = 0;
		string key = null;
		string value = null;
		bool escaped = false;
		bool inTable = false;
		bool inKey = false;
		bool isContent = false;
		bool inQuote = false;
		List<int> escapeList = new List<int>();
		// Starting one past MsgStartIndex and stopping before MsgEndIndex - 1 skips the outer
		// braces.
		for (int i = MsgStartIndex + 1; i < MsgEndIndex - 1; i++)
		{
			isContent = false;
			if (inTable)
			{
				// Inside a nested table every character, quotes and brackets included, belongs to
				// the table span.
				isContent = true;
			}
			if (escaped)
			{
				isContent = true;
				escaped = false;
			}
			else if (inQuote)
			{
				if (MsgBody[i] == '"')
				{
					inQuote = false;
				}
				else if (MsgBody[i] == '\\')
				{
					escapeList.Add(i);
					escaped = true;
				}
				else
				{
					isContent = true;
				}
			}
			else
			{
				switch (MsgBody[i])
				{
				case '"':
					inQuote = true;
					break;
				case '=':
					break;
				case '{':
					inTable = true;
					depth++;
					isContent = true;
					break;
				case '}':
					depth--;
					isContent = true;
					break;
				case '[':
					if (!inTable)
					{
						inKey = true;
						keyStart = -1;
					}
					break;
				case ']':
					if (!inTable)
					{
						inKey = false;
					}
					break;
				case ',':
					if (!inTable && keyStart != -1 && keyEnd != -1)
					{
						key = MsgBody.Substring(keyStart, keyEnd - keyStart + 1);
						if (valueStart == -1 && valueEnd == -1)
						{
							value = string.Empty;
						}
						else
						{
							value = MsgFormat.GetMsgValue(MsgBody, valueStart, valueEnd, escapeList);
						}
						parsed.Add(key, value);
						inKey = false;
						keyStart = -1;
						keyEnd = -1;
						valueStart = -1;
						valueEnd = -1;
					}
					break;
				default:
					isContent = true;
					break;
				}
			}
			if (isContent)
			{
				if (inTable)
				{
					if (tableStart == -1)
					{
						tableStart = i;
						tableEnd = i;
					}
					else
					{
						tableEnd = i;
					}
					if (depth == 0)
					{
						Dictionary<string, object> table = MsgFormat.ParseMsgBody(MsgBody, tableStart, tableEnd + 1);
						key = MsgBody.Substring(keyStart, keyEnd - keyStart + 1);
						parsed.Add(key, table);
						inTable = false;
						inKey = false;
						keyStart = -1;
						keyEnd = -1;
						tableStart = -1;
						tableEnd = -1;
					}
				}
				else if (inKey)
				{
					if (keyStart == -1)
					{
						keyStart = i;
						keyEnd = i;
					}
					else
					{
						keyEnd = i;
					}
				}
				else if (valueStart == -1)
				{
					valueStart = i;
					valueEnd = i;
				}
				else
				{
					valueEnd = i;
				}
			}
		}
		// The last pair has no trailing comma, so it is stored here.
		if (keyStart != -1 && keyEnd != -1)
		{
			key = MsgBody.Substring(keyStart, keyEnd - keyStart + 1);
			if (valueStart == -1 && valueEnd == -1)
			{
				value = string.Empty;
			}
			else
			{
				value = MsgFormat.GetMsgValue(MsgBody, valueStart, valueEnd, escapeList);
			}
			parsed.Add(key, value);
		}
		return parsed;
	}

	/// <summary>
	/// Cuts the value span and removes each recorded backslash inside it, offsetting later
	/// positions by the number already removed; a four-character span starting at 10 with a
	/// backslash at 11 loses its index 1 and keeps the other three.
	/// </summary>
	public static string GetMsgValue(string MsgBody, int ValueStartIndex, int ValueEndIndex, List<int> EscapeTokenList)
	{
		int removed = 0;
		string value = MsgBody.Substring(ValueStartIndex, ValueEndIndex - ValueStartIndex + 1);
		for (int i = 0; i < EscapeTokenList.Count; i++)
		{
			int pos = EscapeTokenList[i] - ValueStartIndex - removed;
			if (pos >= 0 && pos < value.Length)
			{
				value = value.Remove(pos, 1);
				removed++;
			}
		}
		return value;
	}

	/// <summary>
	/// Renames positional keys "1", "2", ... to field names in definition order, recursing into T
	/// fields and each row of MT fields with the nested id from the third definition element.
	/// Booleans become "true" only for 1. Event 2002 passes through unchanged, event_id is added
	/// only for ids of 1001 and up, and a missing positional key throws.
	/// </summary>
	public static Dictionary<string, object> ReplaceMsgKeys(int event_id, Dictionary<string, object> msg)
	{
		if (event_id == 2002)
		{
			return msg;
		}
		JArray fieldDefs = MsgFormat.EventDefList[event_id];
		Dictionary<string, object> named = new Dictionary<string, object>();
		for (int i = 0; i < fieldDefs.Count; i++)
		{
			string key = fieldDefs[i][0].ToString();
			string type = fieldDefs[i][1].ToString().ToUpper();
			object value = msg[(i + 1).ToString()];
			if (type == "T")
			{
				named.Add(key, MsgFormat.ReplaceMsgKeys(Convert.ToInt32(fieldDefs[i][2]), value as Dictionary<string, object>));
			}
			else if (type == "MT")
			{
				Dictionary<string, object> items = value as Dictionary<string, object>;
				Dictionary<string, object> replacedItems = new Dictionary<string, object>();
				foreach (string itemKey in items.Keys)
				{
					replacedItems.Add(itemKey, MsgFormat.ReplaceMsgKeys(Convert.ToInt32(fieldDefs[i][2]), items[itemKey] as Dictionary<string, object>));
				}
				named.Add(key, replacedItems);
			}
			else if (type == "B")
			{
				if (Convert.ToInt32(value) == 1)
				{
					named.Add(key, "true");
				}
				else
				{
					named.Add(key, "false");
				}
			}
			else
			{
				named.Add(key, value);
			}
		}
		if (event_id >= 1001)
		{
			named.Add("event_id", event_id);
		}
		return named;
	}

	public static Dictionary<string, object> ParseMsgBodyPro(string MsgBody)
	{
		Dictionary<string, object> result;
		// When text follows the last closing brace, the table is parsed up to and including that
		// brace and the remainder goes to ParseExtraContent.
		int lastBrace = MsgBody.LastIndexOf('}');
		if (lastBrace == MsgBody.Length - 1)
		{
			result = MsgFormat.ParseMsgBody(MsgBody, 0, MsgBody.Length);
		}
		else
		{
			result = MsgFormat.ParseMsgBody(MsgBody, 0, lastBrace + 1);
			MsgFormat.ParseExtraContent(result, MsgBody.Substring(lastBrace + 1, MsgBody.Length - lastBrace - 1));
		}
		return result;
	}

	public static void ParseExtraContent(Dictionary<string, object> msg, string str)
	{
	}
}
