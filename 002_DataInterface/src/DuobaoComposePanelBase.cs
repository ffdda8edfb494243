/*
 * Shows the compose result popup. Create adds the prefab at (310, 154), brings it to the front,
 * parents the baopao effect under it and attaches this component; its Init fills the debris name
 * and icon as object type 5 and hooks the background click. Clicking bkg closes the popup, passes
 * the composed typeId to the view's AfterCompose and advances tutorial step 78.
 */
using UnityEngine;


public class DuobaoComposePanelBase : MonoBehaviour {

    public dfControl HechengResultPanel;
    private dfLabel CloseHecheng;
    private dfLabel HechengDebrisName;
    private dfSprite HechngDebrisIcon;
    private dfControl Bkg;

    public int typeId;

    public static void Create(dfControl mainPanel, int typeId)
    {
        dfControl HechengResultPanel = mainPanel.AddPrefabWithPosition(CommonUtil.UIPANEL_PATH + "DuoBaoUI/New/hecheng_result", new Vector3(310, 154, 0));
        HechengResultPanel.BringToFront();

        GameObject effectParent = CommonUtil.GetGo(CommonUtil.EFFECT_PATH + "_UIEffects/baopao");
        CommonUtil.GoAddChild(HechengResultPanel.gameObject,effectParent);
        effectParent.SetLocalPosition(new Vector3(0, 0, 0));

        DuobaoComposePanelBase go = HechengResultPanel.gameObject.AddComponent("DuobaoComposePanelBase") as DuobaoComposePanelBase;
        go.HechengResultPanel = HechengResultPanel;
        go.typeId = typeId;

        go.Init();
    }

    private void Init()
    {
        CloseHecheng = HechengResultPanel.Find("close_hecheng") as dfLabel;
        HechengDebrisName = HechengResultPanel.Find("debris_name") as dfLabel;
        HechngDebrisIcon = HechengResultPanel.Find("hecheng_icon") as dfSprite;

        Bkg = HechengResultPanel.Find("bkg");

        HechengDebrisName.Text = CommonUtil.GetObjectName(5, typeId);
        CommonUtil.SetIcon(HechngDebrisIcon, 5, typeId, false);

        Bkg.Click += OnClose;
    }

    void OnDestroy()
    {
        Bkg.Click -= OnClose;
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Unity defers Destroy to the end of the frame, so the two calls after it still run.
        Destroy(this.gameObject);
        DuobaoViewBase.viewBase.AfterCompose(typeId);
        Tutorial.GetInstance().ProcessTutorial(78);
    }
}
