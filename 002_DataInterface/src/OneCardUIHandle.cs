/*
 * One card in the family boss prize grid, bound to an entry of BossPrizeList by Index. A click
 * sends a claim request with a one-based index, but only for an unclaimed card while CanClickCard
 * is true and the card's vertical position lies between 0 and 300. OpenCard plays an effect on the
 * card and refreshes it 0.35 seconds later. Refresh shows the face with owner, item and count once
 * IsGet is set, and the back otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class OneCardUIHandle : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfLabel NameLabel;
    public dfLabel ItemLabel;
    public dfLabel CountLabel;
    public dfSprite DebrisIcon;
    public dfControl MainPanel;
    public int Index;
    public GameObject UIEffect;
    public bool CanClickCard = true;

    public static OneCardUIHandle Create(dfControl rootPanel, dfControl scp, int index)
    {
        var mainPanel = scp.AddPrefab("UIPanel/Family/Common/OneCardPanel");
        var go = mainPanel.AddComponent<OneCardUIHandle>();
        go.MainPanel = mainPanel;
        go.Index = index;
        go.Init();
        return go;
    }

    public void Init()
    {
        FindControls();
        MainPanel.Click += OnClickCard;
        Refresh();
    }

    private void OnDestroy()
    {
        MainPanel.Click -= OnClickCard;
    }

    private void OnClickCard(dfControl control, dfMouseEventArgs mouseEvent)
    {
        var prize = FamilyInfoData.Instance.BossPrizeList[Index];
        // The prize is looked up again on every click, so it reflects any IsGet change made after
        // the card was built.
        if (prize.IsGet || CanClickCard == false) return;
        var pos = MainPanel.RelativePosition;
        // A card whose RelativePosition.y is below 0 or above 300 ignores clicks; the values 0 and
        // 300 themselves are accepted.
        if (pos.y < 0 || pos.y > 300) return;
        WaitUIHandle.Start(20);
        // Index is zero-based here but sent one-based: the card at Index 0 sends index 1.
        var dict = new Dictionary<string, object> {{"index", Index + 1}};
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CLAN_GIVE_GIFT, dict);
    }

    private IEnumerator WaitForUpdate(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Refresh();
    }

    public void OpenCard()
    {
        UIEffect = CommonUtil.GetGo("Effect/_UIEffects/UI_Kapai");
        CommonUtil.GoAddChild(MainPanel.gameObject, UIEffect);
        UIEffect.transform.localPosition = new Vector3(0, 0f, 0f);

        // The coroutine runs on MainPanel and delays Refresh by 0.35 s, so the face appears only
        // after the effect has started.
        MainPanel.StartCoroutine(WaitForUpdate(0.35f));
    }

    public void Refresh()
    {
        if (FamilyInfoData.Instance.BossPrizeList[Index].IsGet)
        {
            (MainPanel as dfPanel).BackgroundSprite = "card2";
            CommonUtil.SetIcon(IconSprite, FamilyInfoData.Instance.BossPrizeList[Index].ObjectType,
                FamilyInfoData.Instance.BossPrizeList[Index].AttachType);
            NameLabel.Text = FamilyInfoData.Instance.BossPrizeList[Index].OwnerName.ToString();
            ItemLabel.Text = CommonUtil.GetObjectName(FamilyInfoData.Instance.BossPrizeList[Index].ObjectType,
                FamilyInfoData.Instance.BossPrizeList[Index].AttachType);
            CountLabel.Text = FamilyInfoData.Instance.BossPrizeList[Index].AttachCount.ToString();
            if (FamilyInfoData.Instance.BossPrizeList[Index].ObjectType == 17 ||
                FamilyInfoData.Instance.BossPrizeList[Index].ObjectType == 10)
            {
                DebrisIcon.IsVisible = true;
            }
            IconSprite.IsVisible = true;
            NameLabel.IsVisible = true;
            ItemLabel.IsVisible = true;
        }
        else
        {
            (MainPanel as dfPanel).BackgroundSprite = "card1";
            IconSprite.IsVisible = false;
            NameLabel.IsVisible = false;
            ItemLabel.IsVisible = false;
        }
    }

    public void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        NameLabel = MainPanel.Find("NameLabel") as dfLabel;
        ItemLabel = MainPanel.Find("ItemNameLabel") as dfLabel;
        // CountLabel is a child of IconSprite, so IconSprite has to be found first.
        CountLabel = IconSprite.Find("CountLabel") as dfLabel;
        DebrisIcon = MainPanel.Find("DebrisIcon") as dfSprite;
    }
}
