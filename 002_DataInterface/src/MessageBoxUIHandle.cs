/*
 * Shows one modal message box with a grey backdrop on the last active dfGUIManager. The box and
 * backdrop are kept in static fields, so only one pair exists at a time. ShowMessageBox removes
 * any earlier box, creates the prefab, picks the common or consume panel, lays out one or two
 * buttons and wires their clicks to OnClickOK and OnClickCancel. Callers attach callbacks to
 * ClickOK or ClickCancel after the call. A click destroys the box and backdrop, clears both
 * delegates and then runs the callback for the clicked button only.
 */
using UnityEngine;
using System.Linq;



public class MessageBoxUIHandle : MonoBehaviour
{
    // Content styles for ShowMessageBox: the lack-of-silver box uses the common text (1).
    public enum DialogType
    {
        DialogType_SilverLack = 1,
    }

    /// <summary>
    /// Button positions relative to the box, all on one row: a lone OK at x 213 sits between the
    /// two-button Cancel (96) and OK (326).
    /// </summary>
    private static Vector3 okOnlyPos = new Vector3(213, 173,0);
    private static Vector3 cancelPos = new  Vector3(96, 173,0);
    private static Vector3 okPos = new Vector3(326,173,0);

    /// <summary>
    /// The box currently shown, or null; it is replaced by each ShowMessageBox and destroyed by a
    /// click or by OnClear.
    /// </summary>
    private static dfControl messageBoxControl;
    //灰色背景
    private static dfControl grayBackground;

    /// <summary>
    /// Callbacks for the current box. They are set to null only when a button is clicked, so
    /// handlers still attached when ShowMessageBox runs stay attached for the new box.
    /// </summary>
    public static MessageClickHandler ClickOK;
    public static MessageClickHandler ClickCancel;


    //UIStyle
    //1:单按钮
    //2:双按钮
    //
    //contentStyle 
    //1:Common
    //2:Consume
    public static dfControl ShowMessageBox(string showText,string showTitle = "tip_title",string okName ="",string cancelName = "",int UIStyle = 1 ,int contentStyle = 1,int costGold = 0,string plusTip = "",int typeID = 0)
    {
        //关闭当前显示的等待框
        WaitUIHandle.Stop(false);

        // Destroys any box and backdrop from an earlier call so the new one does not stack on top
        // of them.
        OnClear();
        //只会取当前manager
        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();

        // OnClear has just destroyed the backdrop, so this check normally passes and a fresh
        // backdrop is added before the box.
        if (!grayBackground)
        {
            GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/GreyBackGound") as GameObject;
            grayBackground = manager.AddPrefab(prefab);
        }


        //加载MessageBox
        GameObject messageBox = ResourceManager.Instance.LoadResource("UIPanel/CommonPanel/MessageBox") as GameObject;
        messageBoxControl = manager.AddPrefab(messageBox);
        messageBoxControl.SetRelativePosition(new Vector3(0,0,-2f));
        // The backdrop is added first and the box is brought to front, so the box draws above the
        // grey layer.
        messageBoxControl.BringToFront();

        var CommonPanel = messageBoxControl.Find("CommonPanel");
        var ConsumePanel = messageBoxControl.Find("ConsumePanel");

        // Exactly one panel shows for contentStyle 1 or 2; any other value hides both and skips
        // the text update below.
        CommonPanel.SetVisible(contentStyle == 1);
        ConsumePanel.SetVisible(contentStyle == 2);
        
        //加载显示的文字
        if (contentStyle == 1)
        {
            UpdateCommonText(showText, showTitle);
        }
        else if (contentStyle == 2)
        {
            UpdateConsumeText(showText, showTitle, plusTip, costGold);
        }


        //根据UI加载按钮的位置和按钮是否显示
        var buttonOK = messageBoxControl.Find("ButtonOk");
        var buttonCancel = messageBoxControl.Find("ButtonCancel");


        // For UIStyle values other than 1 or 2, both buttons keep the positions and visibility set
        // in the prefab.
        if (UIStyle == 1)
        {
            //设置好按钮位置
            buttonOK.SetRelativePosition(MessageBoxUIHandle.okOnlyPos);

            //设置按钮可见性
            buttonOK.IsVisible = true;
            buttonCancel.IsVisible = false;
        }
        else if (UIStyle == 2)
        {
            //设置好按钮位置
            buttonOK.SetRelativePosition(MessageBoxUIHandle.okPos);
            buttonCancel.SetRelativePosition(MessageBoxUIHandle.cancelPos);

            //设置按钮可见性
            buttonOK.IsVisible = true;
            buttonCancel.IsVisible = true;
        }
     

        // Both children are used as dfButton; an empty okName or cancelName leaves the label from
        // the prefab.
        dfButton button = buttonOK as dfButton;
        dfButton cancel = buttonCancel as dfButton;

        


        //MSGBOX中的按钮名称
        if (!okName.Equals(string.Empty))
        {
            button.Text = okName;
        }
        if (!cancelName.Equals(string.Empty))
        {
            cancel.Text = cancelName;
        }

        //绑定事件
        buttonOK.Click += OnClickOK;
        // Cancel is wired even when hidden in UIStyle 1. Each click handler removes both handlers
        // before destroying the instance.
        buttonCancel.Click += OnClickCancel;


        return messageBoxControl;

    }

    //金币不足提示
    public static void ShowChargeTip(string defaultTip = "goto_charge_tip",string defaultTipTitle = "less_gold_tip_title")
    {
        // Two-button box with common text. OpenCharge is added after the call, so clicking OK
        // opens the charge UI, while Cancel only closes the box.
        ShowMessageBox(defaultTip, defaultTipTitle,string.Empty,string.Empty,2,1,0,string.Empty);
        ClickOK += OpenCharge;
    }

    public static void ShowCostTip(string ShowText,string ShowTitle = "tip_title",int costGold = 0,string okName = "",string plusTip = "")
    {
        // Two-button consume layout that shows costGold. The cancel label stays as it is in the
        // prefab.
        MessageBoxUIHandle.ShowMessageBox(ShowText, ShowTitle, okName ,string.Empty, 2, 2, costGold,plusTip);
    }

    

    //打开充值界面
    public static void OpenCharge()
    {
        ChargeUIHandle.Create(null, 0f);
    }

   

   

    /// <summary>
    /// The delegate is copied and both fields are cleared before it runs. A callback that opens
    /// another box therefore starts from a torn-down state, and handlers it adds for that box are
    /// not wiped afterwards.
    /// </summary>
    protected static void OnClickOK(dfControl control, dfMouseEventArgs args)
    {
        messageBoxControl.Find("ButtonOk").Click -= OnClickOK;
        messageBoxControl.Find("ButtonCancel").Click -= OnClickCancel;

        if (messageBoxControl)
        {
            Object.DestroyImmediate(messageBoxControl.gameObject);
            messageBoxControl = null;
        }

        if (grayBackground)
        {
            Object.DestroyImmediate(grayBackground.gameObject);
            grayBackground = null;
        }

        MessageClickHandler ok = ClickOK;
        ClickOK = null;
        ClickCancel = null;
        if (ok != null)
        {
            ok();
        }
    }

    /// <summary>
    /// Same teardown as OnClickOK, but only the cancel callback runs and the OK callback is
    /// dropped.
    /// </summary>
    protected static void OnClickCancel(dfControl control, dfMouseEventArgs args)
    {
        messageBoxControl.Find("ButtonOk").Click -= OnClickOK;
        messageBoxControl.Find("ButtonCancel").Click -= OnClickCancel;

        if (messageBoxControl)
        {
            Object.DestroyImmediate(messageBoxControl.gameObject);
            messageBoxControl = null;
        }

        if (grayBackground)
        {
            Object.DestroyImmediate(grayBackground.gameObject);
            grayBackground = null;
        }

        MessageClickHandler cancelAction = ClickCancel;
        ClickOK = null;
        ClickCancel = null;
        if (cancelAction != null)
        {
            cancelAction();
        }
    }


    /// <summary>
    /// Fills the title and common text labels of the box that ShowMessageBox has just created.
    /// </summary>
    static void UpdateCommonText(string showText, string showTitle)
    {
        dfLabel showTitleLabel = messageBoxControl.Find("ShowTipTitle") as dfLabel;
        showTitleLabel.Text = showTitle;
        dfLabel showTextLabel = messageBoxControl.Find("ShowTextCommon") as dfLabel;
        showTextLabel.Text = showText;
       
    }

    /// <summary>
    /// Fills the shared title label, the right-hand text, costGold as a plain integer (50 shows
    /// "50") and a rich-text tip line.
    /// </summary>
    static void UpdateConsumeText(string showText, string showTitle, string plusTip, int costGold)
    {
        //标题
        dfLabel showTitleLabel = messageBoxControl.Find("ShowTipTitle") as dfLabel;
        showTitleLabel.Text = showTitle;
        //显示Text
        dfLabel showTextLabel = messageBoxControl.Find("ShowTextRight") as dfLabel;
        showTextLabel.Text = showText;
        //金币数量
        dfLabel showGoldCountLabel = messageBoxControl.Find("ShowGoldCount") as dfLabel;
        showGoldCountLabel.Text = costGold.ToString();
        //额外黄色字条
        dfRichTextLabel showPlusLabel = messageBoxControl.Find("ShowTextTip") as dfRichTextLabel;
        showPlusLabel.Text = plusTip;
    }


    /// <summary>
    /// Destroys the box and backdrop if present and nulls both fields; ClickOK and ClickCancel are
    /// left untouched.
    /// </summary>
    static void OnClear()
    {
        if (messageBoxControl)
        {
            Object.DestroyImmediate(messageBoxControl.gameObject);
            messageBoxControl = null;
        }

        if (grayBackground)
        {
            Object.DestroyImmediate(grayBackground.gameObject);
            grayBackground = null;
        }
    }
}
