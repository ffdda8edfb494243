/*
 * Shows a choose-one panel for a selectable bag item, built from that item type's entry in the
 * "select_bag_inclusion" config. Init fills HeroCell1 onward with each entry's name, quality, icon
 * and category, and wires the clicks. Clicking an icon opens its details; clicking a card's back
 * records the card's "order" and moves the highlight. Confirm sends a use-item request with that
 * order as extra_data, and any server reply destroys the panel. OnDestroy unhooks every handler
 * Init added.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;

public class SelectHero : MonoBehaviour
{

    dfControl selectPanel;
    dfControl light;
    dfControl confirm;
    dfControl close;

    int offset;
    int itemCount;
    /// <summary>
    /// -1 means nothing is selected yet, and Confirm refuses to send.
    /// </summary>
    int selectedOrder = -1;

    class heroSlot
    {
        public dfControl icon;
        public dfControl back;
        public int typeID;
        public int objectType;
    }

    /// <summary>
    /// Only the first itemCount entries are filled; OnDestroy walks exactly those.
    /// </summary>
    heroSlot[] slotList = new heroSlot[8];

    /// <summary>
    /// Quality 1–4 maps to index 0–3, so quality 1 uses "jia".
    /// </summary>
    readonly string[] qualityToSprite = { "jia", "yi", "bing", "ding" };

    long useItemID;
    int useItemType;
    JArray heroList;

    void Init(long itemID,int itemType)
    {
        useItemID = itemID;
        useItemType = itemType;

        selectPanel = gameObject.GetComponent<dfControl>();
        light = selectPanel.Find("light");
        confirm = selectPanel.Find("ButtonOK");
        close = selectPanel.Find("ButtonClose");


        JObject selectHeroConfig =  JSONConfigManager.GetConfigData("select_bag_inclusion");
        // The config is keyed by item type as a string, and its "inclusion" array lists the
        // choices.
        heroList = selectHeroConfig[useItemType.ToString()]["inclusion"] as JArray;

        for (int i = 0; i < heroList.Count; i++)
        {
            heroSlot _slot = new heroSlot();
            _slot.typeID = Convert.ToInt32(heroList[i]["attach_type"]);
            _slot.objectType = Convert.ToInt32(heroList[i]["object_type"]);

            dfControl _cell = selectPanel.Find("HeroCell" + (i + 1).ToString());
            dfLabel _name = _cell.Find("HeroNameLabel") as dfLabel;
            dfSprite _quality = _cell.Find("QualitySprite") as dfSprite;
            dfSprite _type = _cell.Find("type") as dfSprite;
            _slot.icon = _cell.Find("HeroIcon") as dfSprite;
            _slot.back = _cell.Find("back") as dfSprite;


            int _itemQuality = 0;
            // Heroes and NPCs take their quality from the cortege config and show a "lineup_"
            // category sprite; other objects use the item config and hide the type sprite.
            if (_slot.objectType == (int)eATTACH_OBJECT.EATTACH_OBJECT_HERO || _slot.objectType == (int)eATTACH_OBJECT.EATTACH_OBJECT_FAREST_TOP_NPC)
            {
                CortegeConfig config = CortegeProperty.GetCortegeConfig(_slot.typeID);
                _itemQuality = config.quality;
                _type.SpriteName = "lineup_" + config.category.ToString();
            }
            else
            {
                ItemConfig config = ItemProperty.GetItemConfig(_slot.typeID);
                _itemQuality = config.quality;
                _type.IsVisible = false;
            }
    
            _name.Text =  CommonUtil.GetObjectName(_slot.objectType,_slot.typeID);
            _name.SetQualityColor(_itemQuality);
            _quality.SpriteName = qualityToSprite[_itemQuality - 1];
            CommonUtil.SetIcon(_slot.icon as dfSprite, _slot.objectType, _slot.typeID);
            // The icon's tag carries the slot for ShowInfo; the back's tag carries the config
            // "order" for Select.
            _slot.icon.Tag = _slot;
            _slot.icon.Click += ShowInfo;
            _slot.back.Tag = Convert.ToInt32(heroList[i]["order"]);
            _slot.back.Click += Select;
            _cell.IsVisible = true;

            slotList[i] = _slot;
            itemCount += 1;
        }

        // More than four cards enlarge the panel and set offset to 94, which raises the first-row
        // highlight.
        if (itemCount > 4)
        {
            selectPanel.Find("SlotPanel").Size = new Vector2(770, 410);
            selectPanel.Find("ComposePanelBG").Size = new Vector2(829, 616);
            offset = 94;
        }

        confirm.Click += Confirm;
        close.Click += Close;

        MsgHandler.RegistRequestFun(eMsgRequestType.REQUEST_USE_ITEM, RecvUseItemResult);
    }

    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        heroSlot clickedSlot = (heroSlot)control.Tag;
        CommonUtil.ShowInfo(clickedSlot.objectType, clickedSlot.typeID);
    }

    public void Select(dfControl control, dfMouseEventArgs mouseEvent)
    {
        selectedOrder = (int)control.Tag;
        // Works out the highlight position from the order. For example, order 2 gives x = 76 + 372
        // = 448 and y = 244 − offset, while order 6 gives x = 448 and y = 342.
        if (selectedOrder <= 4)
        {
            light.RelativePosition = new Vector2(76 + 186 * selectedOrder, 244 - offset);
        }
        else
        {
            light.RelativePosition = new Vector2(76 + 186 * (selectedOrder - 4), 342);
        }
    }

    public void Confirm(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (selectedOrder == -1)
        {
            CommonUtil.DisplayHint("select_hero_fisrt");
            return;
        }

        // Uses exactly one item, with des_id 0; the chosen order travels as a string in
        // extra_data.
        Dictionary<string, object> useItemRequest = new Dictionary<string, object>
        {
            {"item_id",useItemID},
            {"item_count",1},
            {"des_id",(int)0},
            {"extra_data",selectedOrder.ToString()}
        };
        Network.SendCommonMsg(eMsgEventID.EREQUEST_USE_ITEM, useItemRequest);
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    private void RecvUseItemResult(Dictionary<string, object> msg)
    {
        // Any reply closes the panel and its wait indicator, whether or not the use succeeded.
        UnityEngine.Object.Destroy(gameObject);
        WaitUIHandle.Stop();
    }

    private void OnDestroy()
    {
        for (int i = 0; i < itemCount; i++)
        {
            slotList[i].icon.Click -= ShowInfo;
            slotList[i].back.Click -= Select;
        }
        confirm.Click -= Confirm;
        close.Click -= Close;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.REQUEST_USE_ITEM, RecvUseItemResult);
    }

    public static void Create(long id,int typeID)
    {
        // Builds the panel from its prefab and starts it with the item's ID and type.
        dfControl _control = CommonUtil.GetDfControl("UIPanel/ItemList/SelectHero/SelectHero");
        GameObject _panel = _control.gameObject;
   
        SelectHero _script = _panel.AddComponent<SelectHero>();
        _script.Init(id, typeID);
    }
}
