/*
 * Builds the first-charge gift panel from the "first_charge_gift" config: three selectable mount
 * items from cortege_list, then one item for each entry in prize. Start wires the buttons and item
 * clicks and registers RecvGetFirstPrize with MsgHandler, and OnDestroy removes these through
 * UnRegister. The main button either opens the charge screen or, once a mount is picked, sends
 * that choice to the server and shows a wait tip. A reply with response_type 0 shows the chosen
 * mount and every config prize, then destroys the panel. Create instantiates the prefab and
 * attaches this component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class FirstChargeUI : MonoBehaviour {
    public dfControl RootPanel { get; set; }
    /// <summary>
    /// 1-based index of the chosen mount. The default 0 means nothing is selected, and
    /// clickEventHandler checks for 0 before sending.
    /// </summary>
    private int selectID;
    private JArray cortegeList;
    private JArray prizeConfig;
    private dfButton _button;
    private dfButton _closeButton;
    /// <summary>
    /// Indices 0 to 2 hold the mount sprites and later indices hold the prize sprites, so
    /// refreshSelected can loop over the first three only.
    /// </summary>
    private List<dfSprite> _itemList = new List<dfSprite>();
    void Start() {
        JObject firstCharge = JSONConfigManager.GetConfigData("first_charge_gift");
        cortegeList = firstCharge["cortege_list"] as JArray;
        prizeConfig = firstCharge["prize"] as JArray;
         _button = transform.Find("ContentPanel/Content/Button").GetComponent<dfButton>();
         // The label depends on the gift flag. Values other than 0 or 1 keep the prefab's own
         // text.
         if (GameData.roleProperty.FirstChargeGiftFlag == 0)
         {
             _button.Text = "huodong_button2";
         }
         else if (GameData.roleProperty.FirstChargeGiftFlag == 1)
         {
             _button.Text = "huodong_button4";
         }
         _button.Click += clickEventHandler;

         _closeButton = transform.Find("ContentPanel/Close").GetComponent<dfButton>();
         _closeButton.Click += clickCloseEventHandler;

         // Expects cortege_list to have at least three entries and the prefab to have Item1 to
         // Item3. Their tags are 1 to 3 so they match selectID directly, leaving 0 free for
         // "none".
         for (int i = 0; i < 3; i++)
         {
             dfSprite item_sp = transform.Find("ContentPanel/Content/ItemPanel/Item" + (i + 1)).GetComponent<dfSprite>();
             _itemList.Add(item_sp);
             item_sp.Tag = i + 1;
             item_sp.Click += selectItemEventHandler;
             dfLabel name_l = item_sp.Find("Count") as dfLabel;
             string name = CommonUtil.GetObjectName((int)eDaoJuType.zuoqi, (int)cortegeList[i]);
             name_l.Text = new StringBuilder().AppendFormat("{0}X{1}", name, 1).ToString();
             CommonUtil.SetIcon(item_sp, (int)eDaoJuType.zuoqi, (int)cortegeList[i], false);
         }
         Debug.Log("_itemList.count = " + _itemList.Count);
         // Prize slots start at Item4. Each tag is the 0-based index into prizeConfig that
         // clickItemEventHandler reads back.
         for (int i = 0; i < prizeConfig.Count; i++)
         {
             dfSprite item_sp = transform.Find("ContentPanel/Content/ItemPanel/Item" + (i + 4)).GetComponent<dfSprite>();
             _itemList.Add(item_sp);
             item_sp.Tag = i;
             item_sp.Click += clickItemEventHandler;
             dfLabel name_l = item_sp.Find("Count") as dfLabel;
             string name = CommonUtil.GetObjectName((int)prizeConfig[i]["object_type"], (int)prizeConfig[i]["attach_type"]);
             name_l.Text = new StringBuilder().AppendFormat("{0}X{1}", name, (int)prizeConfig[i]["attach_count"]).ToString();
             CommonUtil.SetIcon(item_sp, (int)prizeConfig[i]["object_type"], (int)prizeConfig[i]["attach_type"], false);
         }

         // Must be registered before any reply can arrive. UnRegister removes it when the panel is
         // destroyed.
         MsgHandler.RegistRequestFun((eMsgRequestType.eRecvFirstChargeGift), RecvGetFirstPrize);
    }
    private void clickCloseEventHandler(dfControl control, dfMouseEventArgs mouseEvent) {
        GameObject.Destroy(this.gameObject);
    }
    private void clickItemEventHandler(dfControl control, dfMouseEventArgs mouseEvent) {
        int tag = (int)control.Tag;
        CommonUtil.ShowInfo((int)prizeConfig[tag]["object_type"], (int)prizeConfig[tag]["attach_type"]);
    }
    private void selectItemEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int tag = (int)control.Tag;
        // The first click on a mount selects it and a second click shows its info. For example,
        // clicking Item2 sets selectID to 2, and clicking it again shows cortegeList[1].
        if (selectID == tag)
        {
            CommonUtil.ShowInfo((int)eDaoJuType.zuoqi, (int)cortegeList[selectID - 1]);
        }
        else {
            selectID = tag;
            refreshSelected();
        }
    }

    private void refreshSelected() {
        for (int i = 0; i < 3; ++i)
        {
            dfSprite sp = _itemList[i];
            if (i + 1 == selectID)
            {
                // The effect is added only once per sprite and later found by its clone name.
                // After that, selections only toggle its visibility.
                if (sp.Find("UIEffect_Jia(Clone)") == null)
                {
                    Debug.Log("------" + 1);
                    dfControl temp_anim = sp.AddPrefab("_UIEffectAnim/UIEffect_Jia");
                    temp_anim.IsInteractive = false;
                    // Sizes the effect to 101% of the sprite, so an 80x80 sprite gets an 80.8x80.8
                    // effect. The zero offset pins it to the sprite's origin.
                    temp_anim.Size = new Vector2(sp.Size.x / 100 * 101, sp.Size.y / 100 * 101);
                    temp_anim.RelativePosition = new Vector2(-sp.Size.x / 100 * 0, -sp.Size.y / 100 * 0);
                    temp_anim.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                    temp_anim.IsVisible = true;
                    Debug.Log("------" + 2);
                }
                sp.Find("UIEffect_Jia(Clone)").IsVisible = true; 
            }
            else
            {
                if (sp.Find("UIEffect_Jia(Clone)") != null) { 
                    sp.Find("UIEffect_Jia(Clone)").IsVisible = false;                
                }
            }
        }
    }
    private void clickEventHandler(dfControl control, dfMouseEventArgs mouseEvent) {
        // Flag 0 opens the charge UI with 0 and closes this panel. Flag 1 claims the gift for the
        // selected mount.
        if (GameData.roleProperty.FirstChargeGiftFlag == 0)
        {
            ChargeUIHandle.Create(this.RootPanel, 0);
            GameObject.Destroy(this.gameObject);
        }
        else if (GameData.roleProperty.FirstChargeGiftFlag == 1) {
            if (selectID != 0)
            {
                Dictionary<string, object> msg = new Dictionary<string, object>
                {
                    { "flag", selectID},
                };
                // The message carries only the 1-based selectID under "flag". RecvGetFirstPrize
                // stops the wait tip started next.
                Network.SendCommonMsg((eMsgEventID.eRecvFirstChargeGift), msg);
                WaitUIHandle.Start(20, "wait_server_tip_default");
            }
            else {
                CommonUtil.DisplayHint(StrDict.GetStr("first_charge_select"));
             }
        }
    }
    private void RecvGetFirstPrize(Dictionary<string, object> msg) { 
       // The wait tip is stopped for every reply. Only response_type 0 shows prizes and closes the
       // panel; any other value leaves it open.
       WaitUIHandle.Stop(false);
       int response_type = Convert.ToInt32(msg["response_type"]);
       if (response_type == 0)
       {
           List<PrizeTable> prizeList = new List<PrizeTable>();
           PrizeTable mountPrize = new PrizeTable();
           mountPrize.attachCount = 1;
           // The shown rewards are rebuilt from the local selection and config, not read from the
           // reply message.
           mountPrize.attachType = (int)cortegeList[selectID-1];
           mountPrize.objectType = (int)eDaoJuType.zuoqi;
           prizeList.Add(mountPrize);
           for (int i = 0; i < prizeConfig.Count; i++) {
               PrizeTable configPrize = new PrizeTable();
               configPrize.attachCount = (int)prizeConfig[i]["attach_count"];
               configPrize.attachType = (int)prizeConfig[i]["attach_type"];
               configPrize.objectType = (int)prizeConfig[i]["object_type"];
               prizeList.Add(configPrize);
           }
           CommonUtil.DisplayPrize(RootPanel.gameObject, prizeList, string.Empty);

           GameObject.Destroy(this.gameObject);
       }
    }
    private void UnRegister() {
        _button.Click -= clickEventHandler;
        for (int i = 0; i < _itemList.Count; ++i)
        {
            _itemList[i].Click -= clickItemEventHandler;
        }
        MsgHandler.UnRegistRequestFun((eMsgRequestType.eRecvFirstChargeGift), RecvGetFirstPrize);
        _closeButton.Click -= clickCloseEventHandler;
    }
    /// <summary>
    /// Every path that destroys the panel (close, charge, reward) ends here, so handlers and the
    /// message registration are dropped in one place.
    /// </summary>
    void OnDestroy() {
        UnRegister();
    }
    /// <summary>
    /// RootPanel is set right after AddComponent and before Start runs, so the later charge and
    /// prize calls can use it.
    /// </summary>
    public static void Create(dfControl root) {
        dfControl control = root.AddPrefabConcentric("UIPanel/HuoDong/FirstCharge/FirstCharge");
        FirstChargeUI ui = control.AddComponent<FirstChargeUI>();
        ui.RootPanel = root;
    }
}
