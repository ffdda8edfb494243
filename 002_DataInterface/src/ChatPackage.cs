/*
 * Keeps private chat messages for the current role in a JSON text file under
 * Application.persistentDataPath, one file per role ID. SaveChatData builds the JSON text by hand,
 * field by field, and ReadChatData parses it back with JArray into chatData objects. chatData
 * holds one message and sorts by its time alone. Both methods read GameData.roleProperty.ID to
 * build the file name, so it must be set before either is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

public class chatChooseClickPaserData
{
    public long _chooseId;
    public string _chooseName;

    public chatChooseClickPaserData()
    { 
    }

    /// <summary>
    /// Holds an id and name pair; the parameterless constructor leaves them as 0 and null.
    /// </summary>
    public chatChooseClickPaserData(long id, string name)
    {
        this._chooseId = id;
        this._chooseName = name;
    }
}

public class chatDataList
{
    public List<chatData> myChatDataList;

    public chatDataList()
    {
        this.myChatDataList = new List<chatData>();
    }

    public chatDataList(List<chatData> source)
    {
        // Stores the caller's list reference, so later changes to source show up here and the
        // reverse.
        myChatDataList = source;
    }

    public static void SaveChatData(chatDataList data)
    {
        StringBuilder s = new StringBuilder();
        s.Append("[");
        foreach (chatData d in data.myChatDataList)
        {
            s.Append("{");
            // Numeric fields are written as bare JSON numbers, with no quotes around the value.
            s.Append(string.Format("\"{0}\":{1}", "channel", d.channel));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "time", d.time));
            s.Append(",");
            // The message is written as an escaped JSON string so quotes, backslashes and line
            // breaks don't break the JSON.
            s.Append(string.Format("\"{0}\":{1}", "chatMsg", JsonConvert.ToString(d.chatMsg)));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "showType", d.showType));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "srcVip", d.srcVip));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "srcLevel", d.srcLevel));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "desId", d.desId));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "desName", JsonConvert.ToString(d.desName)));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "srcId", d.srcId));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "srcName", JsonConvert.ToString(d.srcName)));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "friendType", d.friendType));
            s.Append(",");
            // bool.ToString gives "True" or "False"; lowercasing turns these into the JSON
            // literals true and false.
            s.Append(string.Format("\"{0}\":{1}", "isRead", d.isRead.ToString().ToLower()));            
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "union_name", JsonConvert.ToString(d.union_name)));
            s.Append(",");
            s.Append(string.Format("\"{0}\":{1}", "title", d.title));
            s.Append(",");
            s.Append("},");
        }
        s.Append("]");
        // The file name carries the role ID, so ID 1001 writes chat_private_1001.txt; this
        // StreamWriter constructor replaces any existing file rather than appending.
        StreamWriter writer = new StreamWriter(Path.Combine(Application.persistentDataPath, string.Format("chat_private_{0}.txt", GameData.roleProperty.ID)));
        writer.Write(s.ToString());
        writer.Close();        
    }

    public static chatDataList ReadChatData()
    {
        chatDataList ret = new chatDataList();
        // OpenOrCreate makes the first read for a role create an empty file instead of throwing,
        // and the empty content is then caught below.
        FileStream stream = System.IO.File.Open(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, string.Format("chat_private_{0}.txt", GameData.roleProperty.ID)), FileMode.OpenOrCreate);
        StreamReader reader = new StreamReader(stream);
        string content = reader.ReadToEnd();        
        stream.Close();
        // An empty file yields an empty list, because JArray.Parse would throw on empty text.
        if (content.Length == 0)
        {
            return ret;
        }
        JArray list = JArray.Parse(content);
        foreach (JObject obj in list)
        {
            chatData d = new chatData();
            d.channel = Convert.ToInt32(obj["channel"]);
            // time, desId and srcId are read as text and parsed to long, so a missing key makes
            // long.Parse throw.
            d.time = long.Parse(Convert.ToString(obj["time"]));
            d.chatMsg = obj["chatMsg"].ToString();
            d.showType = Convert.ToInt32(obj["showType"]);
            d.srcVip = Convert.ToInt32(obj["srcVip"]);
            d.srcLevel = Convert.ToInt32(obj["srcLevel"]);
            d.desId = long.Parse(Convert.ToString(obj["desId"]));
            // When the stored id is the current role's own, the name comes from GameData rather
            // than the file, so the role's present name is shown even if the saved one is out of
            // date.
            if ( d.desId == GameData.roleProperty.ID)
            {
                d.desName = GameData.roleProperty.Name;
            }
            else
            {
                d.desName = obj["desName"].ToString();
            }
            d.srcId = long.Parse(Convert.ToString(obj["srcId"]));
            if (d.srcId == GameData.roleProperty.ID)
            {
                d.srcName = GameData.roleProperty.Name;
            }
            else
            {
                d.srcName = obj["srcName"].ToString();
            }
            d.friendType = Convert.ToInt32(obj["friendType"]);
            d.isRead = Convert.ToBoolean(obj["isRead"]);

            // union_name and title are optional keys: when absent they fall back to an empty
            // string and 0, so entries saved without them still load.
            if (obj["union_name"] != null)
            {
                d.union_name = obj["union_name"].ToString();
            }
            else
            {
                d.union_name = string.Empty;
            }

            if (obj["title"] != null)
            {
                d.title = Convert.ToInt32(obj["title"]);
            }
            else
            {
                d.title = 0;
            }                              
            ret.myChatDataList.Add(d);
        }
        return ret;
    }
}

/// <summary>
/// One chat message; it is its own comparer, and ordering looks only at time.
/// </summary>
public class chatData : IComparer<chatData>, IComparable<chatData>
{
    public int channel;
    public long time;
    public string chatMsg;
    public long showType;
    public int srcVip;
    public int srcLevel;
    public long desId;
    public string desName;
    public long srcId;
    public string srcName; 
    public int friendType;
    public bool isRead;
    public string union_name;
    public int title;
    public chatData()
    { 

    }
    public chatData(int _channel, long _time, string _chatMsg, long _showType, int _srcVip, int _srcLevel, long _desId, string _desName, 
        long _srcId, string _srcName, int _friendType, bool _isRead, string _union_name, int _title)
    {
        this.channel = _channel;
        this.time = _time;
        this.chatMsg = _chatMsg;
        this.showType = _showType;
        this.srcVip = _srcVip;
        this.srcLevel = _srcLevel;
        this.desId = _desId;
        this.desName = _desName;
        this.srcId = _srcId;
        this.srcName = _srcName;
        this.friendType = _friendType;
        this.isRead = _isRead;
        this.union_name = _union_name;
        this.title = _title;
    }
    /// <summary>
    /// Returns the sign of the time difference, e.g. left time 200 and right time 100 give 1; equal
    /// times give 0 whatever the other fields hold.
    /// </summary>
    public int Compare(chatData leftData, chatData rightData)
    {
        if (leftData.time > rightData.time)
        {
            return 1;
        }
        else if (leftData.time < rightData.time)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(chatData chatInfo)
    {
        // Delegates to Compare, so List.Sort on chatData orders messages from oldest to newest.
        return this.Compare(this, chatInfo);
    }
}
