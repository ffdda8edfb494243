/*
 * Holds a response's return code, message, auth code and trade sequence as strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GetAuthCodeResult
{
	public string ReturnCode
	{
		get;
		set;
	}

	public string ReturnMsg
	{
		get;
		set;
	}

	public string AuthCode
	{
		get;
		set;
	}

	public string TradeSeq
	{
		get;
		set;
	}
}
