/*
 * Drives an Android payment SDK through a Java class and handles its string callbacks; SDKResult
 * is the JSON shape of a payment result. StartPay creates the Java class on first use and passes
 * the loaded scene name and the auth code. PayCompleted deserializes the result and, when
 * ReturnCode is "1" and PayResult is "3", asks the game server for the trade status. PayCancel
 * only stops the wait indicator.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using UnityEngine;

public class SDKResult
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

	public string PayResult
	{
		get;
		set;
	}

	public string FacTradeSeq
	{
		get;
		set;
	}

	public string PaymentType
	{
		get;
		set;
	}

	public string Amount
	{
		get;
		set;
	}

	public string Currency
	{
		get;
		set;
	}

	public string MyCardTradeNo
	{
		get;
		set;
	}

	public string MyCardType
	{
		get;
		set;
	}

	public string PromoCode
	{
		get;
		set;
	}

	public string SerialId
	{
		get;
		set;
	}
}

public class MyCardAPI : MonoBehaviour
{
	private AndroidJavaClass MyCardSDK;

	private SDKResult sdkOBJ;

	private string payresult;

	[HideInInspector]
	public string objectName;

	public string GetObjectName()
	{
		return base.gameObject.name;
	}

	private void InitMyCard()
	{
		// Created on the first payment and reused by later ones.
		if (MyCardSDK == null)
		{
			Debug.Log("Creating mycard java class");
			this.MyCardSDK = new AndroidJavaClass("tw.com.mycard.paymentsdk.unity.MyCardSDK");
		}
	}

	public void StartPay(string AuthCode)
	{
		this.InitMyCard();
		Debug.Log("is MyCardSDK object null:" + (MyCardSDK == null).ToString());
		Debug.Log("StartPay GAMEOBJECT " + base.gameObject.name);
		this.MyCardSDK.CallStatic("StartPayment", new object[]
		{
			Application.loadedLevelName,
			AuthCode
		});
	}

	private void PayCompleted(string result)
	{
		this.payresult = result;
		this.sdkOBJ = JsonConvert.DeserializeObject<SDKResult>(this.payresult);
		// Only this code pair leads to a server check; any other result gets no further action
		// here.
		if (this.sdkOBJ.ReturnCode.Equals("1") && this.sdkOBJ.PayResult.Equals("3"))
		{
			base.StartCoroutine(this.TradeQuery(this.sdkOBJ.FacTradeSeq));
		}
	}

	private void PayCancel(string result)
	{
		Debug.Log("pay canceled");
		WaitUIHandle.Stop(false);
	}

	private IEnumerator TradeQuery(string orderID)
	{
		WWWForm form = new WWWForm();
		// Queries the configured server host with the escaped order id through an empty form and
		// waits for the reply.
		WWW getdata = new WWW("https://" + LoginConfig.server_host + "/tw_mc_a/get_trade_statu?order_id=" + WWW.EscapeURL(orderID), form);
		yield return getdata;
		JObject data = JObject.Parse(getdata.text);
		// A retcode of 0 reports the payment as successful; anything else shows the charge_error
		// message box.
		if (((object)data["retcode"]).ToInt() == 0)
		{
			ThirdPartyAPI.reportPaymentSuccess();
		}
		else
		{
			MessageBoxUIHandle.ShowMessageBox("charge_error", "tip_title", string.Empty, string.Empty, 1, 1, 0, string.Empty, 0);
		}
		yield break;
	}
}
