/*
 * Opens a popup for a mystery merchant: when the role's trader flag is set and its count is zero,
 * it requests the merchant's goods, and the reply builds the popup on the stored root panel. The
 * popup shows up to three goods from the reply as icons, first taking object types 4 and 10, then
 * 5 and 17. Tapping an icon shows item info. The go-to button opens the activity list on the QIREN
 * tab and closes the popup, while the close button only destroys it.
 */
using UnityEngine;
using System.Collections.Generic;


public class MysteriousBuisnessmanGoTO : MonoBehaviour {
    /// <summary>
    /// Static so the static ReceiveMsg reply handler can reach the root set in Create;
    /// GoToBtn_Click reuses it.
    /// </summary>
    public static dfControl rootPanel;
    public dfButton CloseBtn;
    public dfButton GoToBtn;

    /// <summary>
    /// Cleared when the go-to button is used.
    /// </summary>
    public static bool IsOpen = false;

    public Dictionary<string, object> msgData;

    public static void Create(dfControl root){
        if (OpenState()) {
		WaitUIHandle.Start(20, "wait_server_tip_default");
            rootPanel = root;
            var msgData = new Dictionary<string, object>() {
            {"request", 0},
            {"order", 0}
        };
            // Registered just before sending so the reply is caught; ReceiveMsg unregisters it, so
            // each Create handles one reply.
            MsgHandler.RegistRequestFun(eMsgRequestType.RequestType_MysteryBoxInfo, ReceiveMsg);
            Network.SendCommonMsg(eMsgEventID.eMysterialMerchantGainMsg, msgData);
        }
    }

    public static void ReceiveMsg(Dictionary<string,object> msg){
        WaitUIHandle.Stop(false);
		Print.P(msg);
        dfControl panel = rootPanel.AddPrefabWithPosition("UIPanel/HuoDong/MysteriousBusinessMan/BusinessmanGoTo", new UnityEngine.Vector3(0, 0, 0));
        MysteriousBuisnessmanGoTO handle = panel.AddComponent<MysteriousBuisnessmanGoTO>();
        // Unity calls Start later, so msgData is already set when Start reads it.
        handle.msgData = msg;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.RequestType_MysteryBoxInfo, ReceiveMsg);
    }

    // Use this for initialization
    void Start () {
        CloseBtn = this.gameObject.FindCtl("MainPanel/CloseBtn") as dfButton;
        GoToBtn = this.gameObject.FindCtl("MainPanel/GoToBtn") as dfButton;
		CloseBtn.Click += CloseBtn_Click;
		GoToBtn.Click += GoToBtn_Click;
        // Expects plus_data.goods_list with entries keyed "1" onward, each holding a base
        // dictionary with the item fields.
        Dictionary<string,object> data = msgData["plus_data"] as Dictionary<string,object>;
        Dictionary<string,object> goodsList = data["goods_list"] as Dictionary<string,object>;
        int index = 1;
        // The first pass fills HeroIcon1 to HeroIcon3 in goods order with object types 4 or 10,
        // stopping once index reaches 4.
        for (int i = 1; i <= 6; i++)
        {
            if (index > 3)
            {
                break;
            }
            Dictionary<string,object> dataTmp = goodsList[i.ToString()] as Dictionary<string,object>;

            Dictionary<string, object> eatchData = dataTmp["base"] as Dictionary<string, object>;
            if (eatchData["object_type"].ToInt() == 4 || eatchData ["object_type"].ToInt() == 10) {
                dfSprite heroIcon = gameObject.FindCtl (string.Format ("MainPanel/HeroIcon{0}", index)) as dfSprite;
				CommonUtil.SetIcon (heroIcon, eatchData ["object_type"].ToInt(), eatchData ["attach_type"].ToInt());
                heroIcon.Click += HeroIcon_Click;
                heroIcon.Tag = eatchData;
                dfSprite segment = heroIcon.Find("fragment") as dfSprite;
                // Fragment mark for types 10 or 17; in this pass only type 10 can reach it.
                if (eatchData ["object_type"].ToInt() == 10 || eatchData["object_type"].ToInt() == 17)
                {
                    segment.SetVisible(true);
                }
                else
                {
                    segment.SetVisible(false);
                }
                index++;
            }
        }

        // The second pass tops up any remaining slots with types 5 or 17; for example, if only
        // goods 2 is type 4, it takes HeroIcon1, and the first two type 5 or 17 goods take
        // HeroIcon2 and HeroIcon3. Slots still unfilled keep the prefab's look.
        if (index <= 3) {
            for (int i = 1; i <= 6; i++) {
                if (index > 3) {
                    break;
                }
                Dictionary<string,object> dataTmp = goodsList [i.ToString ()] as Dictionary<string,object>;

                Dictionary<string, object> eatchData = dataTmp ["base"] as Dictionary<string, object>;
                if (eatchData ["object_type"].ToInt() == 5 || eatchData ["object_type"].ToInt() == 17) {
                    dfSprite heroIcon = gameObject.FindCtl (string.Format ("MainPanel/HeroIcon{0}", index)) as dfSprite;
                    CommonUtil.SetIcon (heroIcon, eatchData ["object_type"].ToInt(), eatchData ["attach_type"].ToInt());
                    heroIcon.Click += HeroIcon_Click;
                    heroIcon.Tag = eatchData;
                    dfSprite segment = heroIcon.Find ("fragment") as dfSprite;
                    if (eatchData ["object_type"].ToInt() == 10 || eatchData ["object_type"].ToInt() == 17) {
                        segment.SetVisible (true);
                    } else {
                        segment.SetVisible (false);
                    }
                    index++;
                }
            }
        }
	}

    private void HeroIcon_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag holds the base dictionary set in Start.
        Dictionary<string,object> data = control.Tag as Dictionary<string,object>;
        CommonUtil.ShowInfo(data ["object_type"].ToInt(), data ["attach_type"].ToInt());
    }

    void OnDestroy(){
        CloseBtn.Click -= CloseBtn_Click;
        GoToBtn.Click -= GoToBtn_Click;
    }

    private void GoToBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        HuoDongListUI.Create (rootPanel, HuoDongType.QIREN);
        IsOpen = false;
        Object.Destroy (this.gameObject);
    }

    private void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Gate for Create: for example, flag 1 with count 0 opens the popup, while flag 1 with count 2
    /// does not.
    /// </summary>
    public static bool OpenState(){
        int flag = GameData.roleProperty.MysticalTraderFlag;
        int count = GameData.roleProperty.MysticalTraderCount;
        if (flag != 0 && count == 0)
        {
            return true;
        }
        return false;
    }
}
