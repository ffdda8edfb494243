/*
 * Reports error and exception log messages to an HTTP endpoint. Awake reads the endpoint from
 * configuration, registers OnLog as Unity's log callback and, on Android-style platforms, fetches
 * a device-info string through a Java helper class. OnLog builds a form-encoded message from the
 * role, error text, time, screen size, platform and server, then starts uploadBug, which posts it
 * on a thread-pool thread. The sendBug flag is set on the first upload and never cleared, so only
 * one report is sent for the life of this object.
 */
using UnityEngine;
using System;
using System.Net;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

public class ErrorCollect : MonoBehaviour {

	private bool sendBug = false;
	private static string HOST = string.Empty;
	private static string HOST2 = string.Empty;

	private AndroidJavaClass jc;
	private AndroidJavaObject jo;
	private AndroidJavaClass crashcatchclass;
	private AndroidJavaObject catchcrash;

	private string deviceInfo = string.Empty;
	private static string currentTime = string.Empty;
	private string sendBugMsg = string.Empty;
	private string onlogMsg = string.Empty;

	// Use this for initialization
	void Awake () {
		InitGameProxy.InitGameProxyImpl();
		// Indexes 0 and 1 are read, so the config array must hold at least two entries or Awake
		// throws here.
		JArray hostArray = JSONConfigManager.GetArrayConfigData("host_addr");
		HOST = Convert.ToString( hostArray[0] );
		HOST2 = Convert.ToString( hostArray[1] );
		DontDestroyOnLoad(gameObject);
		// The callback receives every message Unity logs, including this component's own Debug.Log
		// calls; OnLog ignores all but errors and exceptions, which keeps those calls from feeding
		// back into it.
		Application.RegisterLogCallback(OnLog);
		Debug.Log("Register Onlog Done");

		switch(ThirdPartyAPI.platformFlag)
		{
		// These two account types skip the Java helper entirely, so deviceInfo stays empty for
		// them.
		case (int)IGameProxy.GameAccountType.I4:
		case (int)IGameProxy.GameAccountType.DH:
			break;
		// The Android case only queries device info; the default case also creates the crash
		// handler instance with the current activity and calls its init.
		case (int)IGameProxy.GameAccountType.Android:
			jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			crashcatchclass = new AndroidJavaClass("com.example.crashcatch.MyCrashHandler");
			deviceInfo = crashcatchclass.CallStatic<string>("getDeviceInfo");
			Debug.Log("Android Awake Done");

			Debug.Log("---deviceInfo "+ deviceInfo);
			break;
		default:
			jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			crashcatchclass = new AndroidJavaClass("com.example.crashcatch.MyCrashHandler");
			catchcrash = crashcatchclass.CallStatic<AndroidJavaObject>("instance", new object[]{jo});
			catchcrash.Call("init");

			deviceInfo = crashcatchclass.CallStatic<string>("getDeviceInfo");
			Debug.Log("Android Awake Done");

			Debug.Log("---deviceInfo "+ deviceInfo);
			break;
		}
	}

	void OnLog(string message, string stacktrace, LogType type)
	{
		if(type == LogType.Exception || type == LogType.Error)
		{
			currentTime = getcurrentTime().ToString();
			Debug.Log("---------------OnLog-------------");
			// The server id stays "0" until the player is inside the game.
			string sid = "0";
			if ( GameData.HasInsideGame )
			{
				sid = LoginSetting.Login_Data.LoginServer.ID.ToString();
			}
			// Newlines are stripped from the message and the stack trace so they stay inside one
			// form field; deviceInfo is appended directly after server_id with no separator.
			string msg = "role_id="+GameData.roleProperty.ID+"&error_info="+
				(message.Replace("\n",string.Empty))+stacktrace.Replace("\n",string.Empty)+"&time="+currentTime
				+"&screen_w="+Screen.width+"&screen_h="+Screen.height+"&pf_type="+ThirdPartyAPI.platformFlag+"&server_id="+sid+
				deviceInfo;
			onlogMsg = msg;
			Debug.Log(msg);
			StartCoroutine(uploadBug(msg));
		}
	}

	IEnumerator uploadBug(string butMsg)
	{
		// The sendBug check comes after the wait, so errors in the same frame each start a
		// coroutine, but only the first to resume sends.
		yield return new WaitForEndOfFrame();
		if( sendBug == false)
		{
			sendBug = true;
			Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
			string content = butMsg;
			byte[] bodyBytes = encode.GetBytes(content);
			
			//url  
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(HOST);  
			//内容类型   
			request.Method = "POST";  
			request.ContentType = "application/x-www-form-urlencoded";  
			request.ContentLength = bodyBytes.Length;
			request.Proxy = null; 
			
			// Writing the body and reading the response run on a thread-pool thread so the game
			// loop does not wait on the network; any exception there is caught and dropped.
			System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state) {
			try
			{
			Stream outStream = request.GetRequestStream();  
			outStream.Write(bodyBytes, 0, bodyBytes.Length);  
			outStream.Close(); 
			
			//web api提交结果  
			HttpWebResponse myResponse = (HttpWebResponse)request.GetResponse();  
			StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default);
			string response = reader.ReadToEnd();
			}
			catch (Exception)
			{
			}
			});

		}
	}
	

	public static string getcurrentTime()  
	{  
		string time = null;  
		
		//获得当前系统时间  
		DateTime currentTime = System.DateTime.Now;  
		// Fields are not zero-padded, so a single-digit month, day, hour, minute or second appears
		// as one digit.
		time += currentTime.Year + "-" + currentTime.Month + "-" + currentTime.Day + " " +
			currentTime.Hour + ":" + currentTime.Minute + ":" + currentTime.Second;  
		return time;
	}
}
