using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Login-screen overlay that shows the user agreement and keeps the player's consent in
/// PlayerPrefs; it closes only after the checkbox has been ticked.
/// </summary>
public class UserAgreementUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Confirm,
		Agree
	}

	private dfRichTextLabel _rtlContent;

	private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

	private void Awake()
	{
		Dictionary<eCtlTags, string> dictionary = new Dictionary<eCtlTags, string>
		{
			{
				eCtlTags.Confirm,
				"Panel/Check/Confirm"
			},
			{
				eCtlTags.Agree,
				"Panel/Check/CheckBox"
			}
		};
		GameObject gameObject = base.gameObject;
		foreach (KeyValuePair<eCtlTags, string> item in dictionary)
		{
			eCtlTags key = item.Key;
			dfControl dfControl = gameObject.FindCtl(item.Value);
			dfControl.Tag = key;
			// The exact-type test means a subclass of dfCheckbox would be wired as a clickable
			// control instead of a checkbox.
			if (typeof(dfCheckbox) == dfControl.GetType())
			{
				dfCheckbox dfCheckbox = dfControl as dfCheckbox;
				// Audio is muted while the stored consent is applied, so restoring the saved state
				// does not play the check sound.
				dfCheckbox.AudioEnable = false;
				dfCheckbox.IsChecked = (bool)PlayerPrefsUtil.GetValue(ePlayerPrefsKeys.UserAgreement, false);
				// The handler is attached after IsChecked is set, so loading the saved value never
				// writes it back.
				dfCheckbox.CheckChanged += PropertyChangedHandler;
				dfCheckbox.AudioEnable = true;
			}
			else
			{
				dfControl.Click += CtlClickHandler;
			}
			_clickCtls.Add(key, dfControl);
		}
		string str = StrDict.GetStr("taiwan_user_agreement_subtitle_fmt");
		string str2 = StrDict.GetStr("taiwan_user_agreement_text_fmt");
		string str3 = StrDict.GetStr("taiwan_user_agreement_content");
		StringBuilder stringBuilder = new StringBuilder();
		// The agreement text is split on "\n" and each line is wrapped in a format string; a
		// trailing newline adds no empty line at the end.
		int num = 0;
		while (num < str3.Length)
		{
			int num2 = str3.IndexOf("\n", num);
			if (num2 < 0)
			{
				num2 = str3.Length;
			}
			string text = str3.Substring(num, num2 - num);
			num = num2 + 1;
			string text2 = str2;
			if (text.Length > 0)
			{
				// A line starting with "第" whose "条"/"條" sits at index 2 or later is treated as an
				// article heading and gets the subtitle format.
				if (text.IndexOf("第") == 0 && (text.IndexOf("条") >= 2 || text.IndexOf("條") >= 2))
				{
					text2 = str;
				}
			}
			else
			{
				// An empty line gets a full-width space so the format still has visible content to
				// lay out.
				text = "　" + text;
			}
			stringBuilder.AppendFormat(text2, text);
		}
		_rtlContent = gameObject.FindCtl("Panel/Scroll Panel/Content") as dfRichTextLabel;
		_rtlContent.SetText(stringBuilder.ToString());
		dfTextureSprite control = gameObject.FindCtl("Panel/Title2") as dfTextureSprite;
		dfTextureSprite control2 = gameObject.FindCtl("Panel/Scroll Panel2/Content") as dfTextureSprite;
		control.SetTexture("Bkg/Login/user_agreement_title");
		control2.SetTexture("Bkg/Login/user_agreement_content");
	}

	private void Start()
	{
		// AutoHeight is switched on in Start, after Awake has set the text, so the label sizes to
		// the finished content.
		_rtlContent.AutoHeight = true;
	}

	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		eCtlTags eCtlTags = (eCtlTags)(int)ctl.Tag;
		Print.P("CtlClickHandler", eCtlTags);
		switch (eCtlTags)
		{
		case eCtlTags.Confirm:
		{
			// Confirm checks the stored preference rather than the checkbox, because
			// PropertyChangedHandler writes every toggle straight through.
			bool value3 = (bool)PlayerPrefsUtil.GetValue(ePlayerPrefsKeys.UserAgreement, false);
			if (value3)
			{
				Clear();
			}
			else
			{
				GameScriptProxy.Instance.commonProxy.DisplayHint("taiwan_user_agreement_tip", 255, 255, 255);
			}
			break;
		}
		}
	}

	private void PropertyChangedHandler(dfControl ctl, bool value)
	{
		eCtlTags eCtlTags = (eCtlTags)(int)ctl.Tag;
		Print.P("PropertyChangedHandler", eCtlTags);
		if (eCtlTags == eCtlTags.Agree)
		{
			PlayerPrefsUtil.SetValue(ePlayerPrefsKeys.UserAgreement, value);
		}
	}

	private void OnDestroy()
	{
		foreach (dfControl value in _clickCtls.Values)
		{
			value.Click -= CtlClickHandler;
			if (typeof(dfCheckbox) == value.GetType())
			{
				(value as dfCheckbox).CheckChanged -= PropertyChangedHandler;
			}
		}
	}

	private void Clear()
	{
		base.gameObject.Destroy(false);
	}

	public static void Create(GameObject rootGo)
	{
		// PlayerPrefsUtil is initialised before the first read; a player who has already agreed
		// never gets the panel.
		PlayerPrefsUtil.Init();
		bool value = (bool)PlayerPrefsUtil.GetValue(ePlayerPrefsKeys.UserAgreement, false);
		if (value)
		{
			return;
		}
		dfGUIManager component = rootGo.GetComponent<dfGUIManager>();
		dfControl dfControl;
		if (null != component)
		{
			dfControl = component.AddPrefabConcentric("UIPanel/LoginUI/UserAgreement");
		}
		else
		{
			dfControl dfControl2 = rootGo.GetdfControl();
			dfControl = dfControl2.AddPrefabConcentric("UIPanel/LoginUI/UserAgreement");
		}
		dfControl.AddComponent<UserAgreementUIHandle>();
	}
}
