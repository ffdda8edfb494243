/*
 * Shows the clan boss reward screen: the player's contribution, a grid of prize cards with a
 * remaining-count label, and a button for the contribution reward. Create instantiates the prefab
 * and publishes the handler as Instance. Start finds the controls, wires the buttons, builds the
 * cards and registers RecvGetConstruction and RecvGetCardPrize, all of which OnDestroy undoes.
 * Both response handlers update FamilyInfoData before the view and end with UpdateFlash, so the
 * button's glow matches whether the contribution reward is taken.
 */
using UnityEngine;
using System.Collections.Generic;

class PrizeListUIHandle : MonoBehaviour
{
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfButton CloseButton;
    public dfLabel Contribution;
    public dfLabel LeftCount;
    public dfButton PrizeButton;
    public dfControl buttonFlash;
    public dfScrollPanel ScrollPanel;
    /// <summary>
    /// Create sets this and OnDestroy clears it, so it is null while no screen is open.
    /// </summary>
    public static PrizeListUIHandle Instance;
    public static PrizeListUIHandle Create(dfControl rootPanel)
    {
        dfControl panel = rootPanel.AddPrefab("UIPanel/Family/Boss/familyprecious");
        PrizeListUIHandle handle = panel.AddComponent<PrizeListUIHandle>();
        handle.MainPanel = panel;
        handle.RootPanel = rootPanel;
        Instance = handle;
        return handle;

    }
    /// <summary>
    /// Maps each card's 0-based position in BossPrizeList to its card view. Refresh rebuilds it so
    /// the keys match the list.
    /// </summary>
    public Dictionary<int,OneCardUIHandle> CardDic;
    public void Start()
    {
        FindControls();
        CloseButton.Click += OnClose;
        PrizeButton.Click += OnPrize;
        Refresh();
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_CLAN_BOSS_AWARD_BOX_INFO, RecvGetConstruction);
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_CLAN_BOSS_BOX_AWARD_CARD, RecvGetCardPrize);
    }

    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
        PrizeButton.Click -= OnPrize;
        Instance = null;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_CLAN_BOSS_AWARD_BOX_INFO, RecvGetConstruction);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_CLAN_BOSS_BOX_AWARD_CARD, RecvGetCardPrize);
               
    }

    void OnPrize(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Shows the wait indicator, which the response handlers stop. The request carries flag 1.
        WaitUIHandle.Start();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            { "flag", 1 },
        };
        Network.SendCommonMsg(eMsgEventID.MSG_EVENT_GET_CLAN_BOSS_DATA_INFO, msg);
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }

    public void RecvGetConstruction(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P(msg);
        // int.Parse needs response_type to be a numeric string. On success the reward is marked
        // taken in both BossData and the role's family data, and the button is greyed.
        int responseType = int.Parse(msg["response_type"] as string);
        if (responseType == 0)
        {
            CommonUtil.DisplayHint("prize_success");
            PrizeButton.IsGray = true;
            FamilyInfoData.Instance.BossData.IsGetConstrcution = true;
            FamilyInfoData.Instance.RoleFamilyDataObject.IsGetBossConstruction = true;
        }
        UpdateFlash();
    }

    public void RecvGetCardPrize(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int responseType = int.Parse(msg["response_type"] as string);
        if (responseType == 0)
        {
            // The server's index is 1-based, so index 3 updates BossPrizeList[2] and opens
            // CardDic[2]. The prize is written back to the list after its fields change, and the
            // left-count label is recomputed.
            int index = msg["index"].ToInt();
            FamilyBossPrize prize = FamilyInfoData.Instance.BossPrizeList[index - 1];
            prize.IsGet = true;
            prize.OwnerName = GameData.roleProperty.Name;
            FamilyInfoData.Instance.BossPrizeList[index - 1] = prize;
            FamilyInfoData.Instance.BossData.IsGetBossPrize = true;
            FamilyInfoData.Instance.RoleFamilyDataObject.IsGetBossPrize = true;
            CardDic[index - 1].OpenCard();
            LeftCount.Text = CommonUtil.Strcat("{0}/{1}", getLeftCount(), FamilyInfoData.Instance.BossPrizeList.Count);
        }
        else if (msg.ContainsKey("prize_list"))
        {
            Dictionary<string,object> prizes = msg["prize_list"] as Dictionary<string,object>;
            FamilyBossUI.Instance.PrasePrizeList(prizes);
            Refresh();
        }
        UpdateFlash();
    }

    /// <summary>
    /// Counts prizes not yet claimed. Five prizes with two taken gives 3, which the label shows as
    /// "3/5".
    /// </summary>
    int getLeftCount()
    {
        int count = 0;
        for (int i = 0; i < FamilyInfoData.Instance.BossPrizeList.Count; i++)
        {
            if (FamilyInfoData.Instance.BossPrizeList[i].IsGet == true)
                continue;
            count++;
        }
        return count;
    }

    /// <summary>
    /// The glow exists only while the contribution reward is unclaimed. The null checks keep it
    /// from being added twice or destroyed twice, and its size and position are set after the
    /// prefab is added.
    /// </summary>
    public void UpdateFlash()
    {
        if (FamilyInfoData.Instance.BossData.IsGetConstrcution == true)
        {
            if (buttonFlash != null)
            {
                Destroy(buttonFlash.gameObject);
                buttonFlash = null;
            }
            return;
        }
        else
        {
            if (buttonFlash == null)
            {
                buttonFlash = PrizeButton.AddPrefabWithPosition("_UIEffectAnim/UIEffectLingqu", new Vector3(-18, -9,0));
                buttonFlash.SetSize(162, 80);
                buttonFlash.SetRelativePosition(-18,-9,0);
            }
        }
    }

    public void Refresh()
    {
        Contribution.Text = FamilyInfoData.Instance.PrizeContribution.ToString();
        // Old cards are removed before new ones are created, so repeated refreshes do not stack
        // cards.
        ScrollPanel.RemoveAllControl();
        CardDic = new Dictionary<int, OneCardUIHandle>();
        for (int i = 0; i < FamilyInfoData.Instance.BossPrizeList.Count; i++)
        {
            CardDic[i] = OneCardUIHandle.Create(RootPanel, ScrollPanel, i);
        }
        LeftCount.Text = CommonUtil.Strcat("{0}/{1}", getLeftCount(), FamilyInfoData.Instance.BossPrizeList.Count);
        if (FamilyInfoData.Instance.BossData.IsGetConstrcution == true)
        {
            PrizeButton.IsGray = true;
        }
         UpdateFlash();
    }

    public void FindControls()
    {
        CloseButton = MainPanel.Find("CloseButton") as dfButton;
        ScrollPanel = MainPanel.Find("ScrollPanel") as dfScrollPanel;
        Contribution = MainPanel.Find("Contributiontext") as dfLabel;
        LeftCount = MainPanel.Find("membernumber") as dfLabel;
        PrizeButton = MainPanel.Find("PrizeButton") as dfButton;
    }
}
