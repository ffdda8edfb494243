/*
 * Shows a notice after a phone number is bound, with the number formatted into the string found
 * under blindPhoneTip2; both of its buttons just close the panel.
 */
using UnityEngine;

public class BlindPhoneTip : MonoBehaviour 
{
	dfButton CloseBtn;
	dfButton ConfirmBtn;
	dfButton GetVertifyNumBtn;
	dfTextbox TextboxPhone;
	dfTextbox TextboxVertify;
	dfLabel PhoneTip;
  

  int VertifyNum;
  string PhoneNo;

	/// <summary>
	/// PhoneNo is set right after AddComponent, before Start runs, so InitPanel can format it into
	/// the label.
	/// </summary>
	public static void Create(dfControl root, string _PhoneNo)
	{
		dfControl ctl = root.AddPrefabWithPosition("UIPanel/MainPlayer/BlindPhoneTip", new Vector3(0, 0, 0));
    BlindPhoneTip tip = ctl.gameObject.AddComponent<BlindPhoneTip>();
    tip.PhoneNo = _PhoneNo;
	}
	void Start()
	{
		InitPanel();
	}

	void OnDestory()
	{
		CloseBtn.Click -= closeButton;
		ConfirmBtn.Click -= ConfirmBtn_Click;
	}

	public void InitPanel()
	{
		ConfirmBtn = this.gameObject.FindCtl("RootPanel/ConfirmBtn") as dfButton;
		CloseBtn = this.gameObject.FindCtl("RootPanel/CloseBtn") as dfButton;
    PhoneTip = this.gameObject.FindCtl("RootPanel/PhoneTip") as dfLabel;
    PhoneTip.Text = string.Format(StrDict.GetStr("blindPhoneTip2"), PhoneNo);


		CloseBtn.Click += closeButton;
		ConfirmBtn.Click += ConfirmBtn_Click;
	}

	void ConfirmBtn_Click(dfControl control, dfMouseEventArgs mouseEvent) 
	{
    Destroy(this.gameObject);
	}

	void closeButton(dfControl control, dfMouseEventArgs mouseEvent) 
	{
    Destroy(this.gameObject);
	}
}
