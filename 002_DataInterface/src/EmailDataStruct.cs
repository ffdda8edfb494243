/*
 * Models client mail: attachments, questionnaire questions with replies, single mails, and a
 * per-role mail list kept as a JSON array in a text file under Application.persistentDataPath.
 * ReadEmail parses that file once, merges entries that share an emailId and stores the result in a
 * static cache; later calls return the cache itself or a copy of its list. ClearMail drops the
 * cache so the next read goes back to the file. SaveEmail builds the JSON text by hand and
 * overwrites the same file. Both file paths use GameData.roleProperty.ID, so that must be set
 * before either call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System;
using System.IO;
using System.Linq;

/*各种邮件的关键数据存储结构*/

public class emailAttachData
{
	public int objectType;
	public int attachType;
	public int attachLevel;
	public int attachCount;
	public emailAttachData ()
	{

	}
	/// <summary>
	/// Copies all four fields one by one, so the new attachment shares no state with the source.
	/// </summary>
	public emailAttachData (emailAttachData source)
	{
		objectType = source.objectType;
		attachType = source.attachType;
		attachLevel = source.attachLevel;
		attachCount = source.attachCount;
	}

	public emailAttachData (int _objectType, int _attachType, int _attachLevel, int _attachCount)
	{
		objectType = _objectType;
		attachType = _attachType;
		attachLevel = _attachLevel;
		attachCount = _attachCount;
	}
};

public class ReplyData : IComparer<ReplyData>, IComparable<ReplyData>
{
	public int ReplyID;
	public int UserPoint;
	public string Content;
	
	public ReplyData ()
	{
        
	}

	public ReplyData (ReplyData source)
	{
		ReplyID = source.ReplyID;
		UserPoint = source.UserPoint;
		Content = source.Content;
	}

	public ReplyData (int replyID, int userPoint, string content)
	{
		ReplyID = replyID;
		UserPoint = userPoint;
		Content = content;
	}
	
	/// <summary>
	/// Orders replies by ReplyID alone, ascending; UserPoint and Content play no part, so replies
	/// with equal IDs compare as equal.
	/// </summary>
	public int Compare (ReplyData leftData, ReplyData rightData)
	{
		if (leftData.ReplyID > rightData.ReplyID) {
			return 1;
		} else if (leftData.ReplyID < rightData.ReplyID) {
			return -1;
		} else {			
			return 0;
		}
	}
	
	public int CompareTo (ReplyData replyData)
	{
		return (Compare (this, replyData));
	}
	
};

public class QuestionData
{
	public string Question;
	public List<ReplyData> ReplyList = new List<ReplyData> ();
	
	public QuestionData ()
	{

	}

	/// <summary>
	/// The source's ReplyList object is reused rather than copied, so the in-place Sort also
	/// reorders the source's replies. Sort uses ReplyData's CompareTo, so replies end up in
	/// ascending ReplyID order.
	/// </summary>
	public QuestionData (QuestionData source)
	{
		Question = source.Question;
		ReplyList = source.ReplyList;
		ReplyList.Sort ();
	}

	/// <summary>
	/// Keeps the caller's list and sorts it in place by ReplyID; a null replyList makes Sort throw.
	/// </summary>
	public QuestionData (string question, List<ReplyData> replyList)
	{
		Question = question;
		ReplyList = replyList;
		ReplyList.Sort ();
	}
	
};

//单封邮件数据结构
public class emailData : IComparer<emailData>, IComparable<emailData>
{
	public long emailId;//邮件ID
	public string mailBody;//邮件正文
	public List<emailAttachData> attachList = new List<emailAttachData> ();//附件列表
	public List<QuestionData> questionList = new List<QuestionData> ();//问券列表

	public string showIcon;//"0"代表无图标，"1"代表礼物图标，"2"代表问券投票图标
	public long recTime;//邮件收到时间


    /// <summary>
    /// Backing field for isRead. Only InitIsRead and the nine-argument constructor set it without
    /// going through the property.
    /// </summary>
    private bool _isRead;		//已读状态

    public bool isRead
    {
        get { 
            return _isRead; 
        }
        // Only a false-to-true change calls GameData.SendReceiptMailRequest with this mail's
        // emailId. Setting true on a mail already read, or setting false, just stores the value.
        set {
            if (_isRead == false && value == true)
            {
                GameData.SendReceiptMailRequest(emailId);
            }
            _isRead = value; 
        }
    }

    public void InitIsRead(bool value)
    {
        _isRead = value;
    }

    public long src_id;     //发信人UID等同gameId
    public int boss_type;   //发信人类型, 1个人, 2GM

	public emailData ()
	{

	}

	/// <summary>
	/// Shares the source's attachList and questionList instead of copying them. isRead goes through
	/// the property while _isRead is still false, so copying a read mail also calls the receipt
	/// request.
	/// </summary>
	public emailData (emailData sourceData)
	{
		emailId = sourceData.emailId;//邮件ID
		mailBody = sourceData.mailBody;//邮件正文
		attachList = sourceData.attachList;//附件列表
		questionList = sourceData.questionList;//问券列表
		showIcon = sourceData.showIcon;
		recTime = sourceData.recTime;//邮件收到时间
		isRead = sourceData.isRead;//已读状态		
		src_id = sourceData.src_id;
		boss_type = sourceData.boss_type;
	}

	/// <summary>
	/// A null attachList leaves the field initializer's empty list in place, but a null
	/// questionList is stored as null. _isRead is set directly, so no receipt request is sent.
	/// </summary>
	public emailData (long _emailId, string _mailBody, List<emailAttachData> _attachList, List<QuestionData> _questionList, string _showIcon, long _recTime, long _src_id, int _boss_type, bool _isRead)
	{
		emailId = _emailId;
		mailBody = _mailBody;
		if (_attachList != null) {
			attachList = _attachList;
		}
		questionList = _questionList;
		showIcon = _showIcon;
		recTime = _recTime;
		this._isRead = _isRead;
		src_id = _src_id;
		boss_type = _boss_type;
	}

	/// <summary>
	/// Mails with showIcon "2" sort ahead of all others; within the same group a larger recTime
	/// comes first. Example: A ("0", 100) and B ("0", 200) gives Compare(A, B) = 1, so B comes
	/// first. C ("2", 50) still sorts ahead of B.
	/// </summary>
	public int Compare (emailData leftData, emailData rightData)
	{
		if (leftData.showIcon != "2" && rightData.showIcon == "2") {//左无右有
			return 1;
		} else if (leftData.showIcon == "2" && rightData.showIcon != "2") {//左有右无
			return -1;
		} else if (leftData.recTime < rightData.recTime) {//左后右先
			return 1;
		} else if (leftData.recTime > rightData.recTime) {//左先右后
			return -1;
		} else {			
			return 0;
		}
	}
	
	public int CompareTo (emailData mailData)
	{
		return (Compare (this, mailData));
	}
};

public class clickShowInfoData
{
	public int ObjectType;
	public int TypeId;
	public clickShowInfoData ()
	{
	}

	public clickShowInfoData (int _objectType, int _typeId)
	{
		ObjectType = _objectType;
		TypeId = _typeId;
	}
};

//邮件列表数据类型
public class emailDataList
{
	//构造体列表
	public List<emailData> myEmailDataList;
	//直接索引型字典<邮件ID,索引值>
	public Dictionary<long, int> myEmailIdDict;


	//构造函数
	public emailDataList ()
	{
	}

	public emailDataList (List<emailData> source)
	{
		myEmailDataList = source;
	}

    /// <summary>
    /// Process-wide cache shared by every caller; null means the file has not been read since
    /// start-up or since the last ClearMail.
    /// </summary>
    private static emailDataList data = null;


    public static void ClearMail()
    {
        data = null;
    }

	//读取
	//返回读取的结果
	public static emailDataList ReadEmail (bool fromGameDat = false)
	{
	    // With fromGameDat the caller gets the cached object itself. Otherwise it gets a new list
	    // holding the same emailData objects, so adding or removing entries leaves the cache
	    // alone, but edits to a mail are seen through both.
	    if (data != null)
	    {
            if (fromGameDat)
                return data;

            emailDataList sourceDataList = new emailDataList();
            sourceDataList.myEmailDataList = new List<emailData>();
            for (int i=0;i<data.myEmailDataList.Count;++i)
                sourceDataList.myEmailDataList.Add(data.myEmailDataList[i]);
	        return sourceDataList;
	    }

	    
	    Dictionary<long, int> tmpEmailDict = new Dictionary<long, int> ();
		emailDataList result = new emailDataList ();
		result.myEmailDataList = new List<emailData> ();	
		
		// OpenOrCreate makes an empty file the first time, which the zero-length check then turns
		// into an empty cached list.
		FileStream fileLogStream = File.Open (Path.Combine (Application.persistentDataPath, string.Format ("client_mailw_{0}.txt", GameData.roleProperty.ID)), FileMode.OpenOrCreate);
		StreamReader read = new StreamReader (fileLogStream);
		string logJson = read.ReadToEnd ();
		fileLogStream.Close ();
		//新文件接收
		if (logJson.Length == 0) {
			data = result;
			return data;
		}
		// Malformed JSON makes Parse throw here, and the cache stays null.
		JArray jsonDatas = JArray.Parse (logJson);

		//解析各部分json数据，解析TA们的内容，存入构造体列表
		foreach (JObject jsondata in jsonDatas) {
			emailData everyMailData = new emailData ();
			// emailId, mailBody, showIcon, recTime and isRead are required; a missing key leads to
			// an exception on its line. attachList, questionList and ReplyList may be absent and
			// then give empty lists.
			everyMailData.emailId = long.Parse (Convert.ToString (jsondata ["emailId"]));
		
			everyMailData.mailBody = jsondata ["mailBody"].ToString ();	

			JArray jsonDatasTemp1 = jsondata ["attachList"] as JArray;			
			everyMailData.attachList = new List<emailAttachData> ();
			if (jsonDatasTemp1 != null) {
				foreach (JObject jsondataTemp1 in jsonDatasTemp1) {
					emailAttachData eachAttachData = new emailAttachData ();
					eachAttachData.objectType = Convert.ToInt32 (jsondataTemp1 ["objectType"]);
					eachAttachData.attachType = Convert.ToInt32 (jsondataTemp1 ["attachType"]);
					eachAttachData.attachLevel = Convert.ToInt32 (jsondataTemp1 ["attachLevel"]);
					eachAttachData.attachCount = Convert.ToInt32 (jsondataTemp1 ["attachCount"]);
					everyMailData.attachList.Add (eachAttachData);
				}
			}


			JArray jsonDatasTemp2 = jsondata ["questionList"] as JArray;		
			everyMailData.questionList = new List<QuestionData> ();
			if (jsonDatasTemp2 != null) {
				foreach (JObject jsondataTemp2 in jsonDatasTemp2) {
					QuestionData eachQuestionData = new QuestionData ();
					eachQuestionData.Question = jsondataTemp2 ["Question"].ToString ();
					JArray jsonDatasTemp3 = jsondataTemp2 ["ReplyList"] as JArray;	
					eachQuestionData.ReplyList = new List<ReplyData> ();				
					if (jsonDatasTemp3 != null) {
						foreach (JObject jsondataTemp3 in jsonDatasTemp3) {
							ReplyData eachReplyData = new ReplyData ();
							eachReplyData.ReplyID = Convert.ToInt32 (jsondataTemp3 ["ReplyID"]);
							eachReplyData.UserPoint = Convert.ToInt32 (jsondataTemp3 ["UserPoint"]);
							eachReplyData.Content = jsondataTemp3 ["Content"].ToString ();
							eachQuestionData.ReplyList.Add (eachReplyData);
						}
					}
					everyMailData.questionList.Add (eachQuestionData);
				}
			}

			everyMailData.showIcon = jsondata ["showIcon"].ToString ();		
			everyMailData.recTime = long.Parse (Convert.ToString (jsondata ["recTime"]));			
			// An absent src_id or boss_type key leaves the field at its default 0.
			if (jsondata ["src_id"] != null) {
				everyMailData.src_id = long.Parse (Convert.ToString (jsondata ["src_id"]));	
			}			
			if (jsondata ["boss_type"] != null) {
				everyMailData.boss_type = Convert.ToInt32 (jsondata ["boss_type"]);	
			}			
			// Assigned through the property, so a mail stored as read triggers the receipt call in
			// isRead's setter.
			everyMailData.isRead = Convert.ToBoolean (jsondata ["isRead"]);

			// For a repeated emailId the entry with the smaller recTime wins and takes the first
			// entry's position. Example: id 5 first read with recTime 200, then again with 150,
			// keeps the 150 entry at the first index. A later 250 entry is dropped.
			if (tmpEmailDict.ContainsKey (everyMailData.emailId)) {
				int originEmailListIndex = tmpEmailDict [everyMailData.emailId];
				if (result.myEmailDataList [originEmailListIndex].recTime > everyMailData.recTime) {
					result.myEmailDataList [originEmailListIndex] = everyMailData;
				}
			} else {
				result.myEmailDataList.Add (everyMailData);//从后面添加是为了最先收到的邮件在最里面
				tmpEmailDict [everyMailData.emailId] = result.myEmailDataList.Count - 1;
			}
		}
		
		data = result;
		return data;
	}
	
	//保存
	public static void SaveEmail (emailDataList data)
	{
		StringBuilder emailDataStr = new StringBuilder ();
		
		emailDataStr.Append ("[");
		
		//外表循环
		foreach (emailData everyMailData in data.myEmailDataList) {
			emailDataStr.Append ("{");
			// Numbers are written bare. Text fields go through JsonConvert.ToString, which adds
			// quotes and escapes.
			emailDataStr.Append (string.Format ("\"emailId\":{0}", everyMailData.emailId));
			emailDataStr.Append (",");			
			// Text fields are written as escaped JSON strings, as chatDataList writes its messages.
			emailDataStr.Append (string.Format ("\"mailBody\":{0}", JsonConvert.ToString(everyMailData.mailBody)));
			emailDataStr.Append (",");
			emailDataStr.Append (string.Format ("\"attachList\":["));
			// A null attachList or questionList is written as an empty array, which ReadEmail
			// reads back as an empty list.
			if (everyMailData.attachList != null) {
				foreach (emailAttachData everyAttachData in everyMailData.attachList) {
					emailDataStr.Append ("{");
					emailDataStr.Append (string.Format ("\"objectType\":{0}", everyAttachData.objectType));
					emailDataStr.Append (",");
					emailDataStr.Append (string.Format ("\"attachType\":{0}", everyAttachData.attachType));
					emailDataStr.Append (",");
					emailDataStr.Append (string.Format ("\"attachLevel\":{0}", everyAttachData.attachLevel));
					emailDataStr.Append (",");
					emailDataStr.Append (string.Format ("\"attachCount\":{0}", everyAttachData.attachCount));
					emailDataStr.Append (",");
					emailDataStr.Append ("},");	
				}
			}
			emailDataStr.Append ("]");
			emailDataStr.Append (",");
			emailDataStr.Append (string.Format ("\"questionList\":["));
			if (everyMailData.questionList != null) {
				foreach (QuestionData everyQuestionData in everyMailData.questionList) {
					emailDataStr.Append ("{");
					emailDataStr.Append (string.Format ("\"Question\":{0}", JsonConvert.ToString(everyQuestionData.Question)));
					emailDataStr.Append (",");
					emailDataStr.Append (string.Format ("\"ReplyList\":["));
					if (everyQuestionData.ReplyList != null) {
						foreach (ReplyData everyReplyData in everyQuestionData.ReplyList) {
							emailDataStr.Append ("{");
							emailDataStr.Append (string.Format ("\"ReplyID\":{0}", everyReplyData.ReplyID));
							emailDataStr.Append (",");
							emailDataStr.Append (string.Format ("\"UserPoint\":{0}", everyReplyData.UserPoint));
							emailDataStr.Append (",");
							emailDataStr.Append (string.Format ("\"Content\":{0}", JsonConvert.ToString(everyReplyData.Content)));
							emailDataStr.Append (",");
							emailDataStr.Append ("},");	
						}
					}
					emailDataStr.Append ("]");
					emailDataStr.Append (",");
					emailDataStr.Append ("},");				
				}
			}
			emailDataStr.Append ("]");
			emailDataStr.Append (",");
			// showIcon is written between literal quotes so that it reads back as a string, which
			// Compare checks against "2".
			emailDataStr.Append (string.Format ("\"showIcon\":\"{0}\"", everyMailData.showIcon));
			emailDataStr.Append (",");
			emailDataStr.Append (string.Format ("\"recTime\":{0}", everyMailData.recTime));
			emailDataStr.Append (",");
			emailDataStr.Append (string.Format ("\"src_id\":{0}", everyMailData.src_id));
			emailDataStr.Append (",");
			emailDataStr.Append (string.Format ("\"boss_type\":{0}", everyMailData.boss_type));
			emailDataStr.Append (",");
			emailDataStr.Append (string.Format ("\"isRead\":{0}", everyMailData.isRead.ToString ().ToLower ()));//ToString后大写，所以转为小写以符合json
			emailDataStr.Append (",");
			emailDataStr.Append ("},");
		}
		emailDataStr.Append ("]");
		
		// The StreamWriter replaces the whole file on each save, at the same per-role path
		// ReadEmail opens.
		StreamWriter streamWriter = new StreamWriter (Path.Combine (Application.persistentDataPath, string.Format ("client_mailw_{0}.txt", GameData.roleProperty.ID)));
		streamWriter.Write (emailDataStr.ToString ());
		streamWriter.Close ();
	}
};
/// <summary>
/// Pairs an emailData with an int index; the two-argument constructor sets both.
/// </summary>
public class emailClickPaserData
{
	public emailData thisEmailData;
	public int thisIndex;
	
	public emailClickPaserData ()
	{
	}
	
	public emailClickPaserData (emailData Data, int Index)
	{
		thisEmailData = Data;
		thisIndex = Index;
	}
}
