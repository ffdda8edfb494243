/*
 * A popup for typing a new question or a reply to an existing one and passing the text to
 * QuestionDataQuery. Create instantiates the prefab only while no panel is open (tracked by a
 * static reference) and hands the question id to InitData; Start finds the controls and wires the
 * clicks; OnDestroy clears the static reference so the popup can be opened again.
 */
using UnityEngine;
using System;
public class QuestionUIHandle: MonoBehaviour
{	
	static dfControl QuestionUIPanel = null;
	
	/// <summary>
	/// 0 means a new question; any other value is the id of the question being replied to.
	/// </summary>
	long QuestionID;
	
	dfTextbox QuestionInputText;
	dfControl QuestionSubmitBtn;
	dfControl QuestionCloseBtn;
	dfControl CloseBtn;
	
	void CloseQuestion()
	{
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public void OnClose(dfControl control, dfMouseEventArgs args)
	{
		CloseQuestion();
	}
	
	public void OnSubmitQuestion(dfControl control, dfMouseEventArgs args)
	{
		// Both branches reject empty text with a hint and leave the popup open.
		if (QuestionID == 0 )
		{
			string questionString = QuestionInputText.Text;
				
			if (questionString.Length == 0 )
			{
				CommonUtil.DisplayHint("please_input");
				return;
			}
				
			// The popup is destroyed before sending; only the local text is used afterwards.
			CloseQuestion();
			QuestionDataQuery.SubmitQuestion (questionString);
		}
		else
		{
			string questionString = QuestionInputText.Text;
				
			if (questionString.Length == 0 )
			{
				CommonUtil.DisplayHint("please_input");
				return;
			}
				
			CloseQuestion();
			QuestionDataQuery.SubmitReply (QuestionID,questionString);
		}
	}
		
	void Start()
	{
		QuestionInputText = QuestionUIPanel.Find("QuestionInputText") as dfTextbox;
		QuestionSubmitBtn = QuestionUIPanel.Find("QuestionSubmitBtn");
		QuestionCloseBtn = QuestionUIPanel.Find("QuestionCloseBtn");
		CloseBtn = QuestionUIPanel.Find("CloseBtn");
		
		QuestionInputText.Text = string.Empty;
		QuestionSubmitBtn.Click += OnSubmitQuestion;
		QuestionCloseBtn.Click += OnClose;
		CloseBtn.Click += OnClose;
	}
	
	void OnDestroy()
	{
		QuestionUIPanel = null;
		QuestionSubmitBtn.Click -= OnSubmitQuestion;
		QuestionCloseBtn.Click -= OnClose;
		CloseBtn.Click -= OnClose;
	}
		
	public static void  Create (GameObject rootGo, long questionID = 0 )
	{
		// A second Create while the popup is open is ignored.
		if (QuestionUIPanel != null)
		{
			return;
		}
		QuestionUIPanel = rootGo.GetdfControl().AddPrefab("UIPanel/MainUI/MAIN_serviceQuestionPanel");
		ResourceManager.Instance.LoadScript(QuestionUIPanel.gameObject,"QuestionUIHandle","InitData", questionID);
	}
	
	public void InitData(long questionID )
	{
		QuestionID = questionID;
	}
}
