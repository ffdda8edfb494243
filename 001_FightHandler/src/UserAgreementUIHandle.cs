/*
 * Shows a user agreement panel until the player ticks its checkbox, with the ticked state kept in
 * player prefs. Create skips the panel when prefs already record agreement; otherwise it adds the
 * prefab and attaches this component. Awake tags the confirm button and the checkbox with
 * eCtlTags, restores the checkbox and formats the agreement text line by line. The checkbox writes
 * prefs whenever it changes, and Confirm closes the panel only when the saved value is true.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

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
		// Maps each tag to a control path; the tag stored on each control lets the shared handlers
		// tell them apart.
		Dictionary<eCtlTags, string> ctlPaths = new Dictionary<eCtlTags, string>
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
		GameObject panelGo = base.gameObject;
		foreach (KeyValuePair<eCtlTags, string> ctlPath in ctlPaths)
		{
			eCtlTags key = ctlPath.Key;
			dfControl ctl = panelGo.FindCtl(ctlPath.Value);
			ctl.Tag = key;
			if (typeof(dfCheckbox) == ctl.GetType())
			{
				dfCheckbox checkbox = ctl as dfCheckbox;
				// Audio is off while the saved state is restored, and the change handler is
				// attached only afterwards, so the restore never reaches PropertyChangedHandler.
				checkbox.AudioEnable = false;
				checkbox.IsChecked = (bool)PlayerPrefsUtil.GetValue(ePlayerPrefsKeys.UserAgreement, false);
				checkbox.CheckChanged += PropertyChangedHandler;
				checkbox.AudioEnable = true;
			}
			else
			{
				ctl.Click += CtlClickHandler;
			}
			_clickCtls.Add(key, ctl);
		}
		string subtitleFormat = StrDict.GetStr("taiwan_user_agreement_subtitle_fmt");
		string lineFormat = StrDict.GetStr("taiwan_user_agreement_text_fmt");
		string content = StrDict.GetStr("taiwan_user_agreement_content");
		StringBuilder contentBuilder = new StringBuilder();
		int lineStart = 0;
		// Splits the content on newlines and formats each line; a trailing newline ends the loop
		// without an extra empty line, so "A\n\nB" yields A, an empty line and B.
		while (lineStart < content.Length)
		{
			int lineEnd = content.IndexOf("\n", lineStart);
			if (lineEnd < 0)
			{
				lineEnd = content.Length;
			}
			string line = content.Substring(lineStart, lineEnd - lineStart);
			lineStart = lineEnd + 1;
			string format = lineFormat;
			if (line.Length > 0)
			{
				// A line that starts with the first marker character and has one of the other two
				// at index 2 or later uses the subtitle format.
				if (line.IndexOf("第") == 0 && (line.IndexOf("条") >= 2 || line.IndexOf("條") >= 2))
				{
					format = subtitleFormat;
				}
			}
			else
			{
				// Empty lines get a single full-width space before formatting.
				line = "　" + line;
			}
			contentBuilder.AppendFormat(format, line);
		}
		_rtlContent = panelGo.FindCtl("Panel/Scroll Panel/Content") as dfRichTextLabel;
		_rtlContent.SetText(contentBuilder.ToString());
		dfTextureSprite titleSprite = panelGo.FindCtl("Panel/Title2") as dfTextureSprite;
		dfTextureSprite contentSprite = panelGo.FindCtl("Panel/Scroll Panel2/Content") as dfTextureSprite;
		titleSprite.SetTexture("Bkg/Login/user_agreement_title");
		contentSprite.SetTexture("Bkg/Login/user_agreement_content");
	}

	private void Start()
	{
		// AutoHeight is set in Start, after Awake has already set the text.
		_rtlContent.AutoHeight = true;
	}

	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		eCtlTags ctlTag = (eCtlTags)(int)ctl.Tag;
		Print.P("CtlClickHandler", ctlTag);
		switch (ctlTag)
		{
		case eCtlTags.Confirm:
		{
			// Confirm reads the saved value, not the checkbox itself.
			bool hasAgreed = (bool)PlayerPrefsUtil.GetValue(ePlayerPrefsKeys.UserAgreement, false);
			if (hasAgreed)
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

	private void PropertyChangedHandler(dfControl ctl, bool isChecked)
	{
		eCtlTags ctlTag = (eCtlTags)(int)ctl.Tag;
		Print.P("PropertyChangedHandler", ctlTag);
		if (ctlTag == eCtlTags.Agree)
		{
			PlayerPrefsUtil.SetValue(ePlayerPrefsKeys.UserAgreement, isChecked);
		}
	}

	private void OnDestroy()
	{
		// Click is removed from every control, including the checkbox, which also loses its change
		// handler.
		foreach (dfControl ctl in _clickCtls.Values)
		{
			ctl.Click -= CtlClickHandler;
			if (typeof(dfCheckbox) == ctl.GetType())
			{
				(ctl as dfCheckbox).CheckChanged -= PropertyChangedHandler;
			}
		}
	}

	private void Clear()
	{
		base.gameObject.Destroy(false);
	}

	/// <summary>
	/// PlayerPrefsUtil.Init runs before the agreement check; the panel is added through the GUI
	/// manager on rootGo when one exists, otherwise through its control.
	/// </summary>
	public static void Create(GameObject rootGo)
	{
		PlayerPrefsUtil.Init();
		bool hasAgreed = (bool)PlayerPrefsUtil.GetValue(ePlayerPrefsKeys.UserAgreement, false);
		if (hasAgreed)
		{
			return;
		}
		dfGUIManager guiManager = rootGo.GetComponent<dfGUIManager>();
		dfControl panel;
		if (null != guiManager)
		{
			panel = guiManager.AddPrefabConcentric("UIPanel/LoginUI/UserAgreement");
		}
		else
		{
			dfControl rootControl = rootGo.GetdfControl();
			panel = rootControl.AddPrefabConcentric("UIPanel/LoginUI/UserAgreement");
		}
		panel.AddComponent<UserAgreementUIHandle>();
	}
}
