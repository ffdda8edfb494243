/*
 * The customer-service panel shows the player id, the two ServiceInfo strings and a
 * platform-specific QR sprite, and offers buttons to close, open the question popup, or submit a
 * player id. Create instantiates the prefab only when no panel is open. Start registers the
 * SubmitPlayerIdCenter result handler, wires the clicks, decides whether the submit-id button
 * shows, and sends a question-list query. OnDestroy undoes the registrations and clears the static
 * reference so the panel can be created again.
 */
using UnityEngine;
using System.Collections.Generic;
public class ServiceUIHandle: MonoBehaviour
{
    static dfControl ServiceUIPanel = null;
    dfControl QuestionInputText;
    dfControl MAIN_serviceCloseButton;
    dfControl MAIN_serviceQuestionButton;
    dfControl SubmitPlayerId;

    /// <summary>
    /// Maps a platform to a QR sprite name and size; platforms not listed keep the prefab's default
    /// QR controls.
    /// </summary>
    readonly static Dictionary <PlatformType, KeyValuePair<string, Vector2>> _thirdQrData = new Dictionary<PlatformType, KeyValuePair<string, Vector2>>()
    {
        {PlatformType.UC91, new KeyValuePair<string, Vector2>("we_chat_uc", new Vector2(144, 144))},
        {PlatformType.PP25, new KeyValuePair<string, Vector2>("we_chat_pp", new Vector2(152, 152))},
        {PlatformType.YYB, new KeyValuePair<string, Vector2>("we_chat_null", new Vector2(152, 152))},
        {PlatformType.ANDROID_OTHER, new KeyValuePair<string, Vector2>("we_chat_as", new Vector2(152, 152))},
        {PlatformType.ITOOLS, new KeyValuePair<string, Vector2>("we_chat_itools", new Vector2(152, 152))},
    };

    public void OnClose(dfControl control, dfMouseEventArgs args)
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	void OnDestroy()
	{
        // Removes the same handler Start registered, so a destroyed panel no longer receives
        // results.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.SubmitPlayerIdCenter, OnSubmitPlayerIdResult);
        ServiceUIPanel = null;

        MAIN_serviceCloseButton.Click -= OnClose;
		MAIN_serviceQuestionButton.Click -= OnQuestion;
        SubmitPlayerId.Click -= OnSubmitPlayerId;
	}
    public void OnPlayerInfo(dfControl control, dfMouseEventArgs args)
    {
        // Type 1 opens the platform SDK user center, type 2 the in-game personal center, and type
        // 3 does nothing.
        if (getShowUserCenterType(ThirdPartyAPI.platformFlag) == 1)
        {
            ThirdPartyAPI.UserCenter();
        }
        else if (getShowUserCenterType(ThirdPartyAPI.platformFlag) == 2)
        {
            PersonalCenterUIHandle.Create(PlayerInfoUIHandle.RootGo);
        }
    }

	public void OnQuestion(dfControl control, dfMouseEventArgs args)
	{
		QuestionUIHandle.Create(ServiceUIPanel.gameObject);
	}


    public void OnSubmitPlayerId(dfControl control, dfMouseEventArgs args)
    {
        CommonInputUIHandle.ShowPlayerIdInput(PlayerInfoUIHandle.RootGo);
    }

    private int getShowUserCenterType(int pt)
    {
        // Switches on ThirdPartyAPI.platformFlag: 51 or 56 give 1, 0, 2, 3 or 4 give 2, and any
        // other value gives 3.
        switch (ThirdPartyAPI.platformFlag)
        { 
            case 51:
            case 56:
                return 1;
            case 0:
            case 2:
            case 3:
            case 4:
                return 2;
            default: 
                return 3;
        }
    }
	void Start()
	{
        MsgHandler.RegistRequestFun(eMsgRequestType.SubmitPlayerIdCenter, OnSubmitPlayerIdResult);
        (ServiceUIPanel.Find("MAIN_servicePlayerID") as dfLabel).Text = string.Format("{0}", GameData.roleProperty.ID);

        (ServiceUIPanel.Find("MAIN_serviceContent1") as dfRichTextLabel).Text = ServiceInfo.ServiceContent1;
        (ServiceUIPanel.Find("MAIN_serviceContent2") as dfRichTextLabel).Text = ServiceInfo.ServiceContent2;

		QuestionInputText = ServiceUIPanel.Find("QuestionInputText");
		MAIN_serviceCloseButton = ServiceUIPanel.Find("MAIN_serviceCloseButton");
		MAIN_serviceQuestionButton= ServiceUIPanel.Find("MAIN_serviceQuestionButton");
        SubmitPlayerId = ServiceUIPanel.Find("SubmitPlayerId");

		MAIN_serviceCloseButton.Click += OnClose;
		MAIN_serviceQuestionButton.Click += OnQuestion;
        SubmitPlayerId.Click += OnSubmitPlayerId;

        // Config list 7 must exist; the dictionary indexer throws KeyNotFoundException otherwise.
        var dataList = GameData.ServiceData[7] as Dictionary<string, object>;	

        bool showSubmitId = false;
        // The button shows only when CcbRoleId is 0 and inherit_flag is present and true;
        // otherwise it stays hidden.
        if (GameData.roleProperty.CcbRoleId == 0  && dataList.ContainsKey("inherit_flag"))
        {
            showSubmitId = dataList["inherit_flag"].ToBool();
        }

        SubmitPlayerId.SetVisible(showSubmitId);
        
        SetThirdQrCode();
        // Runs on every open, so the cached question mail is refreshed each time the panel
        // appears.
        QuestionDataQuery.QueryQuestion();
	}

    private void SetThirdQrCode()
    {
        // The integer platform flag is cast straight to PlatformType, so its values must match the
        // enum's.
        PlatformType pt = (PlatformType) ThirdPartyAPI.platformFlag;
        if (!_thirdQrData.ContainsKey(pt))
        {
            return;
        }

        dfSprite wechatSprite = GameObjectExtensions.FindCtl(gameObject, "MainPanel/MAIN_serviceWechat/MAIN_serviceQRNull") as dfSprite;
        dfControl wechatCode = GameObjectExtensions.FindCtl(gameObject, "MainPanel/MAIN_serviceWechat/MAIN_serviceQRCode");

        var dis = _thirdQrData[pt];
        string name = dis.Key;
        Vector2 size = dis.Value;
        wechatSprite.SetSize(size);
        wechatSprite.SetSpriteName(name);
        // Shows the platform sprite in place of the default QR code control.
        wechatSprite.SetVisible(true);
        wechatCode.SetVisible(false);
    }

    private void OnSubmitPlayerIdResult(Dictionary<string, object> msg)
    {
        eMsgRequestType reqType = (eMsgRequestType)msg["request_type"].ToInt();
        eMsgResponseType resType = (eMsgResponseType)msg["response_type"].ToInt();

        // On success, shows a hint and hides the button so the id cannot be submitted twice; other
        // responses are ignored.
        if (resType == eMsgResponseType.eMR_Success)
        {
            CommonUtil.DisplayHint("submit_player_id_done");
            SubmitPlayerId.SetVisible(false);
        }
    }

	public static void Create(GameObject rootGo)
	{
        // A second Create while the panel is open is ignored.
        if (ServiceUIPanel != null)
        {
            return;
        }
        ServiceUIPanel = rootGo.GetdfControl().AddPrefabWithPosition("UIPanel/MainUI/MAIN_servicePanel", new Vector3(0, 0, 0));

        ResourceManager.Instance.LoadScript(ServiceUIPanel.gameObject, "ServiceUIHandle", "InitData");
	}

	public void InitData()
	{

	}
}
