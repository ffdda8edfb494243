/*
 * Unity coroutines fetch a URL with WWW, either returning its text or saving its bytes to a file.
 * A second coroutine polls the same request to report download progress until Download flags it
 * finished.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public static class WebTool {

	/// <summary>
	/// Shared by Download and CallBackProcess; Download sets the flags that end the polling loop.
	/// </summary>
	class WaitWWW
	{
		public WWW www;
		/// <summary>
		/// 阻止进度进程  是否出现异常
		/// </summary> 
		public bool isError; 

		/// <summary>
		/// 阻止进度进程  是否完成
		/// </summary>
		public bool isDispose; 
	}


	static Hashtable headers;

	static WebTool()
	{
		// Every request sends Cache-Control: no-cache.
		headers = new Hashtable { { "Cache-Control", "no-cache" } };
	}


	/// <summary>
	/// 读取指定URL
	/// </summary>
	public static IEnumerator ReadToEnd( string url , Action<bool , string> endCallback)
	{ 
		WWW www = new WWW(url, null, headers); 
		 
		yield return www;
		 
		if (!string.IsNullOrEmpty(www.error))
		{
			// On error the callback gets false and null text.
			endCallback(false , null);
		}
		else
		{
			endCallback(true , www.text);
		}
		
		www.Dispose();
	} 
	 

	public static IEnumerator Download(string url, string fullPath
		, MonoBehaviour executor, Action<float> processCallback , Action<bool> downloadEndCallback)
	{
		WWW www = new WWW( url , null , headers);

		var wait = new WaitWWW()
		{
			www = www
		};

		// Progress polling runs only when both an executor and a callback are given.
		if (null != executor && null != processCallback)
		{
			executor.StartCoroutine( CallBackProcess( wait , processCallback ) );
		}

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{ 
			if (null != downloadEndCallback)
			{
				downloadEndCallback(false);
			}
			wait.isError = true;
			wait.isDispose = true;
			www.Dispose();
			yield break;
		}

		bool isWriteOk = true;
		try
		{
			System.IO.File.WriteAllBytes(fullPath, www.bytes); 
		}
		catch (Exception)
		{
			isWriteOk = false;
		}
		 
		// Success needs both a write with no exception and the file being present afterwards.
		bool isWriteSuccess = isWriteOk && System.IO.File.Exists( fullPath );

		wait.isDispose = true;
		www.Dispose(); 
		wait = null;
		www = null;
		GC.Collect();
		// The end callback runs only after cleanup, at the end of the frame.
		yield return new WaitForEndOfFrame();

		if (null != downloadEndCallback)
		{
			downloadEndCallback(isWriteSuccess);
		}
	}

	static IEnumerator CallBackProcess( WaitWWW wait, Action<float> processCallBack)
	{
		while (!wait.isDispose && !wait.www.isDone)
		{
			processCallBack(wait.www.progress);
			// Progress is reported about every half second.
			yield return new WaitForSeconds(0.5f);
		}

		// After an error, the final value of 1 is never reported.
		if (!wait.isError)
		{
			processCallBack(1f);
		} 
	}
}
