/*
 * Shows a panel for binding a phone number: the user enters a number and asks for a four-digit
 * code, which is generated locally and written into both the label and the code box. Confirm
 * checks the number and that the code box matches the label, shows the wait overlay, registers
 * ReceiveMsg for the eTelephone reply and sends eBind_phone with the trimmed number. On a success
 * reply the number kept in requestedNum is stored in the role data, a BlindPhoneTip opens on the
 * root kept by Create, and the panel destroys itself. InitPanel, run from Start, must find the
 * controls before any click handler can fire.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlindPhone : MonoBehaviour 
{
	/// <summary>
	/// Static, so it holds the root from the most recent Create call, shared by every instance;
	/// ReceiveMsg opens the tip panel on it.
	/// </summary>
	public static dfControl RootPanel;

	dfButton CloseBtn;
	dfButton ConfirmBtn;
	dfButton GetVertifyNumBtn;
	dfTextbox TextboxPhone;
	dfTextbox TextboxVertify;
	dfLabel VertifyNumValue;

	int VertifyNum;
  /// <summary>
  /// Captured when the request is sent, so the value stored on success is the number that was sent
  /// even if the textbox changes while waiting.
  /// </summary>
  string requestedNum;

	public static void Create(dfControl root)
	{
		dfControl ctl = root.AddPrefabWithPosition("UIPanel/MainPlayer/BlindPhonePanel", new Vector3(0, 0, 0));
		RootPanel = root;
		ctl.gameObject.AddComponent<BlindPhone>();
	}
	void Start()
	{
		InitPanel();
	}

	void OnDestory()
	{
		GetVertifyNumBtn.Click -= GetVertifyNum;
		CloseBtn.Click -= closeButton;
		ConfirmBtn.Click -= ConfirmBtn_Click;
	}

	public void InitPanel()
	{
		ConfirmBtn = this.gameObject.FindCtl("RootPanel/ConfirmBtn") as dfButton;
		GetVertifyNumBtn = this.gameObject.FindCtl("RootPanel/GetVertify") as dfButton;
		CloseBtn = this.gameObject.FindCtl("RootPanel/CloseBtn") as dfButton;
		TextboxPhone = this.gameObject.FindCtl("RootPanel/TextboxPhone") as dfTextbox;
		TextboxVertify = this.gameObject.FindCtl("RootPanel/TextboxVertifyNum") as dfTextbox;
		VertifyNumValue = this.gameObject.FindCtl("RootPanel/VertiftNumValue") as dfLabel;

		GetVertifyNumBtn.Click += GetVertifyNum;
		CloseBtn.Click += closeButton;
    ConfirmBtn.Click += ConfirmBtn_Click;
	}

	void ConfirmBtn_Click(dfControl control, dfMouseEventArgs mouseEvent) 
	{
    // Both sides are trimmed, so spaces around the typed code don't break the match; IsLegalPhone
    // shows its own hint when it rejects the number.
    if (IsLegalPhone(TextboxPhone.Text) && VertifyNumValue.Text.Trim() == TextboxVertify.Text.Trim())
    {
      WaitUIHandle.Start(20, "wait_server_tip_default");

      requestedNum = TextboxPhone.Text.Trim();

			Dictionary<string, object> args = new Dictionary<string, object>()
			{
				{ "telephone",  TextboxPhone.Text.Trim()},
			};
      
      // ReceiveMsg removes this registration on the first eTelephone reply, whatever its result,
      // so each confirm listens for one reply.
      MsgHandler.RegistRequestFun(eMsgRequestType.eTelephone, ReceiveMsg);
      Network.SendCommonMsg(eMsgEventID.eBind_phone, args);
    }
	}

  public void ReceiveMsg(Dictionary<string, object> msg)
  {
    WaitUIHandle.Stop();
    Print.P(msg);
    MsgHandler.UnRegistRequestFun(eMsgRequestType.eTelephone, ReceiveMsg);

    // Any result other than eSuccess leaves the panel open with its fields as they were, after the
    // wait overlay has been stopped.
    int response_type = msg["response_type"].ToInt();
    if (response_type == (int)eMsgResponseType.eSuccess) {
      GameData.roleProperty.Telephone = requestedNum;
      BlindPhoneTip.Create(RootPanel, TextboxPhone.Text.Trim());
      TextboxPhone.Text = string.Empty;
			VertifyNumValue.Text = string.Empty;
			TextboxVertify.Text = string.Empty;
      Destroy(gameObject);
    }
  }

	void closeButton(dfControl control, dfMouseEventArgs mouseEvent) 
	{
		Destroy(this.gameObject);
	}

  void GetVertifyNum(dfControl control, dfMouseEventArgs mouseEvent)
  {
    if (IsLegalPhone(TextboxPhone.Text))
    {
      // The modulo keeps the time value small enough to fit the int cast used as the seed.
      Random.seed = (int)(TimeUtil.GetTime() % 10000000);
      // The int overload of Random.Range excludes its upper bound, so the code runs from 1000 to
      // 9998 and always has four digits.
      VertifyNum = Random.Range(1000, 9999);
      VertifyNumValue.Text = VertifyNum.ToString();
			TextboxVertify.Text = VertifyNum.ToString();
    }
  }

  /// <summary>
  /// Accepts a trimmed string that Convert.ToInt64 can parse and that is 8 to 10 characters long;
  /// for example "12345678" passes, "1234567" fails the length check and "12a45678" fails parsing.
  /// Each rejection shows its own hint and returns false.
  /// </summary>
  bool IsLegalPhone(string PhoneNum)
  {
    if (!string.IsNullOrEmpty(PhoneNum.Trim()))
    {
      try
      {
        System.Convert.ToInt64(PhoneNum.Trim());
      }
      catch (System.Exception)
      {
        CommonUtil.DisplayHint("Phoneilegal1");
        return false;
      }

      // Length is checked only after parsing succeeds, so a non-numeric entry gets the parse hint
      // even if its length is also out of range.
      if (PhoneNum.Trim().Length > 10 || PhoneNum.Trim().Length < 8)
      {
        CommonUtil.DisplayHint("Phoneilegal2");
        return false;
      }
      else
      {
        return true;
      }
    }
    else
    {
      CommonUtil.DisplayHint("Phoneilegal4");
      return false;
    }
  }
}
