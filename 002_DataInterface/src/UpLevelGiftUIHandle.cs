/*
 * Builds and runs the level-up gift panel. The static Create checks the gift config against
 * GameData.GiftData, adds the root prefab and loads this script with the root as InitData's
 * argument; Start then finds the scroll panel, registers HandleTakeResult and calls UpdateUI.
 * UpdateUI reads the upgrade_gift_bag config into RowPrizeList, sorted by level, and CreateRowList
 * builds about four rows at a time, skipping levels already in GiftData. Pressing a row's claim
 * button sends that level to the server. HandleTakeResult then removes the row, tops the list back
 * up and shows the prizes. RowControlList and RowItemList use the same row indices as keys and are
 * torn down together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// One row of prize data. It is both its own comparer and comparable on Level alone, so
/// RowPrizeList.Sort() orders rows by ascending level and never looks at PrizeList.
/// </summary>
public struct tagPrizeInfo : IComparer<tagPrizeInfo>,IComparable<tagPrizeInfo>
{
    public int Level;
    /// <summary>
    /// JSON array of prize objects, read for their object_type, attach_type, attach_level and
    /// attach_count keys.
    /// </summary>
    public JArray PrizeList;

    #region 基于Level的比较方法
    /// <summary>
    /// Returns 1, -1 or 0 from Level only; entries with equal levels compare as equal, and
    /// List.Sort does not keep their original order.
    /// </summary>
    public int Compare(tagPrizeInfo leftData, tagPrizeInfo rightData)
    {
        if (leftData.Level > rightData.Level)
        {
            return 1;
        }
        else if (leftData.Level < rightData.Level)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Delegates to Compare with this as the left side, so a positive result means this entry's
    /// level is higher.
    /// </summary>
    public int CompareTo(tagPrizeInfo prizeInfo)
    {
        return this.Compare(this, prizeInfo);
    }
    #endregion
}

//异步加载升级礼包脚本类
public class UpLevelGiftUIHandle : MonoBehaviour
{
	#region ----------对象属性----------
	/// <summary>
	/// Looked up under UpLevelRootpanel in Start; every row is added to it and detached from it.
	/// </summary>
	private dfControl	LIBAO_CoverflowPanel = null;						//礼包界面展示面板
    /// <summary>
    /// Set by InitData and cleared in OnDestroy; Create returns early while it is non-null, so only
    /// one panel is open at a time.
    /// </summary>
    public static dfControl UpLevelRootpanel = null;						//升级礼包界面
	/// <summary>
	/// Row index of the claim awaiting a reply; OnTake takes it from the button tag and
	/// HandleTakeResult resets it to -1 after each reply.
	/// </summary>
	public int			RequestIndex = -1;									//请求索引
    public List<tagPrizeInfo> RowPrizeList = new List<tagPrizeInfo>();      //每行的奖励数据列表
    /// <summary>
    /// Next index into RowPrizeList that CreateRowList will try, advanced even for rows it skips.
    /// </summary>
    public int CurRow = 0;                                                  //当前构造到的行数
    /// <summary>
    /// Number of rows currently built; CreateRow increments it and a successful claim decrements
    /// it.
    /// </summary>
    public int DisplayRow = 0;                                              //当前界面展示行数（需要计算新手引导）
    public int TotalRow = 0;                                                //奖励的总共行数    
    /// <summary>
    /// Keyed by row index into the sorted RowPrizeList, the same value stored in the claim button's
    /// tag.
    /// </summary>
    public Dictionary<int,dfControl> RowControlList = new Dictionary<int, dfControl>(); //KeyValue:key是奖励数据的序列，value是奖励控件     
    /// <summary>
    /// Each value is a Dictionary&lt;int,dfControl&gt; mapping an item's position in the row to its
    /// control.
    /// </summary>
    public Dictionary<int,object> RowItemList = new Dictionary<int, object>(); //KeyValue:key是奖励数据的序列, value是这行所有奖励Item控件      
    /// <summary>
    /// Claim button of the first row built, given to the tutorial in UpdateUI; it is only set while
    /// null.
    /// </summary>
    dfControl TutorialControl = null;										//用于新手引导的控件
	#endregion		  


	#region ----------直接回调函数------------
	/// <summary>
	/// Unregisters the reply handler so no later reply reaches this destroyed object, lets the
	/// activity list refresh its hot dot, then removes all rows and clears the static root so
	/// Create can open the panel again.
	/// </summary>
	void OnDestroy()
	{
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eReceiveUpLevelGiftEvent, HandleTakeResult);

        if (HuoDongListUI._HotDot != null)
        {
            HuoDongListUI._HotDot();
        }

		RemoveAllRowControl();
        UpLevelRootpanel = null;
		LIBAO_CoverflowPanel = null;
	}

	//关闭界面回调
	public void OnClose(dfControl control, dfMouseEventArgs args)
	{
		Destroy(gameObject);
	}

	//点击每个Item回调函数
	public void OnClickItem(dfControl control,dfMouseEventArgs args)
	{			
		// Tag set in CreateItem: key 1 holds the object type and key 2 the attach type.
		Dictionary<int,int> ItemInfo = control.Tag as Dictionary<int,int>;

		CommonUtil.ShowInfo(ItemInfo[1],ItemInfo[2]);
	}

	//领取回调
	public void OnTake(dfControl control, dfMouseEventArgs args)
	{   
		// Tag set in CreateRow: key 1 is the required level and key 2 the row index, which
		// HandleTakeResult later uses.
		Dictionary<int,int> ConditionInfo 	= control.Tag as Dictionary<int,int>;
		int needLevel 		=	ConditionInfo[1];
		RequestIndex 		= 	ConditionInfo[2];

		// Grayed rows are still clickable, so the level is checked again here before anything is
		// sent.
		if(GameData.PlayerLevel < needLevel)
        {
            CommonUtil.DisplayHint("not_enough_level");
			return;
		}

		// The request carries only the level; the reply arrives through HandleTakeResult, which
		// Start registered.
		Dictionary<string, object> package 	= new Dictionary<string, object>();
        package.Add("level", needLevel);
        Network.SendCommonMsg(eMsgEventID.ePick_Levelup_Gift, package);

        // Wait overlay, stopped by HandleTakeResult whatever the reply.
        WaitUIHandle.Start(10, "wait_server_tip_default");
    }

    #endregion

    #region ------------私有方法------------    
    //清除所有的行控件
    public void RemoveAllRowControl()
    {
        // Keys are copied first because RemoveRowControl deletes from RowControlList, and changing
        // a dictionary while enumerating it throws.
        List<int> removeKeys = new List<int>();
        foreach (int requestIndex in RowControlList.Keys)
        {
            removeKeys.Add(requestIndex);
        }
        for (int i = 0; i < removeKeys.Count; i++)
        {
            RemoveRowControl(removeKeys[i]);
        }
       
    }

    //清除行数据的索引
    public void RemoveRowControl(int requestIndex)
    {
        // Unhooks OnTake, detaches the row and destroys it immediately, so the row is gone before
        // CreateRowList adds replacements in the same call; the item controls are children of the
        // row and go with it.
        if (RowControlList.ContainsKey(requestIndex))
        {
            dfControl rowControl = RowControlList[requestIndex];
            rowControl.Find("LIBAO_RowLingqu").Click -= OnTake;
            LIBAO_CoverflowPanel.RemoveControl(rowControl);
            DestroyImmediate(rowControl.gameObject);
            RowControlList.Remove(requestIndex);
        }
        if (RowItemList.ContainsKey(requestIndex))
        {
            Dictionary<int,dfControl> rowItemList = RowItemList[requestIndex] as Dictionary<int,dfControl>;
            foreach (KeyValuePair<int, dfControl> rowItemInfo in rowItemList)
            {
                dfControl rowItemControl = rowItemInfo.Value;
                Dictionary<int, int> ItemInfo = rowItemControl.Tag as Dictionary<int, int>;

                if (ItemInfo[1] == 5 || ItemInfo[1] == 4)
                {
                    rowItemControl.Click -= OnClickItem;
                }
            }

            RowItemList.Remove(requestIndex);
            
        }
    }
	

    //处理领取请求的返回信息
    public void HandleTakeResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);

        int nResType = System.Convert.ToInt32(msg["response_type"]);
        // Only a response_type of 0 removes the row and shows prizes; any other value just clears
        // RequestIndex below.
        if (nResType == 0)
        {			
			RemoveRowControl(RequestIndex);       

			// Example: with 4 rows shown, a claim leaves 3, so CreateRowList runs, sets its end to
			// 3 + 4 = 7, and may build up to four more rows if config rows remain.
			DisplayRow--;
            if (DisplayRow < 4)
            {
                CreateRowList();
            }
			
			// RequestIndex indexes the same sorted list the row was built from, so this picks the
			// claimed row's prizes.
			if(RequestIndex < RowPrizeList.Count)
			{
				tagPrizeInfo prizeInfo = RowPrizeList[RequestIndex];

				List<PrizeTable> showPrizeList = new List<PrizeTable>();

				// Each JSON prize becomes a PrizeTable for the reward popup; attach_level is not
				// carried over here.
				for (int i = 0; i < prizeInfo.PrizeList.Count; i++)
				{
					JObject jo = prizeInfo.PrizeList[i] as JObject;

					PrizeTable pt = new PrizeTable();
					pt.objectType 	= System.Convert.ToInt32(jo["object_type"]);
					pt.attachType 	= System.Convert.ToInt32(jo["attach_type"]);
					pt.attachCount 	= System.Convert.ToInt32(jo["attach_count"]);

					showPrizeList.Add(pt);
				}

                CommonUtil.DisplayPrize(gameObject, showPrizeList, "level_prize_success");
            }
			else
			{
				Print.Ef("不存在奖励数据:[{0}]",RequestIndex);
			}
		
			if (HuoDongListUI._HotDot != null) 
			{
				HuoDongListUI._HotDot();			
			}
        }

        RequestIndex			= -1;
    }

    //创建的一个奖励Item
    private dfControl CreateItem(int itemIndex, dfControl parentControl,JObject prizeInfo)
    {
        // Each item's tag stores object and attach type for OnClickItem.
        dfControl itemControl = parentControl.AddPrefab("UIPanel/LibaoUI/LIBAO_Item");
        dfLabel name 	= itemControl.Find("LIBAO_ItemName") as dfLabel;
        dfSprite icon 	= itemControl as dfSprite;

        dfSprite debrisSprite = itemControl.Find("DebrisSprite") as dfSprite;
		
		int objectType	=	System.Convert.ToInt32(prizeInfo["object_type"]);
		int attachType	=	System.Convert.ToInt32(prizeInfo["attach_type"]);
		int attachLevel	=	System.Convert.ToInt32(prizeInfo["attach_level"]);
		int attachCount	=	System.Convert.ToInt32(prizeInfo["attach_count"]);
		
		itemControl.Tag = new Dictionary<int,int>{{1,objectType},{2,attachType}};

		CommonUtil.SetIcon(icon, objectType, attachType, false);

        itemControl.Click 	+= OnClickItem;

        // Only object types 17 and 10 show the debris overlay; for others the prefab's own
        // visibility is left unchanged.
        if (objectType == 17 || objectType == 10)
        {
            debrisSprite.IsVisible = true;
        }

        name.Text = CommonUtil.TrasformSliverCount(System.Convert.ToString(attachCount));

        // Items are laid out left to right: x = (width + 72) * index + 40. For example, width 100
        // at index 2 gives 384; y is fixed at 7.
        itemControl.RelativePosition = new Vector3((itemControl.Size.x + 72f) * itemIndex + 40f,7,0);

        return itemControl;
    }

    //构造奖励的一行
    private dfControl CreateRow(int rowIndex,int needLevel, JArray prizeList)
    {		
        dfControl rowControl   			= LIBAO_CoverflowPanel.AddPrefab("UIPanel/LibaoUI/LIBAO_RowPanel");		
        dfControl rowStatusControl   	= rowControl.Find("LIBAO_RowLingqu");
        dfControl rowTitleControl   	= rowControl.Find("LIBAO_RowTitle");
        dfControl rowGiftList 		  	= rowControl.Find("LIBAO_RowScrollPanel");

		// Both dictionaries get the row index before items are made, so the lookup in the loop
		// succeeds; Add throws if the index is already present.
		RowControlList.Add(rowIndex,rowControl);
		RowItemList.Add(rowIndex,new Dictionary<int,dfControl>());

        for (int i = 0; i < prizeList.Count; i++)
        {
			Dictionary<int,dfControl> itemDict = RowItemList[rowIndex] as Dictionary<int,dfControl>;
            JObject jo = prizeList[i] as JObject;

            dfControl itemControl = CreateItem(i, rowGiftList, jo);
			itemDict.Add(i, itemControl);
        }
		((dfLabel)rowTitleControl).Text = CommonUtil.Strcat("{0}{1}", needLevel,StrDict.GetStr("libao_row_title"));

		rowStatusControl.Tag = new Dictionary<int,int>{{1,needLevel},{2,rowIndex}};
        rowStatusControl.Click += OnTake;

        // Reachable levels get the claim effect on top of the row; the others are grayed but keep
        // the OnTake handler.
        if (GameData.PlayerLevel >= needLevel)
        {
			var markControl = rowControl.AddPrefabWithPosition("_UIEffectAnim/UIEffectLingqu",new Vector3(720f, 62f, 0f));
			markControl.SetSize(156f, 78f);
			markControl.SetRelativePosition(722f, 66f);
			markControl.ZOrder = 1;
        }
        else
        {
            rowStatusControl.IsGray = true;
        }

		//记录第一行的领取控件用于显示新手引导遮罩
		DisplayRow++;
        // Only the first row built by this component becomes the tutorial target; removing that
        // row does not clear it.
        if (TutorialControl == null)
        {
            TutorialControl = rowStatusControl;
        }


        return rowControl;
    }

    //构造奖励显示列表
    private void CreateRowList()
    {
        // Nothing remains once every config row has been tried.
        if (CurRow == TotalRow)
        {
            return;
        }
		
		//每次都构造4行
		int endRowIndex = DisplayRow + 4;

        // Rows whose level is already in GiftData use up an index without raising DisplayRow. For
        // example, if levels 10 to 30 are claimed, one call walks past them all until four
        // unclaimed rows are built or the list ends.
        while (CurRow <= TotalRow && DisplayRow < endRowIndex)
        {
            int rowIndex = CurRow;
            CurRow++;

            // Stops when the index runs past the data, which the loop condition alone allows.
            if (rowIndex >= RowPrizeList.Count)
            {
                break;
            }

            tagPrizeInfo prizeInfo = RowPrizeList[rowIndex];
			if(!GameData.GiftData.ContainsKey(prizeInfo.Level))
			{
            	CreateRow(rowIndex, prizeInfo.Level, prizeInfo.PrizeList);
			}
        }		
    }
	

    //刷新界面
    private void UpdateUI()
    {
		//初始化数据
        CurRow = 0;
		DisplayRow = 0;
        TotalRow = 0;

        RequestIndex = 0;
        RowPrizeList.Clear();
		RowItemList.Clear();
		RowControlList.Clear();

        // Config keys are level numbers as strings, converted below, and each value is that
        // level's prize array.
        JObject prizeConfig = JSONConfigManager.GetConfigData("upgrade_gift_bag");        

		foreach (var kvPair in prizeConfig)
		{
            tagPrizeInfo prizeData = new tagPrizeInfo();
			
			prizeData.Level 		= System.Convert.ToInt32(kvPair.Key);
			prizeData.PrizeList 	= kvPair.Value as JArray;

            RowPrizeList.Add(prizeData);
			TotalRow ++;
		}

        // Sorting puts rows in ascending level order, which row indices and RequestIndex depend
        // on.
        RowPrizeList.Sort();

        CreateRowList();

        // Runs after the first rows are built so TutorialControl is set if at least one row
        // exists; otherwise the array holds null.
        Tutorial.GetInstance().ProcessTutorial(eEvent.ShowLevelGift, null, null, new dfControl[] { TutorialControl });
    }

    #endregion

    #region ------------生命周期------------
    // Use this for initialization
    void Start()
    {
        // InitData must have set UpLevelRootpanel before this runs.
        LIBAO_CoverflowPanel = UpLevelRootpanel.Find("LIBAO_CoverflowPanel");

        MsgHandler.RegistRequestFun(eMsgRequestType.eReceiveUpLevelGiftEvent, HandleTakeResult);

        UpdateUI();     
     
    }

    #endregion

    #region ------------共有方法------------
    //是否拥有可领取的升级礼包
    public static bool HasAvailableGift()
    {
        // Returns true at the first configured level missing from GiftData, and false for an empty
        // config or when every level is claimed.
        JObject prizeConfig = JSONConfigManager.GetConfigData("upgrade_gift_bag");

        foreach (var kvPair in prizeConfig)
        {
            int level = System.Convert.ToInt32(kvPair.Key);
            if (!GameData.GiftData.ContainsKey(level))
            {
                return true;
            }
        }

        return false;
    }

    //构造显示升级大礼界面
    public static void Create(dfControl root)
    {
        // Shows a hint instead of an empty panel when nothing is left to claim.
        if (!HasAvailableGift())
        {
            CommonUtil.DisplayHint("no_level_prize");
            return;
        }

        if (UpLevelRootpanel != null)
        {
            return;
        }

        dfControl rootpanel = root.AddPrefabWithPosition("UIPanel/LIBAO_RootPanel", new Vector3(0, 0, 0));
        // InitData is named here with the root panel as its argument; that is how this component
        // learns its root.
        ResourceManager.Instance.LoadScript(rootpanel.gameObject,"UpLevelGiftUIHandle","InitData",new object[] { rootpanel });
    }

    public void InitData(dfControl rootPanel)
    {
        UpLevelRootpanel = rootPanel;
    }

    #endregion

}
