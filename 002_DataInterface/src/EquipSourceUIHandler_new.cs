/*
 * Shows the ways to obtain the item type in EquipTypeID, in up to three slots per group across
 * three panels: tollgate, shop and activity. Start loads the grouped config and finds the panels,
 * then fills each one. Each slot stores its entry in Tag and routes clicks to
 * SourceUtil.OnJumpSourceTarget. OnDestroy detaches those handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EquipSourceUIHandler_new : MonoBehaviour {
	public int EquipTypeID;//物品类型ID

	/// <summary>
	/// Keyed by the int value of eSourceType and filled once in Start.
	/// </summary>
	Dictionary<int,List<tagSourceData>> SourceList;//获取所有途径列表

	private dfControl tollgate;//领主
	private dfControl shop;//商店
	private dfControl activity;//活动

	//显示所有的途径数据
	private void ShowAllSourceInfo()
	{
		ShowOneSourceInfo(tollgate,eSourceType.Tollgate);
		ShowOneSourceInfo(shop,eSourceType.Shop);
		ShowOneSourceInfo(activity,eSourceType.Activity);
	}

	//显示指定类型的途径数据
	private void ShowOneSourceInfo(dfControl panel,eSourceType SourceType)
	{
		bool Visible = true;
		//获取数据
		List<tagSourceData> DataList;
		// A type missing from the config counts as an empty list, so all three slots hide and
		// "empty" shows.
		if(SourceList.ContainsKey((int)SourceType))
		{
			DataList = SourceList[(int)SourceType];
		}
		else
		{
			DataList = new List<tagSourceData>();
		}

		//设置数据
		for(int i=0;i<3;i++)
		{
			// Slots are children named "0" to "2", so a type with 5 entries shows only the first
			// 3.
			dfControl parent = panel.Find(i.ToString());
			parent.IsVisible = i<DataList.Count;	//显示有数据

			//注册事件
			parent.Click += SourceUtil.OnJumpSourceTarget;

			if(i<DataList.Count)
			{
				// Visible stays true only when the list is empty, so the "empty" child shows just
				// then.
				Visible = false;	//显示无数据
				//设置内容
				tagSourceData Item = DataList[i];
				parent.Tag = Item;

				//显示描述文字
				((parent.Find("Label") as dfLabel) ).Text = SourceUtil.GetSourceName((int)SourceType,Item.MainIndex,Item.SubIndex);
			}
		}

		//该分类无数据
		panel.Find("empty").IsVisible = Visible;
	}

	//清除指定类型的事件
	private void ClearOneSourceHandle(dfControl panel,eSourceType SourceType)
	{
		for(int i=0;i<3;i++)
		{
			dfControl Child = panel.Find(i.ToString());
			Child.Click -= SourceUtil.OnJumpSourceTarget;
		}
	}

	//清除所有事件
	private void ClearSourceHandle()
	{
		ClearOneSourceHandle(tollgate,eSourceType.Tollgate);
		ClearOneSourceHandle(shop,eSourceType.Shop);
		ClearOneSourceHandle(activity,eSourceType.Activity);
	}

	void OnDestroy()
	{
		ClearSourceHandle();
	}

	// Use this for initialization
	void Start () {
		SourceList = SourceUtil.GetSourceConfig(EquipTypeID);

		tollgate = gameObject.transform.Find("tollgate").GetComponent<dfControl>();
		shop = gameObject.transform.Find("shop").GetComponent<dfControl>();
		activity = gameObject.transform.Find("activity").GetComponent<dfControl>();

		ShowAllSourceInfo();
	}

}
