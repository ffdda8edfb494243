/*
 * Runs the equipment compose panel for one blueprint item type. It reads the blueprint's
 * equip_compose_formula entry and shows blueprint, material and output with owned counts. It sends
 * SEND_EQUIP_COMPOSE only through an enabled button. Create adds the prefab and this component on
 * it. Start finds the children and wires their clicks to OnClickEventHandle, which dispatches on
 * each control's Tag. Show registers the reply handler. A successful reply plays an effect; after
 * a delay, or on a click that skips it, the prize shows and the counts refresh. The available and
 * isBreakEffect flags coordinate requests, timed coroutines and the skip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class EquipmentComposeUIHandle : MonoBehaviour
{
    public dfLabel ComposeTipLabel;
    public dfButton ComposeButton;
    public dfButton ComposeButtonClose;
    public dfSprite DrawingIcon;
    public int DrawingItemTypeId;
    public dfLabel DrawingText;
    public dfSprite MaterialIcon;
    public dfLabel MaterialText;
    public dfSprite OutputIcon;
    public dfLabel OutputText;
    public dfLabel TipText;
    public dfLabel SilverText;
    public dfLabel CountText;
    public dfLabel CountText1;
    public dfControl ComposePanel;
    /// <summary>
    /// Show fills these four from the formula. UpdateUI, the icon clicks and ShowPrize read the
    /// cached values.
    /// </summary>
    private int MaterialItemTypeId;
    private int OutputItemTypeId;
    private int CostSilver;
    private int CostMaterial;
    public GameObject UIEquipment4;
    /// <summary>
    /// The skip click sets this, and the delayed coroutines check it so that a skip is not followed
    /// by a second ShowPrize. Each success resets it to false.
    /// </summary>
    private bool isBreakEffect = false;
    /// <summary>
    /// Starts true, so the first compose click can send.
    /// </summary>
    private bool available = true;

    /// <summary>
    /// Runs the same three checks as UpdateUI without needing an instance. typeId is the blueprint
    /// type and must have a formula entry.
    /// </summary>
    public static bool CheckCanCompose(int typeId)
    {
        JObject configData = JSONConfigManager.GetConfigData("equip_compose_formula");
        JObject formula = configData[typeId.ToString()] as JObject;
        int materialTypeId = (int) formula["material_item"];
        int materialNeeded = (int) formula["cost_material"];
        int silverNeeded = (int) formula["cost_silver"];
        int itemCountByType = GameData.GetItemCountByType(typeId);
        int materialCount = GameData.GetItemCountByType(materialTypeId);
        int silverCoin = GameData.roleProperty.SilverCoin;
        // One blueprint is always enough. For example, holding 4 of 5 needed materials fails even
        // with enough silver.
        bool hasBlueprint = (itemCountByType >= 1) == true;
        bool hasMaterial = (materialCount >= materialNeeded) == true;
        bool hasSilver = (silverCoin >= silverNeeded) == true;
        return (hasBlueprint && hasMaterial && hasSilver);
    }

    public static EquipmentComposeUIHandle Create(dfControl _rootPanel, int _drawingItemTypeId)
    {
        // The component goes on the prefab's own GameObject, so destroying that object in OnClose
        // removes this handler too. ComposePanel must be set here, before Start calls
        // FindControls.
        dfControl control = _rootPanel.AddPrefabWithPosition("UIPanel/ItemList/ComposePanel/EquipComposePanel", new Vector3(0f, 0f, 0f));
        EquipmentComposeUIHandle handle = control.gameObject.AddComponent<EquipmentComposeUIHandle>();
        handle.ComposePanel = control;
        handle.DrawingItemTypeId = _drawingItemTypeId;
        return handle;
    }

    private void Show()
    {
        JObject configData = JSONConfigManager.GetConfigData("equip_compose_formula");
        JObject formula = configData[this.DrawingItemTypeId.ToString()] as JObject;
        // The formula is read once here; later refreshes use these fields rather than the config.
        this.MaterialItemTypeId = (int) formula["material_item"];
        this.OutputItemTypeId = (int) formula["output_item"];
        this.CostSilver = (int) formula["cost_silver"];
        this.CostMaterial = (int) formula["cost_material"];
        this.ShowItemIcon(this.DrawingIcon, this.DrawingItemTypeId);
        this.ShowItemIcon(this.MaterialIcon, this.MaterialItemTypeId);
        this.ShowItemIcon(this.OutputIcon, this.OutputItemTypeId);
        // The output icon stays gray until WaitForSetGrayFalse runs after a successful compose.
        this.OutputIcon.IsGray = true;
        this.ShowItemName(this.DrawingText, this.DrawingItemTypeId);
        this.ShowItemName(this.MaterialText, this.MaterialItemTypeId);
        this.ShowItemName(this.OutputText, this.OutputItemTypeId);
        // These tags are the only thing OnClickEventHandle uses to tell the shared-handler
        // controls apart.
        this.DrawingIcon.Tag = CanClickArray.DrawingIcon;
        this.MaterialIcon.Tag = CanClickArray.MaterialIcon;
        this.OutputIcon.Tag = CanClickArray.OutputIcon;
        this.ComposeButton.Tag = CanClickArray.ComposeButton;
        this.ComposeButtonClose.Tag = CanClickArray.ComposeButtonClose;
        // Registered here and removed in OnDestroy.
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_EQUIP_COMPOSE, new MsgHandler.MsgEventHandler(this.RecvCompose));
        this.UpdateUI();
    }

    private void UpdateUI()
    {
        // Owned counts are re-read on each call; Show and ShowPrize both call this.
        int itemCountByType = GameData.GetItemCountByType(this.DrawingItemTypeId);
        int materialCount = GameData.GetItemCountByType(this.MaterialItemTypeId);
        int silverCoin = GameData.roleProperty.SilverCoin;
        bool hasBlueprint = (itemCountByType >= 1) == true;
        bool hasMaterial = (materialCount >= this.CostMaterial) == true;
        bool hasSilver = (silverCoin >= this.CostSilver) == true;
        // The blueprint need is fixed at one, so holding none shows "0/1".
        string blueprintCountText = CommonUtil.Strcat("{0}/{1}", itemCountByType, 1);
        string materialCountText = CommonUtil.Strcat("{0}/{1}", materialCount, this.CostMaterial);
        string costSilverText = this.CostSilver.ToString();
        this.CountText1.Text = blueprintCountText;
        this.CountText.Text = materialCountText;
        // Reads cost/owned, e.g. "500/320" when 320 silver is held.
        this.SilverText.Text = CommonUtil.Strcat("{0}/{1}", costSilverText, GameData.roleProperty.SilverCoin);
        this.GOrR(hasBlueprint, this.CountText1);
        this.GOrR(hasMaterial, this.CountText);
        // Only a shortfall sets the silver color; with enough silver the label keeps whatever
        // color it already had.
        if (!hasSilver)
        {
            this.SilverText.SetColorRed();
        }
        // The button starts disabled and the tip red on each refresh; only the final branch
        // enables the button and turns the tip green.
        this.ComposeButton.IsGray = true;
        this.ComposeButton.IsEnabled = false;
        this.TipText.SetColorRed();
        // A missing blueprint or material is checked before silver, so a player short of both sees
        // compose_less_material.
        if (!hasBlueprint || !hasMaterial)
        {
            this.ComposeTipLabel.BackgroundSprite = "equiped";
            this.TipText.Text = StrDict.GetStr("compose_less_material");
        }
        else if (!hasSilver)
        {
            this.ComposeTipLabel.BackgroundSprite = "equiped";
            this.TipText.Text = StrDict.GetStr("compose_less_silver");
        }
        else
        {
            this.TipText.Text = StrDict.GetStr("compose_enough_material");
            this.TipText.SetColorGreen();
            this.ComposeButton.IsGray = false;
            this.ComposeButton.IsEnabled = true;
            this.ComposeTipLabel.BackgroundSprite = string.Empty;
        }
    }

    private void GOrR(bool result, dfLabel label)
    {
        if (result)
        {
            label.SetColorGreen();
        }
        else
        {
            label.SetColorRed();
        }
    }

    private void OnClickCompose()
    {
        // Cleared when a success arrives and set again in ShowPrize, so no new request is sent
        // while the result animation plays.
        if (this.available)
        {
            WaitUIHandle.Start(20, "wait_server_tip_default");
            Dictionary<string, object> dataObj = new Dictionary<string, object> {
                { "drawing_item", this.DrawingItemTypeId }
            };
            Network.SendCommonMsg(eMsgEventID.SEND_EQUIP_COMPOSE, dataObj);
        }
    }

    /// <summary>
    /// Started 1.8 s after a success; if the skip click came first, the icon is left as it is.
    /// </summary>
    private IEnumerator WaitForSetGrayFalse(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (!this.isBreakEffect)
        {
            this.OutputIcon.IsGray = false;
        }
    }

    /// <summary>
    /// Unhooks the panel click so later background clicks stop reaching the dispatcher, then shows
    /// the prize. This does nothing if the skip already showed it.
    /// </summary>
    private IEnumerator WaitForUpdate(float waitTime, GameObject UIEquipment4, int OutputItemTypeId)
    {
        yield return new WaitForSeconds(waitTime);
        if (!this.isBreakEffect)
        {
            this.ComposePanel.Click -= new MouseEventHandler(this.OnClickEventHandle);
            this.ShowPrize(OutputItemTypeId);
        }
    }

    /// <summary>
    /// Ends the result phase: it re-allows requests and unhooks the panel click. It then displays
    /// one unit of the output with objectType 5, the type value also passed to SetIcon and
    /// ShowInfo. Finally it removes the effect and refreshes the counts.
    /// </summary>
    private void ShowPrize(int OutputItemTypeId)
    {
        this.available = true;
        this.ComposePanel.Click -= new MouseEventHandler(this.OnClickEventHandle);
        List<PrizeTable> prizes = new List<PrizeTable>();
        PrizeTable prize = new PrizeTable {
            attachType = OutputItemTypeId,
            attachCount = 1,
            objectType = 5
        };
        prizes.Add(prize);
        CommonUtil.DisplayPrize(this.ComposePanel.gameObject, prizes, "get_equip");
        UnityEngine.Object.Destroy(this.UIEquipment4);
        this.UpdateUI();
    }

    private void RecvCompose(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        Debug.Log("recv_compose_result");
        // response_type arrives as a string and is parsed. A non-zero value leaves the panel
        // unchanged.
        if (int.Parse(msg["response_type"] as string) == 0)
        {
            // Blocks new requests only after a success; a failed response leaves the button usable.
            this.available = false;
            this.isBreakEffect = false;
            // While the animation plays, a click on the panel itself carries the BrakEffect tag
            // and acts as the skip.
            this.ComposePanel.Tag = CanClickArray.BrakEffect;
            this.ComposePanel.Click += new MouseEventHandler(this.OnClickEventHandle);
            CommonUtil.DisplayHint(StrDict.GetStr("compose_success"));
            this.UIEquipment4 = CommonUtil.GetGo("Effect/_UIEffects/UI_Equipment_4");
            CommonUtil.GoAddChild(this.ComposePanel.gameObject, this.UIEquipment4);
            this.UIEquipment4.transform.localPosition = new Vector3(0.009273767f, 0.02216613f, 0f);
            // Both coroutines run on ComposePanel; the icon turns colored at 1.8 s, before the
            // prize appears at 2.5 s.
            this.ComposePanel.StartCoroutine(this.WaitForSetGrayFalse(1.8f));
            this.ComposePanel.StartCoroutine(this.WaitForUpdate(2.5f, this.UIEquipment4, this.OutputItemTypeId));
        }
    }

    /// <summary>
    /// The panel's GameObject also hosts this component, so OnDestroy follows and unregisters the
    /// reply handler.
    /// </summary>
    private void OnClose()
    {
        if (this.ComposePanel != null)
        {
            UnityEngine.Object.Destroy(this.ComposePanel.gameObject);
        }
    }

    private void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_EQUIP_COMPOSE, new MsgHandler.MsgEventHandler(this.RecvCompose));
    }

    private void ShowItemIcon(dfSprite _iconSprite, int _typeId)
    {
        CommonUtil.SetIcon(_iconSprite, 5, _typeId, false);
    }

    /// <summary>
    /// The name is colored by the quality in the item's config.
    /// </summary>
    private void ShowItemName(dfLabel _iconLabel, int _typeId)
    {
        int quality = ItemProperty.GetItemConfig(_typeId).quality;
        _iconLabel.Text = CommonUtil.GetObjectName(5, _typeId);
        _iconLabel.SetQualityColor(quality);
    }

    /// <summary>
    /// Tags are set in Show for the icons and buttons and in RecvCompose for the panel; an
    /// unexpected tag only logs an error.
    /// </summary>
    public void OnClickEventHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch (((CanClickArray) control.Tag))
        {
            case (CanClickArray.ComposeButton):
                this.OnClickCompose();
                break;

            case (CanClickArray.ComposeButtonClose):
                this.OnClose();
                break;

            case (CanClickArray.DrawingIcon):
                CommonUtil.ShowInfo(5, this.DrawingItemTypeId);
                break;

            case (CanClickArray.MaterialIcon):
                CommonUtil.ShowInfo(5, this.MaterialItemTypeId);
                break;

            case (CanClickArray.OutputIcon):
                CommonUtil.ShowInfo(5, this.OutputItemTypeId);
                break;

            // The flag is set before ShowPrize so that the pending coroutines do nothing when
            // their delays end.
            case (CanClickArray.BrakEffect):
                this.isBreakEffect = true;
                this.ShowPrize(this.OutputItemTypeId);
                break;

            default:
                Debug.LogError("unknown case OnClickEventHandle ");
                break;
        }
    }

    /// <summary>
    /// FindControls must run first, because the handlers attach to the controls it finds. Show runs
    /// last and fills them.
    /// </summary>
    private void Start()
    {
        this.FindControls();
        this.DrawingIcon.Click += new MouseEventHandler(this.OnClickEventHandle);
        this.MaterialIcon.Click += new MouseEventHandler(this.OnClickEventHandle);
        this.OutputIcon.Click += new MouseEventHandler(this.OnClickEventHandle);
        this.ComposeButton.Click += new MouseEventHandler(this.OnClickEventHandle);
        this.ComposeButtonClose.Click += new MouseEventHandler(this.OnClickEventHandle);
        this.Show();
    }

    /// <summary>
    /// Detaches the five click handlers that Start attached, using the same delegate targets.
    /// </summary>
    private void Ondestry()
    {
        this.DrawingIcon.Click -= new MouseEventHandler(this.OnClickEventHandle);
        this.MaterialIcon.Click -= new MouseEventHandler(this.OnClickEventHandle);
        this.OutputIcon.Click -= new MouseEventHandler(this.OnClickEventHandle);
        this.ComposeButton.Click -= new MouseEventHandler(this.OnClickEventHandle);
        this.ComposeButtonClose.Click -= new MouseEventHandler(this.OnClickEventHandle);
    }

    /// <summary>
    /// Each lookup uses as, so a missing child or one of another type leaves the field null.
    /// </summary>
    private void FindControls()
    {
        this.DrawingIcon = this.ComposePanel.Find("ComposeDrawingIcon") as dfSprite;
        this.MaterialIcon = this.ComposePanel.Find("ComposeMaterialIcon") as dfSprite;
        this.OutputIcon = this.ComposePanel.Find("ComposeOutputIcon") as dfSprite;
        this.DrawingText = this.ComposePanel.Find("ComposeDrawingText") as dfLabel;
        this.MaterialText = this.ComposePanel.Find("ComposeMaterialText") as dfLabel;
        this.OutputText = this.ComposePanel.Find("ComposeOutputText") as dfLabel;
        this.TipText = this.ComposePanel.Find("ComposeTipText") as dfLabel;
        this.SilverText = this.ComposePanel.Find("ComposeSilverText") as dfLabel;
        this.CountText = this.ComposePanel.Find("ComposeCountText") as dfLabel;
        this.CountText1 = this.ComposePanel.Find("ComposeCountText1") as dfLabel;
        this.ComposeButton = this.ComposePanel.Find("ComposeButtonOK") as dfButton;
        this.ComposeButtonClose = this.ComposePanel.Find("ComposeButtonClose") as dfButton;
        this.ComposeTipLabel = this.ComposePanel.Find("ComposeTipLabel") as dfLabel;
    }

    /// <summary>
    /// Tag values for OnClickEventHandle; BrakEffect is carried by ComposePanel only during the
    /// result animation.
    /// </summary>
    private enum CanClickArray
    {
        ComposeButton,
        ComposeButtonClose,
        DrawingIcon,
        MaterialIcon,
        OutputIcon,
        BrakEffect
    }
}
