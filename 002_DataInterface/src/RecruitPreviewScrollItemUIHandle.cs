/*
 * Builds one entry of a recruit preview scroll list. Create adds the PreviewScrollItem prefab to a
 * scroll panel, attaches this component, and calls Init to fill the icon, category, quality and
 * name from a preview info. Init relies on Awake having already set _sprIcon. Clicking the icon
 * opens the info view for the entry's type id, and OnDestroy unhooks that click.
 */
using System.Collections.Generic;
using UnityEngine;
public class RecruitPreviewScrollItemUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Icon
	}

	private dfSprite _sprIcon;

	private dfSprite _sprCategory;

	private dfSprite _sprQulity;

	private dfLabel _lblName;

	private DataInterface.RecruitPreviewInfo _info;

	/// <summary>
	/// Maps each tag to its control so OnDestroy can unsubscribe the handler from every control
	/// that Awake subscribed.
	/// </summary>
	private Dictionary<RecruitPreviewScrollItemUIHandle.eCtlTags, dfControl> _clickCtls = new Dictionary<RecruitPreviewScrollItemUIHandle.eCtlTags, dfControl>();

	private void Awake()
	{
		Dictionary<RecruitPreviewScrollItemUIHandle.eCtlTags, string> ctlPaths = new Dictionary<RecruitPreviewScrollItemUIHandle.eCtlTags, string>
		{

			{
				RecruitPreviewScrollItemUIHandle.eCtlTags.Icon,
				"Icon"
			}
		};
		GameObject itemGo = base.gameObject;
		foreach (KeyValuePair<RecruitPreviewScrollItemUIHandle.eCtlTags, string> ctlPath in ctlPaths)
		{
			RecruitPreviewScrollItemUIHandle.eCtlTags key = ctlPath.Key;
			dfControl tagCtl = itemGo.FindCtl(ctlPath.Value);
			// The enum is stored in Tag so the shared CtlClickHandler can tell which control was
			// clicked.
			tagCtl.Tag = key;
			tagCtl.Click += new MouseEventHandler(this.CtlClickHandler);
			this._clickCtls.Add(key, tagCtl);
		}
		this._sprIcon = (this._clickCtls[RecruitPreviewScrollItemUIHandle.eCtlTags.Icon] as dfSprite);
	}

	private void Init(DataInterface.RecruitPreviewInfo info)
	{
		this._info = info;
		GameObject itemGo = base.gameObject;
		// Unlike the icon, which comes from Awake, these controls are looked up here each time
		// Init runs.
		this._sprCategory = (itemGo.FindCtl("Icon/Piece") as dfSprite);
		this._sprQulity = (itemGo.FindCtl("Name/Quality") as dfSprite);
		this._lblName = (itemGo.FindCtl("Name") as dfLabel);
		CommonUtil.SetIcon(this._sprIcon, 4, this._info.TypeId, false);
		// Category and Quality must be keys of these HeroInfoSlot tables, or the dictionary
		// indexer throws KeyNotFoundException.
		this._sprCategory.SetSpriteName(HeroInfoSlot.CateToIcon[this._info.Category]);
		this._sprQulity.SetSpriteName(HeroInfoSlot.CateToSprite[this._info.Quality]);
		this._lblName.SetText(this._info.Name);
	}

	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		// Tag holds the boxed enum set in Awake, and it is unboxed through its underlying int.
		RecruitPreviewScrollItemUIHandle.eCtlTags clickedTag = (RecruitPreviewScrollItemUIHandle.eCtlTags)((int)ctl.Tag);
		Print.P(new object[]
		{
			"CtlClickHandler",
			clickedTag
		});
		switch (clickedTag)
		{
		case RecruitPreviewScrollItemUIHandle.eCtlTags.Icon:
			// Passes the same object kind 4 that Init gives SetIcon, together with this entry's
			// type id.
			CommonUtil.ShowInfo(4, this._info.TypeId);
			break;
		}
	}

	private void OnDestroy()
	{
		foreach (dfControl clickCtl in this._clickCtls.Values)
		{
			// A new delegate removes the earlier subscription because delegates compare equal when
			// target and method match.
			clickCtl.Click -= new MouseEventHandler(this.CtlClickHandler);
		}
	}

	public static void Create(dfScrollPanel fatherScp, DataInterface.RecruitPreviewInfo info)
	{
		// Init is private, so Create is the path that attaches and fills an item.
		dfControl itemCtl = fatherScp.AddPrefab("UIPanel/JiuGuan/PreviewScrollItem");
		RecruitPreviewScrollItemUIHandle itemHandle = itemCtl.AddComponent<RecruitPreviewScrollItemUIHandle>();
		itemHandle.Init(info);
	}
}
