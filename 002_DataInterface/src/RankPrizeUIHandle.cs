/*
 * Shows a ranking reward panel under a root control and keeps one shared instance of it. The first
 * Create builds the panel from a prefab, attaches this component and caches its child panels;
 * later calls reuse it, replace the prize array and redraw. A non-null array fills numbered icon
 * and count slots, and null shows a not-ranked tip instead. OnDestroy clears the instance, so the
 * next Create builds a new panel.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

class RankPrizeUIHandle : MonoBehaviour
{
    public static RankPrizeUIHandle instance = null;

    public static void Create(dfControl root,JArray prizeList,Vector3 v3)
    {
        // The position argument only takes effect here; if the instance already exists it is
        // ignored and the panel stays where it was built.
        if (instance == null)
        {
            dfControl rankPrize = root.AddPrefabWithPosition("UIPanel/CommonPanel/RankPrice",v3);
            instance = rankPrize.gameObject.AddComponent<RankPrizeUIHandle>();
            instance.RankPrize = rankPrize;
            instance.InitPanel();
        }

        instance.prizeList = prizeList;
        instance.InitPrize();
     
    }

    public void InitPanel()
    {
        NotTopTip = RankPrize.Find("Not_Top_Tip");
        PriceIconPanel1 = RankPrize.Find("PriceIconPanel1");
        PriceIconPanel2 = RankPrize.Find("PriceIconPanel2");
        PriceIconPanel3 = RankPrize.Find("PriceIconPanel3");
    }

    void OnDestroy()
    {
        instance = null;
    }
    JArray prizeList;
    dfControl RankPrize;
    dfControl NotTopTip;

    dfControl PriceIconPanel1;
    dfControl PriceIconPanel2;
    dfControl PriceIconPanel3;

    public void InitPrize()
    {

        if (prizeList != null)
        {

            NotTopTip.IsVisible = false;
            PriceIconPanel1.IsVisible = true;
            PriceIconPanel2.IsVisible = true;
            PriceIconPanel3.IsVisible = true;

            // Entry i fills the controls named PriceIcon{i+1} and Price{i+1}, so entry 0 goes to
            // PriceIcon1 and Price1; each entry must have object_type, attach_type and
            // attach_count.
            for (int i = 0; i < prizeList.Count; ++i)
            {

                dfSprite PriceIcon = RankPrize.Find(string.Format("PriceIcon{0}", i + 1)) as dfSprite;
                dfLabel Price = RankPrize.Find(string.Format("Price{0}", i + 1)) as dfLabel;

                CommonUtil.SetIcon(
                 PriceIcon,
                 Convert.ToInt32(prizeList[i]["object_type"]),
                 Convert.ToInt32(prizeList[i]["attach_type"]),
                 false);

                Price.Text = prizeList[i]["attach_count"].ToString();

            }

        }
        else
        {
            NotTopTip.IsVisible = true;
            PriceIconPanel1.IsVisible = false;
            PriceIconPanel2.IsVisible = false;
            PriceIconPanel3.IsVisible = false;
        }
    }
}
