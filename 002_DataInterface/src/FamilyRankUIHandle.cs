/*
 * Opens a family ranking popup. Create adds the FamilyRank prefab under the root panel and
 * attaches this component. Start turns off camera rotation on FamilyHomeUI, wires the close
 * button, builds the first ten rows with the ranking flag set, and loads more at scroll end.
 * OnDestroy turns rotation back on, so FamilyHomeUI.Instance must exist for this panel's whole
 * life.
 */
using UnityEngine;

class FamilyRankUIHandle : MonoBehaviour
{
   public dfControl RootPanel;
   public dfControl MainPanel;

    public dfButton CloseButton;
    public dfScrollPanel ScrollPanel;

    public static FamilyRankUIHandle Instance;
    //加载的数据计数器
    public  int CurCountIndex;
    //每次加载数量
    public  readonly int LoadCountPre = 10;

    public static FamilyRankUIHandle Create(dfControl rootPanel)
    {
        dfControl mianPanel = rootPanel.AddPrefab("UIPanel/Family/Home/FamilyRank");
        FamilyRankUIHandle familyRank = mianPanel.AddComponent<FamilyRankUIHandle>();

        familyRank.MainPanel = mianPanel;
        familyRank.RootPanel = rootPanel;

        Instance = familyRank;

        return familyRank;
    }

    // Use this for initialization
    public void Start()
    {
        FamilyHomeUI.Instance.SetCameraAnimation(false);
        FindControls();
        CloseButton.Click += OnClose;
        CurCountIndex = 0;

        LoadMore();
        ScrollPanel.RegisterScrollEndHandler(LoadMore);
    }

    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
        Instance = null;
        FamilyHomeUI.Instance.SetCameraAnimation(true);
    }

    /// <summary>
    /// Uses the same paging as the join list: ten more rows per call, clamped to the list count,
    /// and the rows are not recorded anywhere.
    /// </summary>
    private void LoadMore(dfControl control = null)
    {
        int LoadCount = LoadCountPre + CurCountIndex;
        if (LoadCount > FamilyInfoData.Instance.FamilyList.Count)
        {
            LoadCount = FamilyInfoData.Instance.FamilyList.Count; 
        }

        for (int i = CurCountIndex; i < LoadCount; i++)
        {
            OneFamilyInfoUIHandle oneFamilyInfo = OneFamilyInfoUIHandle.Create(ScrollPanel, FamilyInfoData.Instance.FamilyList[i], i + 1, true);
        }
        CurCountIndex = LoadCount;
    }
    private void OnClose(dfControl control,dfMouseEventArgs mouseEvent)
    {
        // Destroying the prefab object triggers OnDestroy, which restores camera rotation.
        GameObject.Destroy(this.gameObject);
    }

    // Find UI Controls.
    public void FindControls()
    {
        CloseButton = MainPanel.Find("CloseButton") as dfButton;
        ScrollPanel = MainPanel.Find("ScrollPanel") as dfScrollPanel;
    }
}
