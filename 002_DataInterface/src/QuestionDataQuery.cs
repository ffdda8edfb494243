/*
 * Sends customer-service question requests (a list query, a new question, or a reply) to the
 * server and keeps a local mail cache in step with the question list the server sends back. Each
 * public send first calls InitQuery, so the three response handlers are registered once under a
 * shared static flag; UnInitQuery removes them again. When a query result arrives, each server
 * question is matched to the cached mail with the same id and compared by total reply count. New
 * or grown questions are rebuilt as mail entries that replace the old ones, and the cache is saved
 * only when something changed.
 */
using UnityEngine;
using System.Collections.Generic;
public class QuestionDataQuery  {
	/// <summary>
	/// Shared by every call: true from InitQuery until UnInitQuery, so the handlers are never
	/// registered twice.
	/// </summary>
	static bool HasRegistered = false;
	
	static public void QueryQuestion()
	{
		// Registering before sending ensures the response handler is in place when the server
		// answers.
		InitQuery();
		Dictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("flag",0);
		Network.SendCommonMsg(eMsgEventID.eMR_ProblemQuery,postData);
	}
	
	static public	void SubmitQuestion(string questionString)
	{
		InitQuery();
		CommonUtil.DisplayHint("submit_please_wait");
		Dictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("content",questionString);
		Network.SendCommonMsg(eMsgEventID.eMR_ProblemSubmit,postData);
	}
	

	static public	void SubmitReply(long questionID,string questionString)
	{
		InitQuery();
		CommonUtil.DisplayHint("submit_please_wait");
		Dictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("p_id",questionID);
		postData.Add("content",questionString);
		Network.SendCommonMsg(eMsgEventID.eMR_ProblemReply,postData);
	}
	
	
	/// <summary>
	/// Sums ReplyList counts over all local questions and the "replies" dictionary sizes over all
	/// server detail entries, and reports new replies only when the server total is strictly
	/// larger; e.g. local questions with 1 and 2 replies give 3, so a server total of 4 returns
	/// true while 3 or fewer returns false.
	/// </summary>
	static bool CheckNewReply(List<QuestionData> dataList,Dictionary<string, object> questionDetail)
	{
		int localReplyCount = 0;
		int serverReplyCount = 0;
		for (int i = 0 ; i < dataList.Count; i ++)
		{
			localReplyCount += dataList[i].ReplyList.Count;
		}
		
		foreach(KeyValuePair<string, object> detailEntry in questionDetail)
		{
			Dictionary<string, object> data = detailEntry.Value as Dictionary<string, object>;
			Dictionary<string, object> replies = data["replies"] as Dictionary<string, object>;
			serverReplyCount += replies.Count;
		}
		return serverReplyCount > localReplyCount;
	}
	
	/// <summary>
	/// Returns true when no cached mail has this id, so an unknown question always counts as new;
	/// otherwise only the first matching mail is compared by reply count.
	/// </summary>
	static bool CheckNewQuestion(emailDataList dataList,long questionID, Dictionary<string, object> questionDetail)
	{
		List<emailData> mails = dataList.myEmailDataList;
		for (int i = 0 ; i < mails.Count; i ++)
		{
			if ( mails[i].emailId == questionID)
			{
				return CheckNewReply (mails[i].questionList, questionDetail);
			}
		}
		return true;
	}
	
	static emailDataList ReadMailFromCache()
	{
		emailDataList mailDataList = null;
		mailDataList = emailDataList.ReadEmail(false);
		// Guarantees a non-null list so callers can iterate and add without checks.
		if (mailDataList.myEmailDataList == null)
			mailDataList.myEmailDataList = new List<emailData>();
		return mailDataList;
	}
	
	static void WriteMailToCache(emailDataList mailDataList)
	{
		emailDataList.SaveEmail(mailDataList);
	}
	
	/// <summary>
	/// Builds one QuestionData per detail entry in dictionary enumeration order, each with its
	/// replies as ReplyData(id, user_point, content); Convert.ToInt32 accepts these fields as
	/// either numbers or numeric strings. The other mail fields are fixed values.
	/// </summary>
	static emailData CreateMailData(long questionID,long createTime,Dictionary<string, object> questionDetail)
	{
		List<QuestionData> questionList = new List<QuestionData>();
		foreach(KeyValuePair<string, object> detailEntry in questionDetail)
		{
			Dictionary<string, object> data = detailEntry.Value as Dictionary<string, object>;
			string ask  = data["ask"].ToString();
			Dictionary<string, object> replies = data["replies"] as Dictionary<string, object>;
			QuestionData newData = new QuestionData(ask,new List<ReplyData>());
			questionList.Add(newData);
			// Index of the question just added, so its replies attach to it and not to an earlier
			// entry.
			int index = questionList.Count - 1;
			foreach(KeyValuePair<string, object> replyEntry in replies)
			{
				Dictionary<string, object> reply = replyEntry.Value as Dictionary<string, object>;
				int replyID = System.Convert.ToInt32 (reply["id"]);
				int replyType = System.Convert.ToInt32 (reply["user_point"]);
				string  replyString = reply["content"].ToString();
				questionList [index].ReplyList.Add(new ReplyData (replyID,replyType,replyString));
			}
		}
		
		global::emailData newEmailData = new global::emailData(questionID, string.Empty, null,questionList,"2", createTime, 0 , 0, false);
		return newEmailData;
	}
	
	static void OnRecvQuestionList(Dictionary<string, object> msg)
	{
		// response_type must be a numeric string, since int.Parse throws otherwise; only 0 is
		// processed and any other value leaves the cache untouched.
		int responseType = int.Parse( msg["response_type"] as string);
		if ( responseType == 0)
		{
			bool hasNewEmail = false;
			// One cached list is loaded and every question in the message updates it before a
			// single save.
			emailDataList head = emailDataList.ReadEmail(true);
			
			Dictionary<string, object> problemList = msg["problem_list"] as Dictionary<string, object>;
			foreach(KeyValuePair<string, object> problemEntry in problemList)
			{
				Dictionary<string, object>  question = problemEntry.Value as Dictionary<string, object>;
				Dictionary<string, object> meta = question["problem"] as Dictionary<string, object>;
				Dictionary<string, object> detail = question["detail"] as Dictionary<string, object>;
				long questionID = System.Convert.ToInt64(meta["id"]);
				long createTime = System.Convert.ToInt64(meta["create_at"]);
				if (CheckNewQuestion(head,questionID,detail))
				{
					//net new
					for (int i = 0 ; i < head.myEmailDataList.Count; i ++)
					{
						// Removes the first cached mail with the same id so the rebuilt entry
						// replaces it instead of duplicating it; break stops after one removal,
						// before the shifted indices matter.
						if (head.myEmailDataList[i].emailId == questionID)
						{
							head.myEmailDataList.RemoveAt(i);
							break;
						}
					}
					
					emailData content = CreateMailData(questionID, createTime, detail);
					// Rebuilt entries are appended, so an updated question moves to the end of the
					// list.
					head.myEmailDataList.Add(content);
					hasNewEmail = true;
				}
			}
			// Writes only if at least one entry was added or replaced.
			if (hasNewEmail)
			{
				WriteMailToCache(head);
			}
		}
	}
	
	static void OnRecvSubmitResult(Dictionary<string, object> msg)
	{
		int responseType = int.Parse( msg["response_type"] as string);
	}
	
	static void OnRecvReplyResult(Dictionary<string, object> msg)
	{
		int responseType = int.Parse( msg["response_type"] as string);
	}
	
	static public void UnInitQuery()
	{
		// A no-op when nothing is registered; clearing the flag lets the next send register again.
		if (HasRegistered)
		{
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eMR_ProblemQuery, OnRecvQuestionList );
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eMR_ProblemSubmit, OnRecvSubmitResult );
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eMR_ProblemReply, OnRecvReplyResult );
			HasRegistered = false;
		}
	}
	
	static void InitQuery()
	{
		if (!HasRegistered)
		{
			MsgHandler.RegistRequestFun (eMsgRequestType.eMR_ProblemQuery, OnRecvQuestionList );
			MsgHandler.RegistRequestFun (eMsgRequestType.eMR_ProblemSubmit, OnRecvSubmitResult );
			MsgHandler.RegistRequestFun (eMsgRequestType.eMR_ProblemReply, OnRecvReplyResult );
			HasRegistered = true;
		}
	}
}
