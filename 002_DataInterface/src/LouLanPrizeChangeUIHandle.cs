/*
 * Lets the player swap which item fills the LouLan prize cortege: Create adds the PrizeChange
 * prefab, and Init fills three slots from prizeCortegeDict and marks the current one with a splash
 * effect. Clicking another slot sends its number to LouLanUIHandle and closes the panel, and
 * OnDestroy unhooks the handlers that Init attached.
 */
using UnityEngine;
using System.Collections.Generic;

class LouLanPrizeChangeUIHandle : MonoBehaviour
{
    public dfControl CloseBtn;
    public dfControl UI_effect;
    public static void Create(GameObject root, int prizeIndex, Dictionary<int, int> prizeCortegeDict)
    {
        dfControl parentCtl = root.GetComponent<dfControl>();
        dfControl prefabObj = parentCtl.AddPrefabConcentric("UIPanel/LouLan/PrizeChange");
        LouLanPrizeChangeUIHandle script = prefabObj.gameObject.AddComponent<LouLanPrizeChangeUIHandle>();
        script.Init(prizeIndex, prizeCortegeDict);
    }

    private void Start()
    {
    }

    private void Init(int prizeIndex, Dictionary<int, int> prizeCortegeDict)
    {
        CloseBtn = transform.Find("Close").GetComponent<dfControl>();
        CloseBtn.Click += Close;


        // prizeCortegeDict must hold keys 1, 2 and 3; the slot equal to prizeIndex is highlighted
        // and not clickable, while the other slots carry their number in Tag for ChangeClick.
        for (int i = 1; i <= 3; i++)
        {
            var itemIcon = transform.Find(string.Format("Icon{0}", i)).GetComponent<dfSprite>();
            var desLbl = transform.Find(string.Format("Des{0}", i)).GetComponent<dfLabel>();
            CommonUtil.SetIcon(itemIcon, (int)eAttachType.item, prizeCortegeDict[i]);
            desLbl.SetText(CommonUtil.GetObjectName((int)eAttachType.item, prizeCortegeDict[i]));

            if (i == prizeIndex)
            {
                CreateEffect(itemIcon);
            }
            else
            {
                itemIcon.Tag = i;
                itemIcon.Click += ChangeClick;
            }
        }
    }

    void Close(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }
    void OnDestroy()
    {
        CloseBtn.Click -= Close;

        for (int i = 1; i <= 3; i++)
        {
            var itemIcon = transform.Find(string.Format("Icon{0}", i)).GetComponent<dfSprite>();
            itemIcon.Click -= ChangeClick;
        }
    }

    void ChangeClick(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        int index = (int)ctl.Tag;
        LouLanUIHandle.SendMsg(eMsgEventID.eMsg_UI_LouLanModifyPrizePrizeCortege, 0, null, 0, index);
        Close(null, null);
    }

    void CreateEffect(dfControl ctl)
    {
        if (UI_effect != null)
        {
            Destroy(UI_effect.gameObject);
        }
        UI_effect = ctl.AddPrefab("Effect/_UIEffects/UI_btn_splash");
        UI_effect.SetSize(246, 180);
        UI_effect.SetRelativePosition(-73, -41);
    }
}
