/*
 * Shows a quantity picker for using several of one item at once. Create adds the panel prefab to
 * the last active GUI manager, and Start reads the owned count and wires the buttons. Holding plus
 * or minus runs Pressed, which changes UseCount by the button's tag every 0.1 s until release or a
 * limit. CheckCountStatus keeps UseCount's buttons within bounds and updates the label. Confirm
 * sends the use request for the player's role, and any reply closes the panel.
 */
using System;
using System.Text;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UseItemUIHandle : MonoBehaviour
{
    /// <summary>
    /// The most that one request may use.
    /// </summary>
    private static readonly int MaxUseCount = 15;

    public long ItemID;
    public Transform panel;

    private int ItemCount;

    private int UseCount;

    private dfControl _minusControl;
    private dfControl _plusControl;

    private int tag;

    public static void Create(long id)
    {
        dfGUIManager a = dfGUIManager.ActiveManagers.LastOrDefault();
        dfControl _panel = a.AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/ItemList/BasicPanel/UseItemPanel")as GameObject);
        UseItemUIHandle handler = _panel.AddComponent<UseItemUIHandle>();
        handler.ItemID = id;
        handler.panel = _panel.gameObject.transform;
    }

    private void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    private void Start()
    {
        ItemCount = GameData.itemList[ItemID].Count;
        // Starts at the owned count, capped at 15: 40 owned gives 15, and 3 owned gives 3.
        UseCount = Math.Min(ItemCount, MaxUseCount);
        MsgHandler.RegistRequestFun(eMsgRequestType.REQUEST_USE_ITEM, RecvUseItemResult);

        dfRichTextLabel tip2 = panel.Find("Bkg/Bkg2/Tip2").GetComponent<dfRichTextLabel>();
        StringBuilder strBuilder = new StringBuilder();
        tip2.Text = strBuilder.AppendFormat(StrDict.GetStr("chuancai3"), ItemCount).ToString();
        dfSprite icon = panel.Find("Bkg/Bkg2/IconBkg/Sprite").GetComponent<dfSprite>();
        CommonUtil.SetIcon(icon, (int)eOBJECT_TYPE.EOBJECT_TYPE_ITEM, GameData.itemList[ItemID].typeID);

        panel.Find("Bkg/Close").GetComponent<dfControl>().Click += OnClose;
        dfControl ensure = panel.Find("Bkg/Ensure").GetComponent<dfButton>();
        ensure.Click += EnsureEventHandler;

        _minusControl = panel.Find("Bkg/Bkg2/InputBkg/Minus").GetComponent<dfControl>();
        // Each button's tag is its step: −1 for minus, +1 for plus.
        _minusControl.Tag = -1;
        _minusControl.MouseDown += ChangeCountEventHandler;
        _minusControl.MouseUp += StopPress;

        _plusControl = panel.Find("Bkg/Bkg2/InputBkg/Plus").GetComponent<dfControl>();
        _plusControl.Tag = 1;
        _plusControl.MouseDown += ChangeCountEventHandler;
        _plusControl.MouseUp += StopPress;

        CheckCountStatus();
    }

    private void ChangeCountEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Stored in a field because Pressed is started by name with no argument.
        tag = (int)control.Tag;
        StartCoroutine("Pressed");
    }

    private void StopPress(dfControl control, dfMouseEventArgs mouseEvent)
    {
        tag = (int)control.Tag;
        StopCoroutine("Pressed");
    }

    IEnumerator Pressed()
    {
        // The first step happens on press. For example, holding plus for 0.35 s from 5 steps
        // through 6, 7, 8 and 9; the loop ends only when stopped.
        do
        {
            UseCount += tag;
            CheckCountStatus();
            yield return new WaitForSeconds(0.1f);
        } while (true);
    }

    private void EnsureEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Dictionary<string, object> RequestUseItem = new Dictionary<string, object> {
            {"item_id",ItemID},
            {"item_count",UseCount},
            {"des_id",GameData.roleProperty.ID},
            {"extra_data",string.Empty}
        }; 

        Network.SendCommonMsg(eMsgEventID.EREQUEST_USE_ITEM, RequestUseItem);
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }

    private void CheckCountStatus()
    {
        // Keeps UseCount between 1 and min(ItemCount, 15). A held button stops repeating as soon
        // as it reaches either bound.
        if (UseCount <= 1)
        {
            _minusControl.Disable();
            _minusControl.IsGray = true;
            StopCoroutine("Pressed");
        }
        else
        {
            _minusControl.Enable();
            _minusControl.IsGray = false;
        }

        if (UseCount >= ItemCount || UseCount >= MaxUseCount)
        {
            _plusControl.Disable();
            _plusControl.IsGray = true;
            StopCoroutine("Pressed");
        }
        else
        {
            _plusControl.Enable();
            _plusControl.IsGray = false;
        }
        // The label is updated on every change, including the first call from Start.
        panel.Find("Bkg/Bkg2/InputBkg/Input/Count").GetComponent<dfLabel>().Text = UseCount.ToString();
    }

    private void RecvUseItemResult(Dictionary<string, object> msg)
    {
        // Any reply, success or not, closes the picker and stops the wait indicator.
        UnityEngine.Object.Destroy(gameObject);
        WaitUIHandle.Stop();
    }

    void OnDestroy()
    {

        // Looks the controls up again to remove the handlers that Start added.
        panel.Find("Bkg/Close").GetComponent<dfControl>().Click -= OnClose;
        dfControl ensure = panel.Find("Bkg/Ensure").GetComponent<dfButton>();
        ensure.Click -= EnsureEventHandler;

        _minusControl.MouseDown -= ChangeCountEventHandler;
        _minusControl.MouseUp -= StopPress;

        _plusControl.MouseDown -= ChangeCountEventHandler;
        _plusControl.MouseUp -= StopPress;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.REQUEST_USE_ITEM, RecvUseItemResult);
    }
}
