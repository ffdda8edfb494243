/*
 * Builds and runs an exchange panel. Create stores the parent control, registers InitResult and
 * asks the server for exchange data. InitResult adds the root prefab, attaches this component and
 * calls Init. Init parses the reply into row records, adds one row prefab per record and registers
 * handlers for exchange and refresh replies. Clicks send slot-based requests, and each successful
 * reply is parsed again by UpdateData and redrawn by Refresh. OnDestroy unregisters both reply
 * handlers and detaches the row click handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ExchangeUIHandle : MonoBehaviour 
{
	/// <summary>
	/// One exchange slot parsed from server data. index is zero-based, while the slot number sent
	/// to the server is index+1. available does not come from the server: RefreshRow computes it
	/// from current item counts and gold coins.
	/// </summary>
	private class rowProperty
	{
		public int index;
		public int type;
		public int sourceID;
		public int destID;
		public int cost1ID;
		public int cost2ID;
		public int sourceCount;
		public int cost1Count;
		public int cost2Count;
		public int goldCount;
		public int exchangeChance;
		public bool sourceRefresh;
		public bool destRefresh;
		public bool available;
	}
    /// <summary>
    /// Stored in an icon sprite's Tag so ShowInfo can recover which item and object type to show.
    /// </summary>
    private class iconInfo
	{
		public int typeID;
		public int obejctType;
		public iconInfo(int t,int o)
		{
			typeID = t;
			obejctType = o;
		}
	}
	
	/// <summary>
	/// Static so the static InitResult can reach the parent that Create set; a later Create call
	/// replaces it.
	/// </summary>
	static dfControl root = null;
	/// <summary>
	/// Row index of the last refresh click. RequestSourceRefresh and RequestDestRefresh read it
	/// because the confirm box callback takes no arguments.
	/// </summary>
	int refreshIndex = 0;
	/// <summary>
	/// Holds at most ten slots; UpdateData writes slot n into element n-1, and every loop over this
	/// array skips null elements.
	/// </summary>
	rowProperty[] rowList = new rowProperty[10];
	/// <summary>
	/// Parallel to rowList: the same index holds the prefab instance that shows that row.
	/// </summary>
	dfControl[] rowPanelList = new dfControl[10];
	/// <summary>
	/// Used only until UpdateData reads refresh_cost from the server.
	/// </summary>
	int refreshCostGold = 10;
	
	private void Init(Dictionary<string,object> msg)
	{
		UpdateData(msg);
		// Rows are added under the coverflow panel found beneath this object's own control.
		dfControl coverflow = this.gameObject.GetComponent<dfControl>().Find("LIBAO_CoverflowPanel");
		for(int i = 0; i < rowList.Length; ++i)
		{
			if(rowList[i] == null)
				continue;
			dfControl row = coverflow.AddPrefab("UIPanel/HuoDong/Exchange/ExchangeRowPanel");
			RefreshRow(row,rowList[i]);
			rowPanelList[i] = row;
		}

		// Registered only after the rows exist, because the handlers redraw them; OnDestroy
		// unregisters the same two.
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_ExchangeRefresh,RefreshResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_Exchange,ExchangeResult);
	}
	
	void UpdateData(Dictionary<string,object> msg)
	{
		// The reply nests plus_data, then data, which holds refresh_cost and rows keyed "1", "2",
		// and so on. The loop stops at the first missing key, so slots must be numbered without
		// gaps.
		Dictionary<string,object> _data = msg["plus_data"].ToMsg()["data"].ToMsg();
		refreshCostGold = _data["refresh_cost"].ToInt();
		for(int i=1;_data.ContainsKey(i.ToString());++i)
		{
			rowProperty row = new rowProperty();
			row.index = i-1;
			Dictionary<string,object> _row = _data[i.ToString()].ToMsg();
			row.exchangeChance = _row["exchange_chance"].ToInt();
			// Entry "1" of cur_target gives the row's object type and destination item.
			Dictionary<string,object> _dest = ((Dictionary<string,object>)_row["cur_target"].ToMsg())[1.ToString()].ToMsg();
			row.type = _dest["object_type"].ToInt();
			row.destID = _dest["attach_type"].ToInt();
			// cur_source holds four entries: "1" is the source item, "2" and "3" are cost items,
			// and entry "4" supplies the gold price through its attach_count.
			Dictionary<string,object> sourceItem = ((Dictionary<string,object>)_row["cur_source"].ToMsg())[1.ToString()].ToMsg();
			Dictionary<string,object> cost1Item = ((Dictionary<string,object>)_row["cur_source"].ToMsg())[2.ToString()].ToMsg();
			Dictionary<string,object> cost2Item = ((Dictionary<string,object>)_row["cur_source"].ToMsg())[3.ToString()].ToMsg();
			row.sourceID = sourceItem["attach_type"].ToInt();
			row.cost1ID = cost1Item["attach_type"].ToInt();
			row.cost2ID = cost2Item["attach_type"].ToInt();
			row.sourceCount = sourceItem["attach_count"].ToInt();
			row.cost1Count = cost1Item["attach_count"].ToInt();
			row.cost2Count = cost2Item["attach_count"].ToInt();
			row.goldCount = ((Dictionary<string,object>)((Dictionary<string,object>)_row["cur_source"].ToMsg())[4.ToString()].ToMsg())["attach_count"].ToInt();
			// A chance value of exactly 1 means the refresh is free; any other value makes it cost
			// refreshCostGold.
			row.sourceRefresh = (_row["source_chance"].ToInt() == 1 ? true:false);
			row.destRefresh = (_row["target_chance"].ToInt() == 1 ? true:false);
			rowList[i-1] = row;
		}
	}
	
	/// <summary>
	/// Redraws only the existing panels; row panels are created in Init alone.
	/// </summary>
	void Refresh()
	{
		for(int i = 0; i < rowList.Length; ++i)
		{
			if(rowList[i] == null)
				continue;
			RefreshRow(rowPanelList[i],rowList[i]);
		}
	}
	
	/// <summary>
	/// Detaches the handlers that RefreshRow attached, so the destroyed component is no longer
	/// referenced by the row controls.
	/// </summary>
	void UnboundRow(dfControl rowPanel)
	{
		dfSprite source = rowPanel.Find("Source") as dfSprite;
		dfSprite dest = rowPanel.Find("Dest") as dfSprite;
		dfSprite cost1 = rowPanel.Find("Cost1") as dfSprite;
		dfSprite cost2 = rowPanel.Find("Cost2") as dfSprite;
		dfSprite gold = rowPanel.Find("Gold") as dfSprite;
		dfButton exchangeButton = rowPanel.Find("Exchange") as dfButton;
		dfButton sourceRefreshButton = rowPanel.Find("SourceRefresh") as dfButton;
		dfButton destRefreshButton = rowPanel.Find("DestRefresh") as dfButton;
		exchangeButton.Click -= this.Exchange;
		sourceRefreshButton.Click -= this.SourceRefresh;
		destRefreshButton.Click -= this.DestRefresh;
		source.Click -= this.ShowInfo;
		dest.Click -= this.ShowInfo;
		cost1.Click -= this.ShowInfo;
		cost2.Click -= this.ShowInfo;
	}
	
	/// <summary>
	/// Fills one panel from a row record: icons, refresh labels, owned/required counts and colours,
	/// the available flag, gray states and click handlers. All four icons use rp.type, the
	/// destination's object type.
	/// </summary>
	void RefreshRow(dfControl rowPanel,rowProperty rp)
	{
		dfSprite source = rowPanel.Find("Source") as dfSprite;
		dfSprite dest = rowPanel.Find("Dest") as dfSprite;
		dfSprite cost1 = rowPanel.Find("Cost1") as dfSprite;
		dfSprite cost2 = rowPanel.Find("Cost2") as dfSprite;
		dfSprite gold = rowPanel.Find("Gold") as dfSprite;
		dfControl sourceGold = rowPanel.Find("SourceGold");
		dfControl destGold = rowPanel.Find("DestGold");
		dfLabel sourceNum = rowPanel.Find("SourceNum") as dfLabel;
		dfLabel destNum = rowPanel.Find("DestNum") as dfLabel;
		dfLabel cost1Num = rowPanel.Find("Cost1Num") as dfLabel;
		dfLabel cost2Num = rowPanel.Find("Cost2Num") as dfLabel;
		dfButton exchangeButton = rowPanel.Find("Exchange") as dfButton;
		dfButton sourceRefreshButton = rowPanel.Find("SourceRefresh") as dfButton;
		dfButton destRefreshButton = rowPanel.Find("DestRefresh") as dfButton;
		CommonUtil.SetIcon(source,rp.type,rp.sourceID,false);
		CommonUtil.SetIcon(dest,rp.type,rp.destID,false);
		CommonUtil.SetIcon(cost1,rp.type,rp.cost1ID,false);
		CommonUtil.SetIcon(cost2,rp.type,rp.cost2ID,false);
		// A free refresh hides the gold icon. Otherwise the label shows the price; with
		// refreshCostGold 10 it reads "  10" followed by the refresh string.
		if(rp.sourceRefresh == true)
		{
			sourceRefreshButton.Text = StrDict.GetStr("refresh_free");
			sourceGold.IsVisible = false;
		}
		else
		{
			sourceRefreshButton.Text = "  "+refreshCostGold.ToString()+StrDict.GetStr("refresh");
			sourceGold.IsVisible = true;
		}
		if(rp.destRefresh == true)
		{
			destRefreshButton.Text = StrDict.GetStr("refresh_free");
			destGold.IsVisible = false;
		}
		else
		{
			destRefreshButton.Text = "  "+refreshCostGold.ToString()+StrDict.GetStr("refresh");
			destGold.IsVisible = true;
		}
		
		// Owned counts of the source and cost items, compared below with the required counts.
		int sourceNumber = GameData.GetInitialItemCountByType(rp.sourceID);;
		int cost1Number = GameData.GetInitialItemCountByType(rp.cost1ID);;
		int cost2Number = GameData.GetInitialItemCountByType(rp.cost2ID);;

		// For example, owning 3 of a required 5 shows "3/5", coloured red, and marks the row
		// unavailable.
		sourceNum.Text = sourceNumber.ToString()+"/"+rp.sourceCount.ToString();
		destNum.Text = StrDict.GetStr("number_in_stock")+GameData.GetItemCountByType(rp.destID).ToString();
		cost1Num.Text = cost1Number.ToString()+"/"+rp.cost1Count.ToString();
		cost2Num.Text = cost2Number.ToString()+"/"+rp.cost2Count.ToString();
		exchangeButton.Text = rp.goldCount.ToString()+StrDict.GetStr("exchange");
		// Starts true, and any shortfall in the source item, either cost item or gold coins clears
		// it; Exchange reads this flag.
		rp.available = true;
		if(sourceNumber < rp.sourceCount)
		{
			sourceNum.Color = new Color32(255,55,21,255);//red
            rp.available = false; 
		}
		else
		{
			sourceNum.Color = new Color32(85,200,40,255);
		}
		if(cost1Number < rp.cost1Count)
		{
			cost1Num.Color = new Color32(255,55,21,255);//red
			rp.available = false; 
		}
		else
		{
			cost1Num.Color = new Color32(85,200,40,255);
		}
		if(cost2Number < rp.cost2Count)
		{
			cost2Num.Color = new Color32(255,55,21,255);//red
			rp.available = false; 
		}
		else
		{
			cost2Num.Color = new Color32(85,200,40,255);
		}
		
		if(GameData.roleProperty.GoldCoin < rp.goldCount)
		{
			rp.available = false; 
		}
		
		bool sourceRefreshState = false;
		bool destRefreshState = false;
		// With no exchange chances left, the exchange button turns gray, and each refresh that is
		// not free turns gray and loses its click handler. A free refresh stays active.
		if(rp.exchangeChance == 0)
		{
			exchangeButton.IsGray = true;
			if(rp.sourceRefresh == false)
			{
				sourceRefreshState = true;
			}
			if(rp.destRefresh == false)
			{
				destRefreshState = true;
			}
		}
		else
		{
			exchangeButton.IsGray = false;
		}
		if(sourceRefreshState == true)
		{
			sourceRefreshButton.IsGray = true;
			sourceRefreshButton.Click -= this.SourceRefresh;
		}
		else
		{
			sourceRefreshButton.IsGray = false;
			// Removing before adding keeps a single subscription even though RefreshRow runs again
			// after every reply.
			sourceRefreshButton.Click -= this.SourceRefresh;
			sourceRefreshButton.Click += this.SourceRefresh;
		}
		if(destRefreshState == true)
		{
			destRefreshButton.IsGray = true;
			destRefreshButton.Click -= this.DestRefresh;
		}
		else
		{
			destRefreshButton.IsGray = false;
			destRefreshButton.Click -= this.DestRefresh;
			destRefreshButton.Click += this.DestRefresh;
		}
		// Tags carry the row index so that the shared click handlers know which row was clicked.
		exchangeButton.Tag = rp.index;
		sourceRefreshButton.Tag = rp.index;
		destRefreshButton.Tag = rp.index;
		source.Tag = new iconInfo(rp.sourceID,rp.type);
		dest.Tag = new iconInfo(rp.destID,rp.type);
		cost1.Tag = new iconInfo(rp.cost1ID,rp.type);
		cost2.Tag = new iconInfo(rp.cost2ID,rp.type);
		exchangeButton.Click -= this.Exchange;
		exchangeButton.Click += this.Exchange;
		source.Click -= this.ShowInfo;
		source.Click += this.ShowInfo;
		dest.Click -= this.ShowInfo;
		dest.Click += this.ShowInfo;
		cost1.Click -= this.ShowInfo;
		cost1.Click += this.ShowInfo;
		cost2.Click -= this.ShowInfo;
		cost2.Click += this.ShowInfo;
	}
	
	void OnDestroy()
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ExchangeRefresh,RefreshResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_Exchange,ExchangeResult);
		for(int i = 0; i < rowPanelList.Length; ++i)
		{
			if(rowPanelList[i] == null)
				continue;
			UnboundRow(rowPanelList[i]);
		}
	}
	/// <summary>
	/// Checks remaining chances first, then the available flag, and only then sends the one-based
	/// slot number.
	/// </summary>
	public void Exchange(dfControl control, dfMouseEventArgs mouseEvent)
	{
		int index = (int)control.Tag;
		if(rowList[index].exchangeChance == 0)
		{
			CommonUtil.DisplayHint("exchange_chance_depleted");
			return;
		}
		if(rowList[index].available == false)
		{
			CommonUtil.DisplayHint("exchange_condition_not_reached");
			return;
		}
		Dictionary<string,object> _msg = new Dictionary<string,object>();
		_msg["slot"] = rowList[index].index+1;
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_RequestExchange,_msg);
	}
	/// <summary>
	/// A free refresh is requested at once. A paid one first checks gold coins, then opens a
	/// confirm box whose OK runs RequestSourceRefresh.
	/// </summary>
	public void SourceRefresh(dfControl control, dfMouseEventArgs mouseEvent)
	{
		int index = (int)control.Tag;
		refreshIndex = index;
		if(rowList[index].sourceRefresh == true)
		{
			RequestSourceRefresh();
		}
		else
		{
			if(GameData.roleProperty.GoldCoin < refreshCostGold)
			{
				CommonUtil.DisplayHint("notenoughgoldcoin");
				return;
			}
			MessageBoxUIHandle.ClickOK = RequestSourceRefresh;
			MessageBoxUIHandle.ShowMessageBox("exchange_confirm_tip","tip_title",string.Empty,string.Empty,2,2,refreshCostGold,string.Empty,0);
		}
	}
	
	void RequestSourceRefresh()
	{
		// Shows the wait indicator; RefreshResult stops it when the reply arrives.
		WaitUIHandle.Start(20,"wait_server_tip_default");
		Dictionary<string,object> _msg = new Dictionary<string,object>();
		_msg["slot"] = rowList[refreshIndex].index+1;
		_msg["is_source"] = true;
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_RequestExchangeRefresh,_msg);
	}
	
	/// <summary>
	/// Same flow as SourceRefresh, except that the paid path goes straight to the confirm box
	/// without a gold check here.
	/// </summary>
	public void DestRefresh(dfControl control, dfMouseEventArgs mouseEvent)
	{
		int index = (int)control.Tag;
		refreshIndex = index;
		if(rowList[index].destRefresh == true)
		{
			RequestDestRefresh();
		}
		else
		{
			MessageBoxUIHandle.ClickOK = RequestDestRefresh;
			MessageBoxUIHandle.ShowMessageBox("exchange_confirm_tip","tip_title",string.Empty,string.Empty,2,2,refreshCostGold,string.Empty,0);
		}
	}

	void RequestDestRefresh()
	{
		WaitUIHandle.Start(20,"wait_server_tip_default");
		Dictionary<string,object> _msg = new Dictionary<string,object>();
		_msg["slot"] = rowList[refreshIndex].index+1;
		_msg["is_source"] = false;
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_RequestExchangeRefresh,_msg);
	}
	public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
	{
		iconInfo _info = (iconInfo)control.Tag;
		CommonUtil.ShowInfo(_info.obejctType,_info.typeID);
	}
	
	/// <summary>
	/// response_type arrives as a string; 0 means success. On any other value only the wait
	/// indicator stops, and rows and panels stay unchanged.
	/// </summary>
	public void RefreshResult(Dictionary<string,object> msg)
	{
		WaitUIHandle.Stop(false);
		if(Convert.ToInt32(msg["response_type"] as string) == 0)
		{
			UpdateData(msg);
			Refresh();
		}
	}
	/// <summary>
	/// On success, the hint shows after the data is parsed again and before the rows are redrawn
	/// with the new counts.
	/// </summary>
	public void ExchangeResult(Dictionary<string,object> msg)
	{
		WaitUIHandle.Stop(false);
		if(Convert.ToInt32(msg["response_type"] as string) == 0)
		{
			UpdateData(msg);
			CommonUtil.DisplayHint("exchange_success");
			Refresh();
		}
	}
	/// <summary>
	/// Unregisters itself first, so one data reply builds exactly one panel.
	/// </summary>
	public static void InitResult(Dictionary<string,object> msg)
	{
		WaitUIHandle.Stop(false);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ExchangeData,InitResult);
		dfControl ui = root.AddPrefabWithPosition("UIPanel/HuoDong/Exchange/ExchangeRootPanel",new Vector3(0,0,0));
		ExchangeUIHandle handle = ui.gameObject.AddComponent<ExchangeUIHandle>();
		handle.Init(msg);
		HuoDongListUI._HotDot();
	}
	public static void Create(dfControl r)
	{
		root = r;
		Dictionary<string,object> _msg = new Dictionary<string,object>();
		_msg.Add("flag",1);
		// Unregistering before registering keeps a single subscription if Create runs again before
		// the reply arrives.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ExchangeData,InitResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_ExchangeData,InitResult);
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_RequestExchangeData,_msg);
	}

	/// <summary>
	/// True only while ExchangeRequestCount is 0.
	/// </summary>
	public static bool GetHotDotState()
	{
	    if(GameData.roleProperty.ExchangeRequestCount == 0)
	    {
	        return true;
	    }
	    return false;
	}
}
