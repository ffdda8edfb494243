/*
 * Shows one equipment suit: its name, its four member slots and its set bonus tiers. Create
 * instantiates the panel prefab under a parent and stores the suit id, the suit config and the
 * owned equipment. Start later reads these to fill the slots, using HasEquip to count which
 * members are owned. That count decides which bonus tiers ShowSuitAttr colors as active.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class EquipDetailUIHandler : MonoBehaviour
{
    public JObject SuitConfig;

    public int SuitID;

    // 套装装备列表
    public Dictionary<int, ItemProperty> EquipList;

    public static EquipDetailUIHandler Create(GameObject root, Dictionary<int, ItemProperty> EquipList, int SuitID, JObject SuitConfig)
    {
        GameObject instance = GameObject.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/EquipUI/EquipDetailPanel")) as GameObject;

        instance.transform.parent = root.transform;

        // Unity calls Start only after AddComponent returns, so the three fields set below are in
        // place before Start reads them.
        EquipDetailUIHandler detailUIHandler = instance.AddComponent<EquipDetailUIHandler>();

		detailUIHandler.SuitID = SuitID;

		detailUIHandler.EquipList = EquipList;

		detailUIHandler.SuitConfig = SuitConfig;

        return detailUIHandler;
    }

    // 判断是否拥有当前套装装备
    public bool HasEquip(int TypeID)
    {
        if (EquipList == null)
        {
            return false;
        }

        // This is a linear scan over the owned items by type id. An empty dictionary gives false,
        // as does a null one above.
        foreach (ItemProperty ip in EquipList.Values)
        {
            if (ip.typeID == TypeID)
                return true;
        }

        return false;
    }

    void Start ()
    {
        dfLabel SuitNameLabel = gameObject.transform.Find("suitname").GetComponent<dfLabel>();

        SuitNameLabel.Text = StrDict.GetStr("EQUIP_SUIT_NAME_" + SuitID);

        // 拥有装备计数
        int EquipCount = 0;

        JArray SuitEquipList = (JArray)SuitConfig["equip_list"];

        // equip_list must have at least four entries, one for each of slot0 to slot3. Each entry
        // is a string holding an integer type id.
        for (int i=0; i<4; ++i)
        {
            
            int TypeID = int.Parse((string)SuitEquipList[i]);

            dfSprite EquipIcon = gameObject.transform.Find("slot"+i).GetComponent<dfSprite>();

            CommonUtil.SetIcon(EquipIcon, ItemType.EQUIP, TypeID, false);

            dfLabel EquipName = EquipIcon.transform.Find("name").GetComponent<dfLabel>();

            EquipName.Text = CommonUtil.GetObjectName(ItemType.EQUIP, TypeID);

            // 如果已经装备则显示为彩色
            if (HasEquip(TypeID))
            {
                EquipCount++;
                EquipIcon.IsGray = false;
            }
            else
            {
                EquipIcon.IsGray = true;
            }
        }
        // 显示套装效果加成属性
        int MaxSuitEffectNum = 4;
        // Tiers 2 to 4 read effect_list[1] to effect_list[3], so entry 0 is never shown. A tier is
        // active once the owned count reaches its number: with 3 owned pieces, suit_2 and suit_3
        // are active and suit_4 is not.
        for (int i=2; i<=MaxSuitEffectNum; ++i)
        {
            JArray SuitAttr = (JArray)SuitConfig["effect_list"][i - 1];

            dfPanel AttrPanel = gameObject.transform.Find("suit_attr/suit_" + i).GetComponent<dfPanel>();

            bool active = EquipCount >= i;

            ShowSuitAttr(AttrPanel, SuitAttr, active);
        }        
    }

    void ShowSuitAttr(dfPanel AttrPanel, JArray AttrList, bool IsActive)
    {
        if (IsActive)
        {
            AttrPanel.transform.Find("name").GetComponent<dfLabel>().Color = new Color32(255, 252, 202, 255);
        }
        else
        {
            AttrPanel.transform.Find("name").GetComponent<dfLabel>().Color = new Color32(255, 255, 255, 255);
        }

        // Each bonus fills the label attr{i}, so the panel needs as many attr labels as the list
        // has entries. Labels past the end of the list are not touched and keep their earlier
        // visibility.
        for (int i = 0; i < AttrList.Count; ++i)
        {
            JObject obj = AttrList[i] as JObject;

            int id = int.Parse((string)obj["effect_field"]);

            string AttrName = StrDict.GetPropertyName((int)PropertyClassify.SuitAttr, id);

            dfLabel AttrLabel = AttrPanel.transform.Find("attr"+i).GetComponent<dfLabel>();

            AttrLabel.Text = CommonUtil.Strcat("{0}+{1}", AttrName, (string)obj["effect_value"]);

            if (IsActive)
            {
                AttrLabel.Color = new Color32(122, 255, 122, 255);
            }
            else
            {
                AttrLabel.Color = new Color32(255, 255, 255, 255);
            }
            AttrLabel.IsVisible = true;
        }

    }
}
