/*
 * Turns a reply's token_prize section into a flat list of item ids, and can open a panel with one
 * card per item. GetNewChuanCai parses the reply and raises HasCai. ShowNewChuanCai, called
 * afterwards, spawns the panel and attaches this component, whose Start lays the cards out from
 * the static prizeList and then clears it. Clicking the panel destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class GetChuanCai : MonoBehaviour
{
    public dfControl GetCaiPanel { get; set; }
    /// <summary>
    /// Shared between GetNewChuanCai and Start, with one entry per unit of each prize.
    /// </summary>
    public static  List<int>  prizeList;
    public static bool HasCai = false;

    public static void GetNewChuanCai(Dictionary<string, object> msg)
    {
        // Reset first, so a reply without prizes leaves nothing pending.
        HasCai = false;
        if (msg.ContainsKey("token_prize"))
        {
            var objPrize = msg["token_prize"];
            var dictPrize = objPrize as Dictionary<string, object>;
            if (dictPrize != null && dictPrize.Count > 0)
            {
                List<int> pzList = new List<int>();
                foreach (var prizeEntry in dictPrize)
                {
                    // For example, {"7": 2, "9": 1} expands to [7, 7, 9].
                    var prizeCount = Convert.ToInt32(prizeEntry.Value);
                    var attachType = Convert.ToInt32(prizeEntry.Key);
                    for (int i = 0; i < prizeCount; i++)
                    {
                        pzList.Add(attachType);
                    }
                }
                prizeList = pzList;
                HasCai = true;
            }
        }
    }
    public static void ShowNewChuanCai()
    {
        if (HasCai)
        {
            var control = CommonUtil.GetDfControl("UIPanel/ChuanCai/ChuanCai");
            var comp = control.gameObject.AddComponent<GetChuanCai>();
            comp.GetCaiPanel = control;
            // Cleared so the panel is opened once per parsed reply.
            HasCai = false;
        }
    }

    private void Start()
    {
        GetCaiPanel.Click += ClosePanel;

        var lightItem = (GetCaiPanel.Find("Center") as dfControl).GetComponent<dfControl>();
        // Cards are 400 apart and centred on the Center control. For example, a centre x of 640
        // with 3 prizes gives 640 - 800 / 2 = 240, so the cards land at -10, 390 and 790 after the
        // 250 half-width offset.
        var caiWidth = 400;
        var caiItemWidth = 500;
        var startPosX = (int)(lightItem.RelativePosition.x + lightItem.Width / 2);
        var caiTotalWidth = caiWidth * (prizeList.Count - 1);
        var startPosX2 = startPosX - caiTotalWidth / 2;

        for (int i = 0; i < prizeList.Count; i++)
        {
            var itemTypeId = prizeList[i];
            var prize = GetCaiPanel.AddPrefab("UIPanel/ChuanCai/GetCai");
            var prepos = prize.RelativePosition;
            prize.RelativePosition = new Vector3(startPosX2 + i * caiWidth - caiItemWidth / 2 , prepos.y, prepos.z);
            var nameCom = prize.Find("Name") as dfLabel;
            nameCom.Text = CommonUtil.GetObjectName(5, itemTypeId);
            // Quality values 1 to 3 tint the name; other values keep the prefab's colour.
            int quatily = ItemProperty.GetItemConfig(itemTypeId).quality;
            switch (quatily)
            {
                case 1:
                    nameCom.Color = new Color32(255, 31, 131, 255);
                    break;
                case 2:
                    nameCom.Color = new Color32(255, 237, 98, 255);
                    break;
                case 3:
                    nameCom.Color = new Color32(98, 224, 255, 255);
                    break;
                default:
                    break;
            }
            var iconCom = prize.Find("Icon") as dfSprite;
            CommonUtil.SetIcon(iconCom, 5, itemTypeId);
        }
        // Cleared after the cards are built, so the static list does not carry over to the next
        // panel.
        prizeList.Clear();
    }

    private void ClosePanel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Destroys the whole panel; OnDestroy then detaches the click handler.
        GameObject.Destroy(GetCaiPanel.gameObject);
    }


    void UnRegister()
    {
        GetCaiPanel.Click -= ClosePanel;
    }

    void OnDestroy()
    {
        UnRegister();
    }



}
