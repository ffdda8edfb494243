/*
 * Shows a preview of the clan boss reward boxes for the current difficulty in a scroll panel.
 * Create adds the prefab, attaches the handler and publishes it through the static Instance, which
 * OnDestroy clears. Start looks up the controls, wires the close button and calls Refresh.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

class PreviewListUIHandle : MonoBehaviour
{
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfButton CloseButton;
    public dfScrollPanel ScrollPanel;
    public JArray curPrizeList = null;
    public static PreviewListUIHandle Instance;
    public static PreviewListUIHandle Create(dfControl rootPanel)
    {
        dfControl panel = rootPanel.AddPrefab("UIPanel/Family/Boss/familypreview");
        PreviewListUIHandle handle = panel.AddComponent<PreviewListUIHandle>();
        handle.MainPanel = panel;
        handle.RootPanel = rootPanel;
        Instance = handle;
        return handle;

    }
    public void Start()
    {
        FindControls();
        CloseButton.Click += OnClose;
        Refresh();

    }

    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
        Instance = null;
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }

    public void Refresh()
    {
        JArray bossPrizeConfigConfig = JSONConfigManager.GetArrayConfigData("clan_boss_prize_config");
        // Difficulty is 1-based, so difficulty 1 reads element 0 of clan_boss_prize_config. Each
        // entry contributes only the first object of its prize array to the box created for it.
        curPrizeList = bossPrizeConfigConfig[FamilyInfoData.Instance.BossData.CurDifficultType - 1] as JArray;
        for (int i = 0; i < curPrizeList.Count; i++)
        {
            JObject prize = curPrizeList[i]["prize"][0] as JObject;
            OneBoxPreviewUIHandle.Create(RootPanel, ScrollPanel, prize);
            
        }
    }

    public void FindControls()
    {
        CloseButton = MainPanel.Find("CloseButton") as dfButton;
        ScrollPanel = MainPanel.Find("ScrollPanel") as dfScrollPanel;
    }
}
