/*
 * Shows one recommended lineup's bonds and its helper heroes; it is opened from a lineup card with
 * that lineup's config entry. Create fills cortege_list and help_list from the entry and calls
 * InitData and InitPanel straight away. InitData keeps, for each lineup hero, the bonds from
 * FateInfo.AllFateConfig whose members all appear in the lineup or helper list. InitPanel fills
 * the helper slots, with click actions that depend on ownership, and writes one rich-text block
 * per hero listing those bonds, each colored by whether the player owns every member.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using Newtonsoft.Json.Linq;

partial class TuiJianBaGuaUIHandlecs : MonoBehaviour
{
    JArray cortege_list;
    JArray help_list;
    /// <summary>
    /// Maps a hero id to the bonds InitData kept for it; heroes without any such bond have no key.
    /// </summary>
    Dictionary<int, List<FateInfo>> partyFateDic = new Dictionary<int, List<FateInfo>>();
    public dfScrollPanel FateDetailList;

    List<dfControl> cortageBind = null;
    List<dfControl> sourceBind = null;

    /// <summary>
    /// InitData and InitPanel run here, so both lists are set first; the JData entry needs
    /// "cortege_list" and "help_list" arrays.
    /// </summary>
    public static void Create(dfControl root, JObject JData)
    {
        dfControl panel = root.AddPrefabWithPosition("UIPanel/PartyTuiJian/TuiJianBaGua", new Vector3(0f, 0f, 0f));

        TuiJianBaGuaUIHandlecs baguaUIHandle = panel.AddComponent<TuiJianBaGuaUIHandlecs>();
        baguaUIHandle.cortege_list = JData["cortege_list"] as JArray;
        baguaUIHandle.help_list = JData["help_list"] as JArray;
        baguaUIHandle.InitData();
        baguaUIHandle.InitPanel();
    }
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Removes the close handler and every icon handler added by InitPanel and InitBaGua.
    /// </summary>
    private void OnDestroy()
    {
        gameObject.FindCtl("Close").Click -= Close;

        foreach (dfControl control in cortageBind)
        {
            control.Click -= ShowInfo;
        }
        foreach(dfControl control in sourceBind)
        {
            control.Click -= OnClickSource;
        }
    }

    /// <summary>
    /// A bond counts for the lineup only when every member id is in cortege_list or help_list, and
    /// an empty list never counts. Example: lineup [3, 5] with helper [7] accepts [3, 7] and
    /// rejects [3, 9].
    /// </summary>
    bool IsPartyFate(List<int> ObjectList)
    {
        if (ObjectList.Count == 0)
        {
            return false;
        }

        foreach (int objectId in ObjectList)
        {
            if (IsJarryContain(cortege_list, objectId) == false && IsJarryContain(help_list, objectId) == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Linear scan that converts each token to int before comparing.
    /// </summary>
    bool IsJarryContain(JArray Jlist, int id)
    {
        for (int i = 0; i < Jlist.Count; i++)
        {
            if (Convert.ToInt32(Jlist[i]) == id)
                return true;
        }
        return false;
    }
    /// <summary>
    /// For each hero of the recommended lineup, keeps the bonds whose members are all in the lineup
    /// or its helpers (IsPartyFate); heroes with none are left out.
    /// </summary>
    void InitData()
    {
        // Clearing first keeps repeated calls from stacking bonds.
        partyFateDic.Clear();
        for (int i = 0; i < cortege_list.Count; i++)
        {
            int id = Convert.ToInt32(cortege_list[i]);
            List<FateInfo> fates = new List<FateInfo>();
            // Every lineup id needs an entry in FateInfo.AllFateConfig, which
            // PartyTuiJianUIHandle.Start loads.
            foreach (FateInfo fate in FateInfo.AllFateConfig[id])
            {
                if (IsPartyFate(fate.ObjectList))
                {
                    fates.Add(fate);
                }
            }
            if (fates.Count > 0)
            {
                partyFateDic[id] = fates;
            }
        }
    }

    public void InitPanel()
    {
        gameObject.FindCtl("Close").Click += Close;
        FateDetailList = gameObject.FindCtl("FateDetailList") as dfScrollPanel;
        InitBaGua();
        RefreshAllFateDetail();
    }

    /// <summary>
    /// Fills SlotList/slot1 onward from help_list only, so the prefab needs one slot per helper.
    /// </summary>
    public void InitBaGua()
    {
        cortageBind = new List<dfControl>();
        sourceBind = new List<dfControl>();
        for (int i = 0; i < help_list.Count; i++)
        {
            int id = Convert.ToInt32(help_list[i]);
            dfSprite cortegeIcon = gameObject.FindCtl(string.Format(@"SlotList/slot{0}", i + 1)) as dfSprite;
            dfLabel cortegeLabel = cortegeIcon.Find(@"name") as dfLabel;
            dfSprite iconsprite = cortegeIcon.Find(@"HeroIcon") as dfSprite;
            dfSprite locksprite = cortegeIcon.Find(@"lock") as dfSprite;
            cortegeIcon.SetVisible(true);
            cortegeLabel.SetVisible(true);
            iconsprite.SetVisible(true);
            // The lock is hidden on every filled slot. For unowned heroes only the inner hero icon
            // and the name are grayed, and a click opens the source panel instead of hero info.
            locksprite.SetVisible(false);
            CommonUtil.SetIcon(iconsprite, (int)PropertyType.CORTEGE, id, false);
            cortegeLabel.Text = CommonUtil.GetObjectName((int)PropertyType.CORTEGE, id);

            if (GameData.GetCortegeCountByType(id) == 0)
            {
                iconsprite.IsGray = true;
                cortegeLabel.IsGray = true;
                cortegeIcon.Click += OnClickSource;
                sourceBind.Add(cortegeIcon);
            }
            else
            {
                iconsprite.IsGray = false;
                cortegeLabel.IsGray = false;
                cortegeIcon.Click += ShowInfo;
                cortageBind.Add(cortegeIcon);
            }
            // Tag holds the id that both click handlers read.
            cortegeIcon.Tag = id;
        }
    }
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo((int)PropertyType.CORTEGE, (int)control.Tag);
    }
    private void OnClickSource(dfControl control, dfMouseEventArgs mouseEvent)
    {
        HeroSourceUIHandler.Create(gameObject, (int)control.Tag);
    }

    /// <summary>
    /// Rebuilds the bond list with one FateDetail block per hero in partyFateDic, its bonds joined
    /// inside a single div.
    /// </summary>
    void RefreshAllFateDetail()
    {
        FateDetailList.RemoveAllControl();

        foreach (KeyValuePair<int, List<FateInfo>> kvp in partyFateDic)
        {
            dfControl curFateDetail = FateDetailList.AddPrefab(@"UIPanel/LineupView/FateDetail");
            dfLabel HeroName = curFateDetail.Find("HeroName") as dfLabel;
            HeroName.Text = CommonUtil.GetObjectName((int)PropertyType.CORTEGE, Convert.ToInt32(kvp.Key));

            StringBuilder sb = new StringBuilder();
            sb.Append("<div>");
            foreach (FateInfo onefate in kvp.Value)
            {
                // Active here means the player owns every member of the bond, not merely that the
                // bond fits the lineup.
                sb.Append(GetOneFateDesc(onefate, IsFateActive(onefate.ObjectList)));
            }
            sb.Append("</div>");
            dfRichTextLabel content = curFateDetail.Find("content") as dfRichTextLabel;
            content.Text = sb.ToString();

            // Layout is adjusted in a coroutine after a short delay rather than right away.
            StartCoroutine(SetPosition(curFateDetail));
        }
        
    }

    /// <summary>
    /// After 0.06 seconds the block is sized to its content height plus 90, and the split line is
    /// placed 2 below the content. Example: content of height 100 at y 76 gives a block height of
    /// 190 and a split at y 178.
    /// </summary>
    IEnumerator SetPosition(dfControl prefab)
    {
        yield return new WaitForSeconds(0.06f);
        prefab.Height = prefab.Find("content").Height + 90;
        prefab.Find("content").SetRelativePosition(new Vector3(12, 76, 0));
        prefab.Find("split").SetRelativePosition(new Vector3(6, prefab.Find("content").Height + 78, 0));
    }

    /// <summary>
    /// Builds one bond's rich text: the localized FATE_NAME_&lt;index&gt;, a colon, the member
    /// names joined by ", " inside fatedesc1 for hero bonds or fatedesc2 for other types, then one
    /// fateeffect line per effect entry. When active, effect values are green and the whole text
    /// uses the lighter color; otherwise it uses the darker one.
    /// </summary>
    public static string GetOneFateDesc(FateInfo fateinfo, bool IsActive)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(StrDict.GetStr("FATE_NAME_" + fateinfo.FateIndex));
        sb.Append(": ");

        //object desc
        StringBuilder objectsb = new StringBuilder();
        for (int i = 0; i < fateinfo.ObjectList.Count; i++)
        {
            if (i > 0)
            {
                objectsb.Append(", ");
            }

            string objectname = CommonUtil.GetObjectName(fateinfo.ObjectType, fateinfo.ObjectList[i]);
            objectsb.Append(objectname);
        }

        if (fateinfo.ObjectType == (int)PropertyType.CORTEGE)
        {
            sb.Append(string.Format(StrDict.GetStr("fatedesc1"), objectsb.ToString()));
        }
        else
        {
            sb.Append(string.Format(StrDict.GetStr("fatedesc2"), objectsb.ToString()));
        }

        foreach (KeyValuePair<int, int> kvp in fateinfo.EffectList)
        {
            string name = StrDict.GetPropertyName((int)PropertyType.CORTEGE, kvp.Key);
            string value = kvp.Value.ToString();
            if (IsActive) value = string.Format("<span style=\"color:#69d911;\">{0}</span>", kvp.Value);
            sb.Append(string.Format(StrDict.GetStr("fateeffect"), name, value));
        }

        string fateDescription;
        if (IsActive) fateDescription = string.Format("<div><br><span style=\"color:#caa892;\">{0}</span></br></div>", sb.ToString());
        else fateDescription = string.Format("<div><br><span style=\"color:#815846;\">{0}</span></br></div>", sb.ToString());
        return fateDescription;
    }

    /// <summary>
    /// True only if the player owns at least one of each listed hero. An empty list returns true,
    /// though InitData never keeps bonds with empty lists.
    /// </summary>
    bool IsFateActive(List<int> CortageList)
    {
        foreach (int cid in CortageList)
        {
            if (GameData.GetCortegeCountByType(cid) == 0)
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Destroying the GameObject triggers OnDestroy, which detaches the handlers.
    /// </summary>
    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(gameObject);
    }

}
