/*
 * Builds the combine page of the collection panel from the server reply and the combine_prize
 * config. Create attaches the component and keeps the reply, and Start then runs InitData,
 * InitPanel and InitSlot in that order. InitSlot adds one left slot per config entry, shows each
 * slot's status and renders the first. ClickCombineLeftBtn fills the right side for a slot:
 * pictures of the objects the set needs, reward lines, attribute bonus lines and the claim button
 * state. ClickPrizeBtn asks the server for the reward of a status-2 set, and ReceiveResult marks
 * it 3 and shows the prizes. combinePrize, combineData, selectedCombineSlot and combineStatus are
 * shared across these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

class TuJianCombineUIHandle : MonoBehaviour
{
	/// <summary>
	/// Set by Create; Tujian checks it for null so this page is created once.
	/// </summary>
	public  static TuJianCombineUIHandle instance;
	//可用
	public Dictionary<string,System.Object> combineData;
	public Dictionary<string,System.Object> cortegeData;
	public Dictionary<string,System.Object> talismanData;
	public Dictionary<string,System.Object> euipmentData;
	public Dictionary<string,System.Object> MsgData;

	public dfLabel TuJianSelectLabel;
	public dfControl TuJianCombineLeftPanel;
	public dfControl combineDesPanel;
	public dfControl combineMiddlePanel;

	/// <summary>
	/// These two lists gain every picture hooked for clicks, over all slot selections, so OnDestroy
	/// can unhook each one.
	/// </summary>
	public List<dfControl> bindingControlCortege = new List<dfControl>();     //武将
	public List<dfControl> bindingControlItem = new List<dfControl>();	//装备/宝物
	public List<dfControl> bindingControlCombine = new List<dfControl>();  //fenlei
	dfLabel combineDescLabel;
	dfLabel combineDescLabel2;
	public dfControl CombineRightPicArea;
	public dfPanel ShouJiJiangLiPanel ;
	public dfButton ShouJiBtn ;
	public dfPanel ShuXingJiaChengPanel ;
	public dfScrollPanel TuJianCombineRightPanel;

	/// <summary>
	/// Each entry is one set: [0] maps an object type key to an array of ids, [1] holds
	/// attr_type/plus bonus objects, [2] holds reward objects with object_type, attach_type,
	/// attach_count and attach_level.
	/// </summary>
	JArray combinePrize;
	dfControl selectedCombineSlot;

	/// <summary>
	/// Indexed by a config quality value; index 0 is an empty sprite name.
	/// </summary>
	private readonly string[] qualityToSprite = {string.Empty, "wuhero", "sihero", "sanhero"};

	/// <summary>
	/// Status of the selected slot, written by ClickCombineLeftBtn and checked by ClickPrizeBtn.
	/// </summary>
	int combineStatus;

	public static void Create(dfControl root, Dictionary<string,System.Object> data)
	{
		instance = root.gameObject.AddComponent<TuJianCombineUIHandle>();
		instance.MsgData = data;
	}

	void Start () 
	{
		InitData();
		InitPanel();
		InitSlot();
	}

	#region privateFunction

	public void InitData()
	{
		// A missing key yields an empty dictionary, so the later ContainsKey and TryGetValue calls
		// on these fields still run.
		if(MsgData.ContainsKey("cortege_list"))
		{
			cortegeData = MsgData["cortege_list"] as Dictionary<string,System.Object>;
		}
		else
		{
			cortegeData = new Dictionary<string, object>();
		}
		
		if(MsgData.ContainsKey("talisman_list"))//法宝
		{
			talismanData = MsgData["talisman_list"] as Dictionary<string,System.Object>;
		}
		else
		{
			talismanData = new Dictionary<string, object>();
		}

		if(MsgData.ContainsKey("equip_list"))//装备
		{
			euipmentData = MsgData["equip_list"] as Dictionary<string,System.Object>;
		}
		else
		{
			euipmentData = new Dictionary<string, object>();
		}
		
		if(MsgData.ContainsKey("combine_status_list"))
		{
			combineData = MsgData["combine_status_list"] as Dictionary<string,System.Object>;
		}
		else
		{
			combineData = new Dictionary<string,System.Object>();
		}
	}

	public void InitPanel()
	{
		TuJianCombineLeftPanel = gameObject.transform.Find("TuJianCombineLeftPanel").gameObject.GetComponent<dfControl>();
		TuJianSelectLabel = gameObject.transform.Find("TuJianSelectLabel").gameObject.GetComponent<dfLabel>();
		combineDesPanel = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineDesPanel").gameObject.GetComponent<dfControl>();
		combineMiddlePanel = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineMiddlePanel").gameObject.GetComponent<dfControl>();
		CombineRightPicArea = gameObject.FindCtl("TuJianCombineRightPanel/CombineRightPicArea");
		TuJianCombineRightPanel = gameObject.transform.Find("TuJianCombineRightPanel").gameObject.GetComponent<dfScrollPanel>();

		combineDescLabel = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineDesPanel/TuJianCombineLabelOne").gameObject.GetComponent<dfLabel>();
		combineDescLabel2 = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineDesPanel/TuJianCombineLabelTwo").gameObject.GetComponent<dfLabel>();

		ShouJiJiangLiPanel = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineMiddlePanel/TuJianCombineShouJiJiangLiPanel").gameObject.GetComponent<dfPanel>();
		ShouJiBtn = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineMiddlePanel/TuJianShouJiBtn").gameObject.GetComponent<dfButton>();
		ShuXingJiaChengPanel = gameObject.transform.Find("TuJianCombineRightPanel/TuJianCombineMiddlePanel/TuJianCombineShuXingJiaChengPanel").gameObject.GetComponent<dfPanel>();
	}

	//condition panel
	public void InitSlot()
	{
		combinePrize = JSONConfigManager.GetArrayConfigData("combine_prize");
		dfControl firstSlot = null;
		for (int i = 0; i < combinePrize.Count; i ++)
		{
			var combineSlot = TuJianCombineLeftPanel.AddPrefab("UIPanel/TujianUI/CombineSlot") as dfControl;
			var slotLabel = combineSlot.Find("SlotLabel") as dfLabel;
			// The number and the string key are 1-based: the slot with i 0 reads "1. " followed by
			// the text for COMBINE_NAME_1.
			slotLabel.Text = string.Format("{0}. {1}", i + 1, StrDict.GetStr(string.Format("COMBINE_NAME_{0}", i + 1)));
			// Tag keeps the 0-based index that ClickCombineLeftBtn uses into combinePrize.
			combineSlot.Tag = i;
			combineSlot.Click += ClickCombineLeftBtn;
			bindingControlCombine.Add(combineSlot);
			if(firstSlot == null)
			{
				firstSlot = combineSlot;
			}
			var dot=combineSlot.Find("CombineDot") as dfControl;
			var status = combineSlot.Find("StateIcon") as dfSprite;
			object statusValue;
			// Status keys are 1-based strings ("1" for i 0); a set absent from combineData counts
			// as status 0.
			int s = combineData.TryGetValue((i+1).ToString(), out statusValue) ? System.Convert.ToInt32(statusValue) : 0;
			// Statuses 0 and 1 show no icon; 2 shows the done icon and the dot; 3 shows the done
			// icon without the dot.
			switch(s)
			{
			case 0:
				status.SpriteName = string.Empty;
				dot.IsVisible=false;
				break;
			case 1:
				status.SpriteName = string.Empty;
				dot.IsVisible=false;
				break;
			case 2:
				status.SpriteName = "wancheng";
				dot.IsVisible = true;
				break;
			case 3:
				status.SpriteName = "wancheng";
				dot.IsVisible=false;
				break;
			default:
				break;
			}
		}
		selectedCombineSlot = firstSlot;

		ShouJiBtn.Click += ClickPrizeBtn;

		// Called without a mouse event, so the early return in ClickCombineLeftBtn is skipped and
		// the first slot is rendered even though it is already selected.
		ClickCombineLeftBtn(firstSlot);
	}
	#endregion
#region Destructor
	void OnDestroy()
	{
		ShouJiBtn.Click -= ClickPrizeBtn;
		foreach( dfControl control in bindingControlCombine)
		{
			control.Click -= ClickCombineLeftBtn;
		}

		foreach( dfControl control in bindingControlItem)
		{
			control.Click -= ShowItemInfo;
		}

		foreach( dfControl control in bindingControlCortege)
		{
			control.Click -= ShowInfo;
		}
	}
#endregion
	public void ClickCombineLeftBtn(dfControl control, dfMouseEventArgs mouseEvent = null)
	{
		// A real click on the slot already shown does nothing, and calls with a null event always
		// redraw.
		if(control == selectedCombineSlot && mouseEvent != null)
		{
			return;
		}

		(selectedCombineSlot as dfPanel).BackgroundSprite= "huadongtiao1_new";
		(control as dfPanel).BackgroundSprite = "huadongtiao2_new";
		// Tag is the 0-based set index, so the status key is index + 1.
		int index =(int) control.Tag;
		selectedCombineSlot = control;

		TuJianCombineRightPanel.SetScrollPosition(0, 0);

		int picCount = 0;
		var cr = combineData;
		object statusValue;
		int s = cr.TryGetValue((index+1).ToString(), out statusValue) ? System.Convert.ToInt32(statusValue) : 0;
		combineStatus = s;
		var types = combinePrize[index][0] as JObject;
		CombineRightPicArea.RemoveAllControl();
		foreach (var type in types) 
		{
			var objs = type.Value as JArray;
			
			for(int i = 0; i < objs.Count; i ++)
			{
				picCount ++;
				int id = System.Convert.ToInt32(objs[i]);
				//图标

				var position = new Vector3((picCount - 1) % 3 * 130 + 20, (picCount - 1) / 3 * 135 + 5, 0);
				// Pictures run three to a row, 135 apart: the fourth picture (picCount 4) ends at
				// x 10, y 135 once RelativePosition is set below.
				var uiRoot = CombineRightPicArea.AddPrefabWithPosition("UIPanel/TujianUI/TuJianCombineRightPicSlotPanel",position);
				// Position is reset from the running picture count, so pictures of a later type
				// continue after those of earlier types.
				uiRoot.RelativePosition = new Vector3(10 + (picCount - 1) % 3 * 135, 0 + (picCount - 1) / 3 * 135);
				var pic = uiRoot.Find("TuJianCombineSlotPic") as dfSprite;
				var label = uiRoot.Find("TuJianCombinePicNameLabel") as dfLabel;
				// Status 0 hides what the set contains, showing "?????" and a sprite for the
				// object's quality; any other status shows the real name and icon and makes the
				// picture clickable.
				if(s!=0)
				{
					label.Text = CommonUtil.GetObjectName(System.Convert.ToInt32(type.Key), id);
					CommonUtil.SetIcon(pic, System.Convert.ToInt32(type.Key), id, false);
					var button = uiRoot.Find("TuJianCombineSlotPic");
					uiRoot.Tag = id;
					// Type key 4 is looked up as a cortege and opens ShowInfo; any other key is
					// looked up as an item and opens ShowItemInfo.
					if(System.Convert.ToInt32(type.Key) == 4 )
					{
						uiRoot.Click += ShowInfo;
						bindingControlCortege.Add(uiRoot);
					}
					else
					{
						uiRoot.Click += ShowItemInfo;
						bindingControlItem.Add(uiRoot);
					}
				}
				else
				{
					label.Text="?????";
					int qu=0;
					if(System.Convert.ToInt32(type.Key)==4)
					{
						qu=CortegeProperty.GetCortegeConfig(id).quality;
					}
					else
					{
						qu=ItemProperty.GetItemConfig(id).quality;
					}							
					pic.SpriteName=qualityToSprite[qu];
				}
				
				// A picture stays in color only when its id is a key in the owned equipment,
				// talisman or cortege data; otherwise it is grayed.
				if(euipmentData.ContainsKey(id.ToString()) || talismanData.ContainsKey(id.ToString()) || cortegeData.ContainsKey(id.ToString()))
				{
					pic.IsGray=false;
				}
				else
				{
					pic.IsGray=true;
				}						
			}
		}
		// The height allows 135 per row plus 10: seven pictures make 1 + 6 / 3 = 3 rows, giving
		// 415; with none, integer division of -1 by 3 gives 0, so 145.
		CombineRightPicArea.SetSizeY(135 * (1 + (picCount - 1) / 3) + 10);
		// Sets the height again, one less, after a short delay so the area gets a second size
		// change after the pictures are added.
		StartCoroutine(RefreshLate(CombineRightPicArea, 135 * (1 + (picCount - 1) / 3) + 10));
		combineDesPanel.gameObject.SetActive(true);
		combineMiddlePanel.gameObject.SetActive(true);

		TuJianCombineRightPanel.SetSizeY(417);

		ShouJiJiangLiPanel.RemoveAllControl();
		ShuXingJiaChengPanel.RemoveAllControl();
		TuJianSelectLabel.Text = StrDict.GetStr(string.Format("COMBINE_NAME_{0}", index + 1));
		//description
		combineDescLabel.Text = string.Format("{0}\n\n{1}", StrDict.GetStr(string.Format("COMBINE_DESC_{0}", index + 1)), StrDict.GetStr(string.Format("combine_desc1_{0}", index + 1)));
		combineDescLabel2.Text = string.Empty;

		//shoujijiangli
		var prizes = combinePrize[index][2] as JArray;
		var leftup = new Vector2(0, 60);
		for(int i = 0; i < prizes.Count; i ++)
		{
			var label = ShouJiJiangLiPanel.AddPrefab("UIPanel/TujianUI/TuJianSJJLDesLabel") as dfLabel;
			var prize = prizes[i] as JObject;
			string typeName = string.Empty;
			switch(System.Convert.ToInt32(prize["object_type"]))
			{
			case 5:
				typeName = CommonUtil.GetObjectName(5, System.Convert.ToInt32(prize["attach_type"]));
				break;
			case 12:
				typeName = StrDict.GetStr("money");
				break;
			case 11:
				typeName = StrDict.GetStr("gold");
				break;
			default:
				break;
			}
			label.Text = string.Format("{0} {1}", typeName, System.Convert.ToInt32(prize["attach_count"]).ToString());
			label.RelativePosition = leftup;
			leftup.y += 35;
		}

		//shuxingjiacheng
		var shuxings = combinePrize[index][1] as JArray;
		var middleup = new Vector2(15, 60);
		for(int i = 0; i < shuxings.Count; i ++)
		{
			var attr = shuxings[i] as JObject;
			var uiRoot = ShuXingJiaChengPanel.AddPrefab("UIPanel/TujianUI/TuJianCombineSXJCDesPanel");
			var label = uiRoot.Find("TuJianCombineSXJCLabelOneDes") as dfLabel;
			var number = uiRoot.Find("TuJianCombineSXJCLabelOne") as dfLabel;
			label.Text = StrDict.GetStr(CommonUtil.Strcat("cortege_property_{0}", System.Convert.ToInt32(attr["attr_type"])));
			number.Text = System.Convert.ToInt32(attr["plus"]).ToString();
			uiRoot.RelativePosition = middleup;
			middleup.y += 35;
		}

		// Statuses 0 and 1 show a grayed button, 2 an active one, and 3 hides it.
		if(combineStatus == 1 || combineStatus == 0)
		{
			ShouJiBtn.IsVisible = true;
			ShouJiBtn.IsGray = true;
		}
		else if(combineStatus == 2)
		{
			ShouJiBtn.IsVisible = true;
			ShouJiBtn.IsGray = false;
		}
		else if(combineStatus == 3)
		{
			ShouJiBtn.IsVisible = false;
		}
		TuJianCombineRightPanel.ResumeLayout();

	}


	IEnumerator RefreshLate(dfControl control, float v_y)
	{
		// Waits 0.06 seconds of scaled game time before resizing.
		yield return new WaitForSeconds(0.06f);

		control.SetSizeY(v_y - 1);
	}




	public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
	{
		CommonUtil.ShowInfo(4, (int)control.Tag);
	}

	public void ShowItemInfo(dfControl control, dfMouseEventArgs mouseEvent)
	{
		CommonUtil.ShowInfo(5, (int)control.Tag);
	}

	public void ClickPrizeBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Only status 2 sends a request; combine_type is the 1-based set number.
		if(combineStatus == 2)
		{
			MsgHandler.RegistRequestFun(eMsgRequestType.eRT_Tujian_Reward,ReceiveResult);
			var sendData = new Dictionary<string, System.Object>();
			sendData["combine_type"] = (int)(selectedCombineSlot.Tag) + 1;	
			Network.SendCommonMsg(eMsgEventID.eEModuleID_Tujian_Reward,sendData);
		}
	}
	
	public void ReceiveResult(Dictionary<string,System.Object> msg)
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eRT_Tujian_Reward,ReceiveResult);
		// Only response_type 0 changes anything. t_type is the 1-based set number, used as the
		// combineData key and, minus one, as the combinePrize index.
		if(System.Convert.ToInt32(msg["response_type"]) == 0)
		{
			int type = System.Convert.ToInt32(msg["t_type"]);
			ShouJiBtn.IsVisible = false;
			selectedCombineSlot.Find("CombineDot").IsVisible = false;
			// Status 3 here makes the set show as claimed when its slot is drawn again.
			combineData[type.ToString()] = 3;
			var prizes = combinePrize[type - 1][2] as JArray;
			var myPrize = new List<PrizeTable>();
			for (int i = 0; i < prizes.Count; i ++)
			{
				var prize = prizes[i] as JObject;
				var pt = new PrizeTable(System.Convert.ToInt32(prize["object_type"]), System.Convert.ToInt32(prize["attach_type"]), System.Convert.ToInt32(prize["attach_count"]), System.Convert.ToInt32(prize["attach_level"]));
				myPrize.Add(pt);
			}
			CommonUtil.DisplayPrize(gameObject,myPrize,"getprice");
		}
	}
}
