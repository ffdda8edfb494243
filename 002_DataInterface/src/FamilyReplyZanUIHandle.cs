/*
 * Shows the panel listing praises the player has received and lets the player return all of them
 * at once. Create refuses to open when the praise list is empty; otherwise it attaches this
 * component, whose Start builds the panel and then loads rows lazily, ten at first and five more
 * each time the scroll panel reports a scroll end. AddItemNo is the shared cursor into
 * PraisedList, and AddDic maps each loaded list index to its row. The return-all button sends one
 * request and registers GetAllMsg, which unregisters itself after the reply and marks up to
 * real_count unreturned praises as done, either through their rows or directly in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     家族 -- 家族点赞
/// </summary>
internal class FamilyReplyZanUIHandle : MonoBehaviour
{
    //一次性加载的物体数
    private const int _StartAddItemCount = 10;
    //动态加载的物体数
    private const int _DynamicAddItemCount = 5;

    private readonly Dictionary<string, object> dataList = new Dictionary<string, object>();
    private dfButton CloseBtn;
    private dfButton AllHuiZan;
    private dfScrollPanel ReplyContain;
    /// <summary>
    /// Number of unreturned praises found by the last return-all click; it is only used to decide
    /// whether that request is sent.
    /// </summary>
    private int count = 0;

    //已添加的placeholder列表
    public Dictionary<int, dfControl> AddDic = new Dictionary<int, dfControl>();

    /// <summary>
    /// Set by Create to the component it just attached; nothing in this class clears it.
    /// </summary>
    public static FamilyReplyZanUIHandle instance;
    //当前已经加载的项目索引
    public int AddItemNo;

    public static void Create(dfControl root)
    {

        // A null list and an empty list both end here with a hint, so the panel is never built
        // without praises to show.
        if (FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList == null 
            || FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList.Count < 1)
        {
            CommonUtil.DisplayHint("hui_zan_null");
            return;
        }
        dfControl mainPanel = root.AddPrefabWithPosition("UIPanel/Family/Common/FamilyReplyZan", new Vector3(0, 0, 0));
        instance = mainPanel.gameObject.AddComponent<FamilyReplyZanUIHandle>();
    }

    private void Start()
    {
       // InitPanel must run first, because InitList registers its scroll handler on the
       // ReplyContain found there.
       InitPanel();
       InitList();
    }

    //初始化总面板
    public void InitPanel()
    {
        CloseBtn = gameObject.transform.Find("Panel/CloseBtn").gameObject.GetComponent<dfButton>();
        CloseBtn.Click += OnCloseClick;

        ReplyContain = gameObject.transform.Find("Panel/ReplyContain").gameObject.GetComponent<dfScrollPanel>();

        AllHuiZan = gameObject.transform.Find("Panel/HuiZanAll").gameObject.GetComponent<dfButton>();
        AllHuiZan.Click += AllHuiZanClick;
    }

    /// <summary>
    ///     初始化物品列表
    /// </summary>
    public void InitList()
    {
        //初始10个空物体，以便创建相对应大小的物体
        AddItem(_StartAddItemCount);
        //注册拖动物体方法
        ReplyContain.RegisterScrollEndHandler(DynamicAddScrollItem);
    }

    /// <summary>
    ///     添加Item
    /// </summary>
    /// <param name="count">添加的数量</param>
    public void AddItem(int count)
    {
        // count only drops when a row is actually created, so praises from people missing from
        // FamilyMemberDic do not use up the quota, while AddItemNo still moves past them. Example:
        // with count 10 and indices 3 and 5 skipped, rows are made for indices 0 to 11 except
        // those two.
        while (count > 0)
        {
            // Stops at the end of the list, so scroll-end calls add nothing once every entry has
            // been visited.
            if (AddItemNo >= FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList.Count)
            {
                break;
            }

            // With FamilyMemberDic null no row is created, but the cursor still advances, so the
            // list is walked through without any rows.
            if (FamilyInfoData.Instance.FamilyMemberDic!=null)
            {
                if (FamilyInfoData.Instance.FamilyMemberDic.ContainsKey(FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[AddItemNo].PersonId))
               {
                    var add = FamilyReplayZanItem.Create(ReplyContain,
                   FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[AddItemNo], AddItemNo);
                   count--;
                   // Keys are list indices, and AddItemNo only grows, so each index is added at
                   // most once.
                   AddDic.Add(AddItemNo, add);
               }
            }

            AddItemNo++;


        }
    }

    /// <summary>
    ///     动态加载ScrollItem
    /// </summary>
    /// <param name="ctl"></param>
    private void DynamicAddScrollItem(dfControl ctl)
    {
        AddItem(_DynamicAddItemCount);
    }

    private void OnDestroy()
    {
        CloseBtn.Click -= OnCloseClick;
        AllHuiZan.Click -= AllHuiZanClick;
    }

    private void OnCloseClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }


    private void AllHuiZanClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The remaining quota is checked first; with none left only the hui_zan_full hint is shown
        // and nothing is counted.
        if (FamilyInfoData.Instance.RoleFamilyDataObject.CanReplayPraisecount > 0)
        {
            count = 0; 
            for (int i = 0; i < FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList.Count; i++)
          {

                PraisedInfo one = FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[i];
                if (!one.IsPraised)
                {
                    count++;
                    
                }
            }
            if (count>0)
            {
                // The handler is registered before sending so the reply finds it; GetAllMsg
                // removes it again.
                MsgHandler.RegistRequestFun(eMsgRequestType.E_MSG_REQUEST_FAMILY_REPLAY_ALL,
                    GetAllMsg);
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("flag", 0);
                Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_FAMILY_REPLAY, dic);

            }
            else
            {
                CommonUtil.DisplayHint("hui_zan_null");
            }
        }
        else
        {
            CommonUtil.DisplayHint("hui_zan_full");
        }

    }


    public void GetAllMsg(Dictionary<string, object> msg)
    {
        Print.P(msg);
        // Only response_type 0 counts as success; any other value shows a failure hint and changes
        // no state.
        if (msg["response_type"].ToInt() == 0)
        {
            // real_count comes from the server and may differ from the local count of unreturned
            // praises (the server returns no more than the quota left), so only that many are marked.
            CommonUtil.DisplayHint(string.Format(StrDict.GetStr("hui_zan_sucess"), msg["real_count"].ToInt()));

            InitAllHuiZa(msg["real_count"].ToInt());
        }
        else
        {
            CommonUtil.DisplayHint("hui_zan_all_fail");
        }
        // Unregistered on both outcomes, so each click handles one reply.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.E_MSG_REQUEST_FAMILY_REPLAY_ALL,
                    GetAllMsg);
    }


    /// <summary>
    /// 把服务器回赞的realCount个赞设为完成状态
    /// </summary>
    private void InitAllHuiZa(int realCount)
      {

          // The first realCount unreturned praises are marked, in list order: rows already created
          // (AddDic, filled in index order) through their item component, then entries not yet loaded below.
          foreach (KeyValuePair<int, dfControl> item in AddDic)
            {
                var go = item.Value;

                // Example: realCount 3 with loaded rows 0 to 4, where row 1 is already returned,
                // marks rows 0, 2 and 3 and leaves row 4.
                if (realCount > 0 && !FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[item.Key].IsPraised)
                {
                    realCount--;
                    // Loaded rows are updated only through their FamilyReplayZanItem component;
                    // the list entry itself is not written in this loop.
                    go.GetComponent<FamilyReplayZanItem>().HuiZaBack();
                }

            }

        
        // Entries from AddItemNo on have no row yet, so their IsPraised flag is set directly in
        // the list.
        if (AddItemNo < FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList.Count)
        {
            for (int i = AddItemNo; i < FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList.Count && realCount > 0; i++)
            {
                PraisedInfo one = FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[i];
                if (one.IsPraised)
                {
                    continue;
                }
                realCount--;
                one.IsPraised = true;
                // Writes the entry back, which matters if PraisedInfo is a struct, since changing
                // the local copy alone would leave the list unchanged.
                FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[i] = one;

            }
        }

    }
}
