/*
 * Holds the server's bulletin list for the UI. RecvBulletinList turns each entry of a
 * bulletin_list message into a tagBulletinData, converting its bracketed markup content into rich
 * text with ParseBulletinContent, then sorts the list by sort_id. The list and its count are
 * exposed statically and read by the bulletin panel. A new message replaces the whole list, while
 * a message without bulletin_list leaves the previous list in place.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// One bulletin as received from the server. It acts as its own comparer, so List.Sort orders
/// bulletins by sort_id without a separate comparer object.
/// </summary>
public struct tagBulletinData : IComparer<tagBulletinData>, IComparable<tagBulletinData>
{
    public Int64    id;
    public string   pf_id;
    public string   title;
    public string   content;
    public Int32    op_type;
    public Int32    sort_id;
    public Int32    begin_time;
    public Int32    end_time;
    public Int32    time;

    /// <summary>
    /// Copies every field from source one by one.
    /// </summary>
    public tagBulletinData(tagBulletinData source)
    {
        this.id         = source.id;
        this.pf_id      = source.pf_id;  
        this.title      = source.title;
        this.content    = source.content;
        this.op_type    = source.op_type;
        this.sort_id    = source.sort_id;
        this.begin_time = source.begin_time;
        this.end_time   = source.end_time;
        this.time       = source.time;
    }

    /// <summary>
    /// The comparison is reversed: it returns 1 when the left sort_id is smaller, so sorting puts
    /// larger sort_id values first. Example: sort_ids 3, 7, 5 sort to 7, 5, 3. Equal sort_ids
    /// return 0, and List.Sort does not keep their incoming order.
    /// </summary>
    public int Compare(tagBulletinData leftData, tagBulletinData rightData)
    {
        if (leftData.sort_id < rightData.sort_id) 
        { 
            return 1;
        }
        else if (leftData.sort_id > rightData.sort_id)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    public int CompareTo(tagBulletinData bulletinData)
    {
        return Compare(this, bulletinData);
    }
}

public class BulletinDataHandle
{
    /// <summary>
    /// RecvBulletinList clears and refills this same instance, so anyone holding the List reference
    /// sees the new contents.
    /// </summary>
    private static List<tagBulletinData> _list = new List<tagBulletinData>();
    private static string FormatString = "[{1,1,4,35}第一行要显示的文件信息][{10,10,7,30}第二行要显示的文件信息][{1,1,2,30}第三行要显示的文件信息][{1,1,2,30}第四行要显示的文件信息]";
    public static List<tagBulletinData> List
    {
        get
        {
            return _list;
        }
    }

    public static int Count
    {
        get
        {
            return _list.Count;
        }
    }

    /// <summary>
    /// A character state machine that turns segments of the form
    /// [{margin1,margin2,colorIndex,fontSize}text] into a chain of &lt;p style=...&gt; blocks. The
    /// first two characters of the input, and of each later segment, are skipped without being
    /// checked, so they are expected to be '[' and '{'. Example: "[{1,1,4,35}Hi]" yields one block
    /// with margin 1px 1px, font_size 35, color color_list[4] and text Hi. Text outside segments is
    /// ignored, and a segment with no closing ']' adds nothing.
    /// </summary>
    private static string ParseBulletinContent(string inputString)
    {
        string lineString    = string.Empty;
        string colorString   = string.Empty;
        string colorString2  = string.Empty;
        string marginString1 = string.Empty;
        string marginString2 = string.Empty;
        string fontString    = string.Empty;
        string contentString = string.Empty;
        int    contentStart  = 0;

        eCharState charState = eCharState.eLine;

        // The palette that each segment's color index is looked up in.
        JArray colorList    = JSONConfigManager.GetArrayConfigData("color_list");
        for (int Loop = 0; Loop < inputString.Length; Loop++)
        {
            char currnetChar = inputString[Loop];
            if (charState == eCharState.eLine)
            {
                charState = eCharState.eFormat;
                continue;
            }

            if (charState == eCharState.eFormat)
            {
                charState = eCharState.eMargin1;
                continue;
            }

            if (charState == eCharState.eMargin1)
            {
                // Characters before the first comma form margin1, appended one character at a
                // time.
                if (currnetChar == ',')
                {
                    charState  = eCharState.eMargin2;
                }
                else
                { 
                    marginString1 = CommonUtil.Strcat("{0}{1}", marginString1, currnetChar);
                }                
                continue;
            }


            if (charState == eCharState.eMargin2)
            {
                if (currnetChar == ',')
                {
                    charState = eCharState.eColor;
                }
                else
                { 
                    marginString2 = CommonUtil.Strcat("{0}{1}", marginString2, currnetChar);
                }
                continue;
            }


            if (charState == eCharState.eColor)
            {
                // The color field must parse as an integer for Convert.ToInt32 and is used as an
                // index into color_list. A null entry falls back to #000000.
                if (currnetChar == ',')
                {
                    charState  = eCharState.eFont;
                    Int32 index = Convert.ToInt32(colorString);
                    if (colorList[index] != null)
                    {
                        colorString2 = Convert.ToString(colorList[index]);
                    }
                    else
                    { 
                        colorString2 = "#000000";
                    }
                }
                else
                { 
                    colorString = CommonUtil.Strcat("{0}{1}", colorString, currnetChar);
                }
                continue;
            }



            if (charState == eCharState.eFont)
            {
                if (currnetChar == '}')
                {
                    charState    = eCharState.eContent;
                    // Content begins right after '}' and is cut out with Substring when ']'
                    // arrives, so commas and braces inside the text are kept.
                    contentStart = Loop + 1;
                }
                else
                { 
                    fontString = CommonUtil.Strcat("{0}{1}", fontString, currnetChar);
                }
                continue;
            }

            if(charState == eCharState.eContent)
            {
                if (currnetChar == ']')
                {
                    charState = eCharState.eLineEnd;
                    contentString = inputString.Substring(contentStart, Loop - contentStart);
                    Object[] args = { lineString, marginString1, marginString2, fontString, colorString2, contentString };                    

                    string formatString = "{0}<p style=\"margin: {1}px {2}px;font_size:{3};color:{4}\">{5}<p>";
                    // lineString is passed back in as {0}, so the blocks build up in input order.
                    lineString = CommonUtil.Strcat(formatString, args);

                    // The per-segment fields are reset so the next segment's characters are not
                    // appended to this segment's values.
                    colorString   = string.Empty;
                    colorString2  = string.Empty;
                    marginString1 = string.Empty;                    
                    marginString2 = string.Empty;
                    fontString    = string.Empty;
                    contentString = string.Empty;
                }
                continue;
            }

            if (charState == eCharState.eLineEnd)
            {
                // Everything between segments is skipped until the next '['.
                if (currnetChar == '[')
                {
                    charState = eCharState.eFormat;
                }
                continue;
            }


        }
        return lineString;
    }    

    public static void RecvBulletinList(Dictionary<string, object> msg)
    {
        // A message without this key leaves the previously received list unchanged.
        if (!msg.ContainsKey("bulletin_list"))
        {
            Print.Ef("Recv empty bulletin list:[{0}]", msg.Count);
            return;
        }
        _list.Clear();

        Dictionary<string , object> list = msg["bulletin_list"] as Dictionary<string , object>;

        foreach (var item in list)
        {
            // Entries that are not dictionaries are logged with their key and skipped; the other
            // entries are still added.
            Dictionary<string , object> bulletinInfo = item.Value as Dictionary<string , object>;
            if (bulletinInfo != null)
            {
                tagBulletinData data = new tagBulletinData();
                data.id = Convert.ToInt64(bulletinInfo["id"]);
                data.pf_id = Convert.ToString(bulletinInfo["pf_id"]);
                data.title = Convert.ToString(bulletinInfo["title"]);
                data.content = ParseBulletinContent(Convert.ToString(bulletinInfo["content"]));
                data.op_type = Convert.ToInt32(bulletinInfo["op_type"]);
                data.sort_id = Convert.ToInt32(bulletinInfo["sort_id"]);
                data.begin_time = Convert.ToInt32(bulletinInfo["begin_time"]);
                data.end_time = Convert.ToInt32(bulletinInfo["end_time"]);
                data.time = Convert.ToInt32(bulletinInfo["time"]);

                _list.Add(data);
            }
            else
            {
                Print.Ef("公告信息为空:[key={0}]", item.Key);
            }
        }

        // Uses tagBulletinData.CompareTo, so the list ends with the highest sort_id first.
        _list.Sort();
    }

}
