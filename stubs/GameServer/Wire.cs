// The client's wire format (MsgFormat.cs, NetTCPClient.cs): 10-byte header (ushort id, int size, uint 0),
// Lua-table bodies laid out by the json config msg_format, the client's body obfuscation, the 3000 zlib wrapper.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public static class Wire
    {
        public const int HeadSize = 10;
        public const ushort CommonEventPacket = 2999;
        public const ushort CompressedPacket = 3000;
        // Larger packets go out in the 3000 wrapper; the client's receive buffer holds 32768 body bytes.
        public const int CompressAbove = 4096;

        // msg_format: event id -> [name, type, sub-definition id?] in wire order.
        static Dictionary<int, List<string[]>> defs = new Dictionary<int, List<string[]>>();

        // The client's own Resources/Config/json_config/msg_format.json: under GAMESERVER_RESOURCES, else the nearest
        // Resources/ folder above the program.
        public static void LoadMsgFormat()
        {
            string rel = Path.Combine("Config", "json_config", "msg_format.json");
            string dir = Environment.GetEnvironmentVariable("GAMESERVER_RESOURCES");
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); dir == null && d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Resources", rel)))
                    dir = Path.Combine(d.FullName, "Resources");
            }
            string file = Path.Combine(dir ?? "Resources", rel);
            Dictionary<int, List<string[]>> loaded = new Dictionary<int, List<string[]>>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonElement e in doc.RootElement.EnumerateArray())
                {
                    List<string[]> fields = new List<string[]>();
                    foreach (JsonElement f in e.GetProperty("def").EnumerateArray())
                    {
                        string[] field = new string[3];
                        int i = 0;
                        foreach (JsonElement part in f.EnumerateArray())
                            field[i++] = part.ValueKind == JsonValueKind.String ? part.GetString() : part.GetRawText();
                        field[1] = field[1].ToUpperInvariant();
                        fields.Add(field);
                    }
                    loaded.Add(e.GetProperty("id").GetInt32(), fields);
                }
            }
            defs = loaded;
        }

        public static byte[] Packet(ushort id, byte[] body)
        {
            byte[] packet = new byte[HeadSize + body.Length];
            BitConverter.GetBytes(id).CopyTo(packet, 0);
            BitConverter.GetBytes(packet.Length).CopyTo(packet, 2);
            body.CopyTo(packet, HeadSize);
            return packet;
        }

        // Packet 2999: uint serial 0, Lua text, '\0'. The client parses it as it comes (no obfuscation this way).
        public static byte[] CommonEvent(string lua)
        {
            byte[] text = Encoding.UTF8.GetBytes(lua);
            byte[] body = new byte[4 + text.Length + 1];
            text.CopyTo(body, 4);
            byte[] packet = Packet(CommonEventPacket, body);
            return packet.Length > CompressAbove ? Compress(packet) : packet;
        }

        // Packet 3000: length at offset 10 (the client reads a ushort there), zlib data of the whole packet at 14.
        public static byte[] Compress(byte[] packet)
        {
            MemoryStream data = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
                zlib.Write(packet, 0, packet.Length);
            byte[] body = new byte[4 + data.Length];
            BitConverter.GetBytes((uint)data.Length).CopyTo(body, 0);
            data.ToArray().CopyTo(body, 4);
            return Packet(CompressedPacket, body);
        }

        public static string Text(byte[] body, int offset)
        {
            return Encoding.UTF8.GetString(body, offset, body.Length - offset).TrimEnd('\0');
        }

        // Undoes MsgFormat.ConfuseMsgBody: every char back up by (length % 10) + 3, then Base64 to UTF-8.
        public static string Unconfuse(string body)
        {
            int shift = body.Length % 10 + 3;
            StringBuilder base64 = new StringBuilder(body.Length);
            foreach (char c in body)
                base64.Append((char)(c + shift));
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.ToString()));
        }

        // An event's named fields in msg_format order, as ReplaceMsgKeys reads them back: {["event_id"]=id,[1]=..,[2]=..}.
        // gsCommonEvent (2002) keeps its names. A field missing here would make the client throw, so it throws here.
        public static string Body(int eventId, Dictionary<string, object> fields)
        {
            StringBuilder lua = new StringBuilder("{[\"event_id\"]=");
            lua.Append(eventId);
            if (eventId == (int)eMsgEventID.gsCommonEvent)
            {
                foreach (KeyValuePair<string, object> f in fields)
                {
                    lua.Append(",");
                    Named(lua, f.Key, f.Value);
                }
            }
            else
            {
                lua.Append(",");
                Fields(lua, eventId, fields);
            }
            return lua.Append("}").ToString();
        }

        static void Fields(StringBuilder lua, int defId, Dictionary<string, object> fields)
        {
            List<string[]> def = defs[defId];
            for (int i = 0; i < def.Count; i++)
            {
                object value;
                if (!fields.TryGetValue(def[i][0], out value))
                    throw new KeyNotFoundException("event " + defId + " lacks field " + def[i][0]);
                lua.Append(i == 0 ? "[" : ",[").Append(i + 1).Append("]=");
                switch (def[i][1])
                {
                    case "T":
                        Table(lua, int.Parse(def[i][2]), (Dictionary<string, object>)value);
                        break;
                    case "MT":
                        lua.Append("{");
                        foreach (KeyValuePair<string, object> item in (Dictionary<string, object>)value)
                        {
                            lua.Append("[\"").Append(Escape(item.Key)).Append("\"]=");
                            Table(lua, int.Parse(def[i][2]), (Dictionary<string, object>)item.Value);
                            lua.Append(",");
                        }
                        lua.Append("}");
                        break;
                    case "B":
                        lua.Append((bool)value ? 1 : 0);
                        break;
                    default:
                        Quoted(lua, value);
                        break;
                }
            }
        }

        static void Table(StringBuilder lua, int defId, Dictionary<string, object> fields)
        {
            lua.Append("{");
            Fields(lua, defId, fields);
            lua.Append("}");
        }

        static void Named(StringBuilder lua, string key, object value)
        {
            lua.Append("[\"").Append(Escape(key)).Append("\"]=");
            Dictionary<string, object> table = value as Dictionary<string, object>;
            if (table == null)
            {
                Quoted(lua, value);
                return;
            }
            lua.Append("{");
            foreach (KeyValuePair<string, object> f in table)
            {
                Named(lua, f.Key, f.Value);
                lua.Append(",");
            }
            lua.Append("}");
        }

        static void Quoted(StringBuilder lua, object value)
        {
            string text = value is bool ? ((bool)value ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);
            lua.Append("\"").Append(Escape(text)).Append("\"");
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        // The client's Lua text (SerializeMsg): {["event_id"]=id,key="escaped",key={k="v",},key={[k]={f=v,},},flag=1}.
        // Keys bare or in [ ] (quotes dropped); values quoted, bare, or tables. Leaves are strings.
        public static Dictionary<string, object> Parse(string lua)
        {
            int i = 0;
            return ParseTable(lua, ref i);
        }

        static Dictionary<string, object> ParseTable(string s, ref int i)
        {
            Dictionary<string, object> table = new Dictionary<string, object>();
            Expect(s, ref i, '{');
            while (true)
            {
                Skip(s, ref i);
                if (s[i] == '}')
                {
                    i++;
                    return table;
                }
                string key;
                if (s[i] == '[')
                {
                    i++;
                    Skip(s, ref i);
                    key = s[i] == '"' ? QuotedText(s, ref i) : BareText(s, ref i, true);
                    Expect(s, ref i, ']');
                }
                else
                {
                    key = BareText(s, ref i, true);
                }
                Expect(s, ref i, '=');
                Skip(s, ref i);
                if (s[i] == '{')
                    table[key] = ParseTable(s, ref i);
                else if (s[i] == '"')
                    table[key] = QuotedText(s, ref i);
                else
                    table[key] = BareText(s, ref i, false);
                Skip(s, ref i);
                if (s[i] == ',')
                    i++;
            }
        }

        static string QuotedText(string s, ref int i)
        {
            StringBuilder text = new StringBuilder();
            for (i++; s[i] != '"'; i++)
            {
                if (s[i] == '\\')
                    i++;
                text.Append(s[i]);
            }
            i++;
            return text.ToString();
        }

        // A key ends at ']' or '=', a value at ',' or '}'; a backslash keeps the next char (EscapeString's escapes).
        static string BareText(string s, ref int i, bool key)
        {
            StringBuilder text = new StringBuilder();
            for (; key ? s[i] != ']' && s[i] != '=' : s[i] != ',' && s[i] != '}'; i++)
            {
                if (s[i] == '\\')
                    i++;
                text.Append(s[i]);
            }
            return text.ToString().Trim();
        }

        static void Expect(string s, ref int i, char c)
        {
            Skip(s, ref i);
            if (s[i] != c)
                throw new FormatException("expected '" + c + "' at " + i + " in " + s);
            i++;
        }

        static void Skip(string s, ref int i)
        {
            while (char.IsWhiteSpace(s[i]))
                i++;
        }
    }
}
