/*
 * Shows the results of a run of battles. Create adds the result prefab under MainPanel and takes
 * the debris id from the first entry. Init then builds one slot per entry and wires the button.
 * Closing destroys the panel, shows the prize data and refreshes the shared view for the recorded
 * debris.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DuobaoLianZhanPanel : MonoBehaviour
{
    public dfControl SequalBattleResult;

    public dfButton RandomButton;
    public dfScrollPanel Scroller;
    public Dictionary<string, object> PrizeList;
    public dfControl MainPanel;
    public int DebrisTypeId;

    public static void Create(dfControl MainPanel, List<DuobaoLianzhanProperty> dataList,Dictionary<string, object> PrizeList)
    {
        dfControl go = MainPanel.AddPrefabWithPosition("UIPanel/DuoBaoUI/New/sequal_battle_result",new Vector3(320,180,0));
        DuobaoLianZhanPanel resultPanel = go.gameObject.AddComponent<DuobaoLianZhanPanel>();
        resultPanel.SequalBattleResult = go;
        resultPanel.PrizeList = PrizeList;
        resultPanel.MainPanel = MainPanel;
        // An empty dataList throws here, before any slot is built.
        resultPanel.DebrisTypeId = dataList[0].DebrisTypeId;
        resultPanel.Init(dataList);
    }

    IEnumerator SetLastScrollPositionNext(int count)
    {
        yield return new WaitForEndOfFrame();
        // After the frame ends, the list is scrolled by entry count: 10 entries give 1091, 5 give
        // 1091 - 5*149 = 346 and 3 give 48.
        Scroller.ScrollPosition = new Vector2(0,1091 - (10 - count) * 149);
    }

    private void Init(List<DuobaoLianzhanProperty> dataList)
    {
        RandomButton = SequalBattleResult.Find("Button") as dfButton;
        Scroller = SequalBattleResult.Find("Scroller") as dfScrollPanel;
        RandomButton.Text = CommonUtil.Strcat(StrDict.GetStr("lianzhan_random_times"), dataList.Count);

        for (int i = 0;i<dataList.Count;i++)
        {
            DuobaoLianzhanSlot.Create(Scroller, dataList[i]);
        }

        // Lists of fewer than three entries keep their default scroll position.
        if(dataList.Count >= 3)
        {
            MainPanel.StartCoroutine(SetLastScrollPositionNext(dataList.Count));
        }

        RandomButton.Click += OnCloseRandom;
    }

    void OnDestroy()
    {
        RandomButton.Click -= OnCloseRandom;
    }

    private void OnCloseRandom(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Destroy takes effect at the end of the frame, so the calls below still run with this
        // component's fields.
        Destroy(this.gameObject);

        CommonUtil.DisplayPrizeWithWebData(MainPanel.gameObject, PrizeList, StrDict.GetStr("random_prize"));
        DuobaoViewBase.viewBase.EnemyInfoPanel.IsVisible = false;
        DuobaoViewBase.LastSelcetTypeId = DebrisTypeId;
        DuobaoViewBase.viewBase.InitTalismanList(DuobaoViewBase.viewBase.SubType);
        DuobaoViewBase.viewBase.PlayerLevelUp();
    }
}
