/*
 * Shows one text-input dialog at a time. Create spawns the panel prefab, records it in the static
 * InputPanel and has ResourceManager call InitData, which fills the labels and stores the OK and
 * close callbacks. OK passes the textbox text to its callback and close passes an empty string;
 * both then destroy the dialog, and OnDestroy clears InputPanel so another dialog can open.
 * ShowCouponInput and ShowPlayerIdInput are presets whose callbacks check the text and send it to
 * the server.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class CommonInputUIHandle : MonoBehaviour
{
    /// <summary>
    /// Non-null while a dialog exists; Create returns early in that case, so a second call does
    /// nothing.
    /// </summary>
    static dfControl InputPanel = null;
    InputHandle _okHandle;
    InputHandle _closeHandle;

    dfControl MAIN_commonInputButton;
    dfControl MAIN_commonInputClose;
    void OnDestroy()
    {
        MAIN_commonInputButton.Click -= OnOk;
        MAIN_commonInputClose.Click -= OnClose;
        InputPanel = null;
    }

    public void OnOk(dfControl control, dfMouseEventArgs args)
    {
        if (_okHandle != null)
        {
            // Hands the typed text to the OK callback before the dialog is destroyed.
            _okHandle((InputPanel.Find("MAIN_commonInputTextbox") as dfTextbox).Text);
        }
        CloseInput();
    }

    public void OnClose(dfControl control, dfMouseEventArgs args)
    {
        if (_closeHandle != null)
        {
            // The close callback always receives an empty string.
            _closeHandle(string.Empty);
        }
        CloseInput();
    }

    public void CloseInput()
    {
        Destroy(gameObject);
    }


    static void OnActivate(string inputText)
    {
        // Coupon codes must be exactly 12 characters long; anything else only shows a hint.
        if (inputText.Length != 12)
        {
            CommonUtil.DisplayHint("invalid_coupon_input");
            return;
        }
        Dictionary<string, object>  LoginCmd = new Dictionary<string, object>
        {
            {"sn",inputText},
            {"flag",0}
        };
        Network.SendCommonMsg(eMsgEventID.eMsgEventID_ExChange_Code, LoginCmd);
    }

    static void OnSubmitPlayerId(string inputText)
    {//玩家输入的玩家id，将和玩家信息绑定
        ulong playerId = 0;
        // Non-numeric, negative or too-large text throws, is caught and leaves 0, which the check
        // below rejects along with a typed 0.
        try {
            playerId = Convert.ToUInt64(inputText);
        }
        catch { 
        }
        if (playerId <= 0)
        {
            CommonUtil.DisplayHint("submit_player_id_invalid");
            return;
        }
        Dictionary<string, object> playerIdCmd = new Dictionary<string, object>
        {
            {"player_id",playerId.ToString() }
        };
        Network.SendCommonMsg(eMsgEventID.eMsgEventID_SubmitPlayerId, playerIdCmd);
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Called through LoadScript with the array built in Create, so InputPanel is already set.
    /// </summary>
    public void InitData(string titleText, string hintText, string buttonText, 
                    InputHandle okHandle, InputHandle closeHandle)
    {
        (InputPanel.Find("MAIN_commonInputTitle") as dfLabel).Text = titleText;
        (InputPanel.Find("MAIN_commonInputHint") as dfLabel).Text = hintText;
        (InputPanel.Find("MAIN_commonInputButton") as dfButton).Text = buttonText;
        (InputPanel.Find("MAIN_commonInputTextbox") as dfTextbox).Focus();
        MAIN_commonInputButton=InputPanel.Find("MAIN_commonInputButton");
        MAIN_commonInputClose = InputPanel.Find("MAIN_commonInputClose");
        MAIN_commonInputButton.Click += OnOk;
        MAIN_commonInputClose.Click += OnClose;
        _okHandle = okHandle;
        _closeHandle = closeHandle;
    }

    public static void Create(GameObject rootGo, string titleText, string hintText, string buttonText, 
                                InputHandle okHandle, InputHandle closeHandle = null)
    {
        if (InputPanel != null)
        {
            return;
        }
        InputPanel = rootGo.GetdfControl().AddPrefabWithPosition("UIPanel/CommonPanel/MAIN_commonInputPanel", new Vector3(0f, 0f, 0f));
        object[] attrArr = { titleText, hintText, buttonText, okHandle, closeHandle };
        ResourceManager.Instance.LoadScript(InputPanel.gameObject, "CommonInputUIHandle", "InitData", attrArr );
    }

    public static void ShowCouponInput(GameObject rootGo)
    {
        CommonInputUIHandle.Create(rootGo,"use_prize_card", "use_prize_card_hint", "exchange", new InputHandle(OnActivate));
    }
    public static void ShowPlayerIdInput(GameObject rootGo)
    {
        CommonInputUIHandle.Create(rootGo, "submit_player_id", "submit_player_id_hint", "bind", new InputHandle(OnSubmitPlayerId));
    }
}
