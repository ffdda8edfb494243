/*
 * Shows an info panel for one jewellery item, with detail, upgrade and where-to-get tabs, and
 * sends upgrade requests to the server. Create loads the panel and grey background prefabs,
 * attaches this component, keeps a weak reference to it and calls Init. Init must run InitCtls
 * first so the cached controls exist before the entry type picks the item data, the visible
 * buttons and the opening tab. SetCommonInfo and SetPropertyNameAndValue fill the labels from the
 * item config, the owned item's data and unlocked talents, and also store the upgrade costs that
 * SendMsg checks. A successful upgrade response refreshes the same labels and plays an effect, and
 * OnDestroy undoes the click and message registrations, runs the callback and releases the fight
 * power block taken in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class JewelleryInfoUIHandle : MonoBehaviour
{
	/// <summary>
	/// Stored in each clickable control's Tag by InitCtls, so CtlClickHandler can tell which button
	/// raised a click.
	/// </summary>
	private enum eCtlTags
	{
		Close,
		GetWay,
		Upgrade,
		Detail,
		Change,
		Upgrade2,
		DoUpgrade
	}

	private const int _SkillCount = 3;

	private const int _PropertyCount = 3;

	private const int _UpgradePropertyCount = 2;

	private dfGUIManager _dfMgr;

	private int _typeId;

	private eEquipInfoEnterType _enterType;

	private bool _fromZhenRong2;

	private Callback _callback;

	private ItemConfig _itemConfig;

	private ItemProperty _itemProperty;

	/// <summary>
	/// Upgrade costs for the current level, set by SetPropertyNameAndValue when the item is below
	/// its top level and checked by SendMsg before a request is sent.
	/// </summary>
	private int _costSilver;

	/// <summary>
	/// Required count of the item type 1090016. SendMsg compares it with the count owned by the
	/// player.
	/// </summary>
	private int _costCopper;

	/// <summary>
	/// One slot per talent. SetCommonInfo hides all three and then shows one for each entry of
	/// talent_list.
	/// </summary>
	private dfControl[] _pnlSkills = new dfControl[3];

	private dfSprite[] _sprSkillOns = new dfSprite[3];

	private dfLabel[] _lblSkillNames = new dfLabel[3];

	private dfLabel[] _lblSkillDescs = new dfLabel[3];

	private dfLabel[] _lblSkillOpenLevels = new dfLabel[3];

	/// <summary>
	/// Despite the name, this light green is the colour of unlocked talents. SetCommonInfo uses it
	/// when the item's level reaches the talent's level.
	/// </summary>
	private Color32 _skillOffColor = new Color32(122, byte.MaxValue, 122, byte.MaxValue);

	/// <summary>
	/// Grey colour that SetCommonInfo gives to talents that are still locked.
	/// </summary>
	private Color32 _skillOnColor = new Color32(210, 210, 210, byte.MaxValue);

	private dfLabel[] _lblPropertyValues = new dfLabel[3];

	private dfLabel[] _lblPropertyDescs = new dfLabel[3];

	/// <summary>
	/// The upgrade tab has only two property rows, so only the first two property positions are
	/// mirrored here.
	/// </summary>
	private dfLabel[] _lblUpgradePropertyValues = new dfLabel[2];

	private dfLabel[] _lblUpgradePropertyDescs = new dfLabel[2];

	private dfLabel[] _lblUpgradePropertyDeltas = new dfLabel[2];

	/// <summary>
	/// Grey background created next to the panel. Clear destroys it together with the panel, and
	/// clickBtnChange passes it on to AllEquipList.
	/// </summary>
	private dfControl _bkgCtl;

	private dfControl _mainCtl;

	private dfControl _pnlDetail;

	private dfControl _pnlUpgrade;

	private dfControl _pnlSource;

	private dfControl _pnlMask;

	private dfLabel _lblName;

	private dfLabel _lblDesc;

	private dfLabel _lblEquipOn;

	private dfLabel _lblLevel;

	private dfLabel _lblRarity;

	private dfSprite _sprIcon;

	private dfSprite _sprQuality;

	private dfSprite _sprLevel;

	private dfButton _btnGetWay;

	private dfButton _btnUpgrade;

	private dfButton _btnDetail;

	private dfButton _btnChange;

	private dfButton _btnDoUpgrade;

	private dfLabel _lblUpgradeLevel;

	private dfLabel _lblUpgradeLevelDelta;

	private dfLabel _lblSilverCost;

	private dfLabel _lblItemCost;

	private dfLabel _lblSilverTotal;

	private dfLabel _lblItemTotal;

	/// <summary>
	/// Filled by InitCtls. OnDestroy walks it to detach CtlClickHandler from every control it was
	/// attached to.
	/// </summary>
	private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

	/// <summary>
	/// Cortege type passed to Create and handed on unchanged to AllEquipList.Create when the Change
	/// button is pressed.
	/// </summary>
	private int equipCortegeTypeID;

	/// <summary>
	/// Holds the component added by Create. Instance resolves it, and the reference is replaced
	/// each time Create runs.
	/// </summary>
	private static WeakReference _wrInstance;

	private void InitCtls()
	{
		// Child paths for the clickable buttons. Upgrade2 has no entry, so no control carries that
		// tag.
		Dictionary<eCtlTags, string> ctlNames = new Dictionary<eCtlTags, string>
		{
			{
				eCtlTags.Close,
				"EquipmentBasicCloseBtn"
			},
			{
				eCtlTags.GetWay,
				"EquipmentBasicBtn1"
			},
			{
				eCtlTags.Upgrade,
				"EquipmentBasicBtn2"
			},
			{
				eCtlTags.Detail,
				"EquipmentBasicBtn4"
			},
			{
				eCtlTags.Change,
				"EquipmentBasicBtn5"
			},
			{
				eCtlTags.DoUpgrade,
				"jewllery_qianghua_panel/Equipment_qianghua_Btn"
			}
		};
		GameObject gameObject = base.gameObject;
		_mainCtl = gameObject.GetdfControl();
		// Each control gets its tag and the shared click handler. A path that matches no child
		// fails here, because FindCtl's result is used without a null check.
		foreach (KeyValuePair<eCtlTags, string> ctlPath in ctlNames)
		{
			eCtlTags key = ctlPath.Key;
			dfControl ctl = gameObject.FindCtl(ctlPath.Value);
			ctl.Tag = key;
			ctl.Click += CtlClickHandler;
			_clickCtls.Add(key, ctl);
		}
		_btnGetWay = (_clickCtls[eCtlTags.GetWay] as dfButton);
		_btnDetail = (_clickCtls[eCtlTags.Detail] as dfButton);
		_btnUpgrade = (_clickCtls[eCtlTags.Upgrade] as dfButton);
		_btnChange = (_clickCtls[eCtlTags.Change] as dfButton);
		_btnDoUpgrade = (_clickCtls[eCtlTags.DoUpgrade] as dfButton);
		_pnlDetail = gameObject.FindCtl("jewllery_detail_panel");
		_pnlUpgrade = gameObject.FindCtl("jewllery_qianghua_panel");
		_pnlSource = gameObject.FindCtl("EquipSourcePanel");
		_pnlMask = gameObject.FindCtl("MaskPanel");
		_sprIcon = (gameObject.FindCtl("EquipmentBasicPicSprite") as dfSprite);
		_sprQuality = (gameObject.FindCtl("QualitySprite") as dfSprite);
		_sprLevel = (gameObject.FindCtl("EBFixedShuXing1/Sprite") as dfSprite);
		_lblName = (gameObject.FindCtl("EBMingCheng") as dfLabel);
		_lblDesc = (gameObject.FindCtl("EBBaoWuYuanFenPanel/EBDescText") as dfLabel);
		_lblEquipOn = (gameObject.FindCtl("EquipOn") as dfLabel);
		_lblLevel = (gameObject.FindCtl("EBFixedShuXing1/Value") as dfLabel);
		_lblRarity = (gameObject.FindCtl("EBFixedShuXing2/Value") as dfLabel);
		// Each skill row is found by its one-based suffix, skill_1 to skill_3, and its sprite and
		// labels are looked up under that row.
		for (int i = 0; i < 3; i++)
		{
			string path = "jewllery_detail_panel/suit_attr/skill_" + (i + 1);
			_pnlSkills[i] = gameObject.FindCtl(path);
			GameObject skillGo = _pnlSkills[i].gameObject;
			_sprSkillOns[i] = (skillGo.FindCtl("Sprite") as dfSprite);
			_lblSkillNames[i] = (skillGo.FindCtl("name") as dfLabel);
			_lblSkillDescs[i] = (skillGo.FindCtl("attr") as dfLabel);
			_lblSkillOpenLevels[i] = (skillGo.FindCtl("openLevel") as dfLabel);
		}
		for (int j = 0; j < 3; j++)
		{
			GameObject propertyGo = gameObject.FindGo($"attr_base/EBShuXing{j + 1}");
			_lblPropertyValues[j] = (propertyGo.FindCtl("Value") as dfLabel);
			_lblPropertyDescs[j] = (propertyGo.FindCtl("Desc") as dfLabel);
		}
		for (int k = 0; k < 2; k++)
		{
			GameObject upgradeGo = gameObject.FindGo($"jewllery_qianghua_panel/attr_base/EBShuXing{k + 1}");
			_lblUpgradePropertyValues[k] = (upgradeGo.FindCtl("Value") as dfLabel);
			_lblUpgradePropertyDescs[k] = (upgradeGo.FindCtl("Desc") as dfLabel);
			_lblUpgradePropertyDeltas[k] = (upgradeGo.FindCtl("Delta") as dfLabel);
		}
		_lblUpgradeLevel = (gameObject.FindCtl("jewllery_qianghua_panel/attr_base/EBlevelPanel/EBQHlevelLabel") as dfLabel);
		_lblUpgradeLevelDelta = (gameObject.FindCtl("jewllery_qianghua_panel/attr_base/EBlevelPanel/EBQHlevelLabel_enchanced") as dfLabel);
		_lblSilverCost = (gameObject.FindCtl("jewllery_qianghua_panel/qianghua_consume/silver_num") as dfLabel);
		_lblItemCost = (gameObject.FindCtl("jewllery_qianghua_panel/qianghua_consume/copper_num") as dfLabel);
		_lblSilverTotal = (gameObject.FindCtl("jewllery_qianghua_panel/jewllery_now_have/silver_num_total") as dfLabel);
		_lblItemTotal = (gameObject.FindCtl("jewllery_qianghua_panel/jewllery_now_have/copper_num_total") as dfLabel);
	}

	/// <summary>
	/// Entry point for every registered button. Init also calls it directly with a null event to
	/// open the first tab, and that works because InitCtls has already set the button's Tag.
	/// </summary>
	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		eCtlTags tag = (eCtlTags)ctl.Tag;
		Print.P("CtlClickHandler", tag);
		switch (tag)
		{
		case eCtlTags.Close:
			Clear();
			break;
		case eCtlTags.GetWay:
			clickBtnGetWay(ctl, null);
			break;
		case eCtlTags.Upgrade:
			clickBtnUpgrade(ctl, null);
			break;
		case eCtlTags.Detail:
			clickBtnDetail(ctl, null);
			break;
		case eCtlTags.Change:
			clickBtnChange(ctl, null);
			break;
		case eCtlTags.DoUpgrade:
			SendMsg();
			break;
		}
	}

	/// <summary>
	/// Undoes what Init and SendMsg set up, so a pending upgrade reply no longer reaches a
	/// destroyed component. The callback runs here, and the popBlockOff call matches the popBlockOn
	/// that Init makes for the same two entry types.
	/// </summary>
	private void OnDestroy()
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.kJewellery_Upgrade, RequestReceiver);
		foreach (dfControl ctl in _clickCtls.Values)
		{
			ctl.Click -= CtlClickHandler;
		}
		if (_callback != null)
		{
			_callback();
		}
		if (_enterType == eEquipInfoEnterType.BaoGuo || _enterType == eEquipInfoEnterType.ZhenRong)
		{
			FightPower.popBlockOff();
		}
	}

	/// <summary>
	/// Removes both the panel and its separate background. Destroying only the panel would leave
	/// the grey background on screen.
	/// </summary>
	private void Clear()
	{
		GameObjectExtensions.Destroy(base.gameObject, false);
		GameObjectExtensions.Destroy(_bkgCtl.gameObject, false);
	}

	private void ClickEquipmentBasicCloseBtn(dfControl control, dfMouseEventArgs args)
	{
		if (_callback != null)
		{
			_callback();
		}
	}

	/// <summary>
	/// Switches to the source tab. The upgrade panel is not hidden here, but Init shows the GetWay
	/// button only for TuJian, where the Upgrade button is hidden.
	/// </summary>
	private void clickBtnGetWay(dfControl control, dfMouseEventArgs args)
	{
		_btnDetail.SetBackgroundSprite("button2_3char");
		_btnGetWay.SetBackgroundSprite("button2_3char_pressed");
		_pnlDetail.SetVisible(value: false);
		_pnlSource.SetVisible(value: true);
	}

	private void clickBtnDetail(dfControl control, dfMouseEventArgs args)
	{
		_btnDetail.SetBackgroundSprite("button2_3char_pressed");
		_btnUpgrade.SetBackgroundSprite("button2_3char");
		_btnChange.SetBackgroundSprite("button2_3char");
		_btnGetWay.SetBackgroundSprite("button2_3char");
		_pnlDetail.SetVisible(value: true);
		_pnlUpgrade.SetVisible(value: false);
		_pnlSource.SetVisible(value: false);
	}

	private void clickBtnUpgrade(dfControl control, dfMouseEventArgs args)
	{
		_btnUpgrade.SetBackgroundSprite("button2_3char_pressed");
		_btnDetail.SetBackgroundSprite("button2_3char");
		_pnlSource.SetVisible(value: false);
		_pnlDetail.SetVisible(value: false);
		_pnlUpgrade.SetVisible(value: true);
	}

	/// <summary>
	/// Stops the wait indicator first, whatever the result. On a non-zero response type the handler
	/// stays registered, so a later reply to the same request type still reaches it.
	/// </summary>
	private void RequestReceiver(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		Print.P("RequestReceiver", msg);
		eMsgRequestType requestType = (eMsgRequestType)msg["request_type"].ToInt();
		eMsgResponseType responseType = (eMsgResponseType)msg["response_type"].ToInt();
		if (responseType != 0)
		{
			return;
		}
		WaitUIHandle.Stop(false);
		// Unregisters once the upgrade has succeeded. SendMsg registers again before each new
		// request.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.kJewellery_Upgrade, RequestReceiver);
		StartCoroutine(PlayJewelleryUpgradeEffect());
	}

	/// <summary>
	/// Rebuilds every label from the current _itemProperty before showing the effect, so the new
	/// level, values and costs appear straight away.
	/// </summary>
	private IEnumerator PlayJewelleryUpgradeEffect()
	{
		SetCommonInfo();
		GameObject UI_Boost_4_2 = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_Boost_4-2") as GameObject;
		UnityEngine.Object.Instantiate(UI_Boost_4_2);
		UI_Boost_4_2.SetLocalPosition(new Vector3(0f, 0f, 0f));
		// Only delays the end of the coroutine. Nothing runs after the wait.
		yield return new WaitForSeconds(1.5f);
	}

	/// <summary>
	/// Checks are done in order: top level, then the owned count of item 1090016, then silver. The
	/// first check that fails shows a hint or the buy-silver prompt and sends nothing.
	/// </summary>
	private void SendMsg()
	{
		if (_itemProperty.Level >= _itemProperty.TopLevel)
		{
			CommonUtil.DisplayHint("max_level_reached");
			return;
		}
		if (_costCopper > GameData.GetItemCountByType(1090016))
		{
			CommonUtil.DisplayHint("notenoughhammer");
			return;
		}
		if (_costSilver > GameData.roleProperty.SilverCoin)
		{
			MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
			MessageBoxUIHandle.ShowMessageBox("go_to_buy_sliver", "tip_title", string.Empty, string.Empty, 2, 1, 0, string.Empty, 0);
			return;
		}
		// Unregistering before registering keeps one handler attached even when the button is
		// pressed again before a reply arrives.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.kJewellery_Upgrade, RequestReceiver);
		MsgHandler.RegistRequestFun(eMsgRequestType.kJewellery_Upgrade, RequestReceiver);
		Dictionary<string, object> send_data = new Dictionary<string, object>
		{
			{
				"order",
				_itemProperty.EquipOrder
			},
			{
				"id",
				_itemProperty.ID
			}
		};
		Print.Pf("Upgrade Jewellery: order=[{0}], id=[{1}]", _itemProperty.EquipOrder, _itemProperty.ID.ToString());
		Network.SendCommonMsg(eMsgEventID.kJewellery_Upgrade, send_data);
	}

	/// <summary>
	/// Turns a server name written with underscores into an ItemPropertyDef name: each underscore
	/// and the lowercase letter after it become that letter in upper case, so "atk_speed" becomes
	/// "atkSpeed". Enum.Parse is case-sensitive and throws when no member has the resulting name.
	/// </summary>
	public static ItemPropertyDef ParseItemPropertyDef(string serverStr)
	{
		string input = regex.Replace(serverStr, (Match match) => match.Value.Substring(1).ToUpper());
		return (ItemPropertyDef)Enum.Parse(typeof(ItemPropertyDef), input);
	}

	/// <summary>
	/// Hands the panel and its background to AllEquipList through static fields, then opens the
	/// replacement list for the same equip slot and sub type.
	/// </summary>
	private void clickBtnChange(dfControl control, dfMouseEventArgs args)
	{
		AllEquipList.tempControl = _mainCtl;
		AllEquipList.tempBack = _bkgCtl;
		AllEquipList.Create(_dfMgr.gameObject, _itemProperty.EquipOrder, (ItemSubType)_itemProperty.Config.equipIndex, equipCortegeTypeID);
	}

	/// <summary>
	/// Property labels are filled first, so that in TuJian the level label set to 1 there is kept,
	/// because the level line below only runs when an owned item exists.
	/// </summary>
	private void SetCommonInfo()
	{
		SetPropertyNameAndValue();
		CommonUtil.SetIcon(_sprIcon, 5, _typeId);
		_lblName.SetText(CommonUtil.GetObjectName(5, _typeId));
		_lblName.SetQualityColor(_itemConfig.quality);
		_lblDesc.SetText(StrDict.GetObjectDesc(5, _typeId));
		CommonUtil.SetQualityIcon(_sprQuality, _itemConfig.quality);
		_lblRarity.SetText(_itemConfig.rarity);
		if (_itemProperty != null)
		{
			_lblLevel.SetText(CommonUtil.Strcat("{0}/{1}", _itemProperty.Level, _itemProperty.TopLevel));
		}
		for (int i = 0; i < 3; i++)
		{
			_pnlSkills[i].SetVisible(value: false);
		}
		// Talents beyond the third are skipped after an error is logged, because only three rows
		// exist.
		for (int j = 0; j < _itemConfig.talent_list.Count; j++)
		{
			if (j >= 3)
			{
				Print.P("Error More than three skills !!!");
				break;
			}
			_pnlSkills[j].SetVisible(value: true);
			dfLabel nameLabel = _lblSkillNames[j];
			dfLabel descLabel = _lblSkillDescs[j];
			dfLabel openLevelLabel = _lblSkillOpenLevels[j];
			int level = _itemConfig.talent_list[j].level;
			int effectId = _itemConfig.talent_list[j].effectId;
			nameLabel.SetText(CommonUtil.GetObjectName(100, effectId));
			TalismanTalentData talismanTalentData = TalismanTalentDetailConfig.talismanDic[effectId];
			descLabel.SetText(talismanTalentData.talentDesName);
			string openLevelText = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), level.ToString());
			openLevelLabel.SetText($"({openLevelText})");
			// Lays the row out left to right, with a 10-unit gap between labels. A name at x=0 and
			// 80 wide puts the description at x=90, and a description 120 wide then puts the open
			// level at x=220.
			Vector2 nameSize = nameLabel.GetSize();
			Vector3 namePosition = nameLabel.GetRelativePosition();
			Vector2 descSize = descLabel.GetSize();
			descLabel.RelativePosition = new Vector3(namePosition.x + nameSize.x + 10f, namePosition.y, namePosition.z);
			Vector3 descPosition = descLabel.RelativePosition;
			openLevelLabel.RelativePosition = new Vector3(descPosition.x + descSize.x + 10f, namePosition.y, namePosition.z);
			// With no owned item (TuJian) the level is taken as 1, so only talents that open at
			// level 1 show as lit.
			int currentLevel = 1;
			if (_itemProperty != null)
			{
				currentLevel = _itemProperty.Level;
			}
			if (currentLevel >= level)
			{
				_sprSkillOns[j].SetSpriteName("dianliang");
				nameLabel.SetColor(_skillOffColor);
				descLabel.SetColor(_skillOffColor);
				openLevelLabel.SetColor(_skillOffColor);
			}
			else
			{
				_sprSkillOns[j].SetSpriteName("dianhei");
				nameLabel.SetColor(_skillOnColor);
				descLabel.SetColor(_skillOnColor);
				openLevelLabel.SetColor(_skillOnColor);
			}
		}
	}

	/// <summary>
	/// showProperty holds three property ids under keys 1, 3 and 5, and a percent flag for each
	/// under keys 2, 4 and 6. A flag of 1 adds a % sign to that property's values.
	/// </summary>
	private void SetPropertyNameAndValue()
	{
		Dictionary<int, object> showProperty = DataInterface.TalismanListShowProperty.Instance.GetData(_typeId) as Dictionary<int, object>;
		int propertyId1 = showProperty[1].ToInt();
		int propertyId2 = showProperty[3].ToInt();
		int propertyId3 = showProperty[5].ToInt();
		int[] propertyIds = new int[3]
		{
			propertyId1,
			propertyId2,
			propertyId3
		};
		int[] percentFlagKeys = new int[3]
		{
			2,
			4,
			6
		};
		// TuJian has no owned item, so values come from the config through the base-property
		// mapping. An id with no mapping counts as 0 and is skipped.
		if (_enterType == eEquipInfoEnterType.TuJian)
		{
			_lblLevel.SetText(1);
			int i = 0;
			int labelIndex = 0;
			while (i < propertyIds.Length)
			{
				int basePropertyId = 0;
				if (TalismanFinalBaseProperty.FinalBasePropertyDict.ContainsKey(propertyIds[i]))
				{
					basePropertyId = TalismanFinalBaseProperty.FinalBasePropertyDict[propertyIds[i]];
				}
				Print.Pf("baseProperty{0} = [{1}]", i, basePropertyId);
				// Decrementing here and incrementing below leaves labelIndex unchanged for a
				// skipped property, so later properties close the gap. With ids {a, 0, c}, a fills
				// row 0 and c fills row 1.
				if (basePropertyId == 0)
				{
					labelIndex--;
				}
				else
				{
					string propertyName = StrDict.GetPropertyName(5, basePropertyId);
					_lblPropertyDescs[labelIndex].SetText(propertyName);
					float value = ItemProperty.getConfigValueByIndex(_itemConfig, basePropertyId);
					string valueText = value.ToString();
					if (showProperty[percentFlagKeys[i]].ToInt() == 1)
					{
						valueText = CommonUtil.Strcat("{0}%", value);
					}
					_lblPropertyValues[labelIndex].SetText(valueText);
				}
				i++;
				labelIndex++;
			}
		}
		else
		{
			// Each shown property starts with a talent bonus of 0. An unlocked talent then
			// replaces that value with its effectValue rather than adding to it, keyed by the
			// parsed property.
			Dictionary<int, float> talentValues = new Dictionary<int, float>();
			talentValues[propertyId1] = 0f;
			talentValues[propertyId2] = 0f;
			talentValues[propertyId3] = 0f;
			for (int j = 0; j < _itemConfig.talent_list.Count; j++)
			{
				if (j >= 3)
				{
					Debug.Log("Error More than three skills !!!");
					break;
				}
				if (_itemProperty.Level >= _itemConfig.talent_list[j].level)
				{
					int effectId = _itemConfig.talent_list[j].effectId;
					TalismanTalentData talismanTalentData = TalismanTalentDetailConfig.talismanDic[effectId];
					ItemPropertyDef key = ParseItemPropertyDef(talismanTalentData.effectProperty);
					talentValues[(int)key] = talismanTalentData.effectValue;
				}
			}
			string emptyText = "--";
			int propIndex = 0;
			int labelIndex = 0;
			while (propIndex < propertyIds.Length)
			{
				if (propertyIds[propIndex] == 0)
				{
					labelIndex--;
				}
				else
				{
					string propertyName = StrDict.GetPropertyName(5, propertyIds[propIndex]);
					_lblPropertyDescs[labelIndex].SetText(propertyName);
					// The per-level gain, looked up through the delta-property mapping. The
					// indexer throws if an id has no entry in that mapping.
					float deltaValue = DataInterface.JItemDeltaValue.GetDeltaValue(_typeId, TalismanFinalDeltaProperty.FinalDeltaPropertyDict[propertyIds[propIndex]]);
					float currentValue = talentValues[propertyIds[propIndex]];
					// The stored item value includes the talent bonus, so the bonus is subtracted
					// below. An item value of 150 with an unlocked talent worth 20 shows 130. With
					// no stored value the result is 0.
					if (_itemProperty.itemData.ContainsKey(propertyIds[propIndex]))
					{
						currentValue = _itemProperty.itemData[propertyIds[propIndex]].ToFloat();
					}
					Print.P("showPropertys", propIndex, currentValue);
					currentValue -= talentValues[propertyIds[propIndex]];
					Print.P("showPropertys", propIndex, currentValue);
					string deltaText = deltaValue.ToString();
					string valueText = currentValue.ToString();
					if (showProperty[percentFlagKeys[propIndex]].ToInt() == 1)
					{
						deltaText = CommonUtil.Strcat("{0}%", deltaValue);
						valueText = CommonUtil.Strcat("{0}%", currentValue);
					}
					_lblPropertyValues[labelIndex].SetText(valueText);
					// Only the first two property positions feed the upgrade tab's two rows, using
					// the same compacted labelIndex.
					if (propIndex < 2)
					{
						_lblUpgradePropertyValues[labelIndex].SetText(valueText);
						_lblUpgradePropertyDescs[labelIndex].SetText(propertyName);
						// At the top level no gain is possible, so the delta shows "--" instead of
						// "+value".
						if (_itemProperty.Level < _itemProperty.TopLevel)
						{
							_lblUpgradePropertyDeltas[labelIndex].SetText(CommonUtil.Strcat("+{0}", deltaText));
						}
						else
						{
							_lblUpgradePropertyDeltas[labelIndex].SetText(emptyText);
						}
					}
				}
				propIndex++;
				labelIndex++;
			}
			// ZhenRong2 shows no owner or upgrade data, and its Upgrade button is hidden by Init,
			// so the costs stay unset there.
			if (!_fromZhenRong2)
			{
				int equipOrder = _itemProperty.EquipOrder;
				if (!_fromZhenRong2 && GameData.EquipCortegeList.ContainsKey(equipOrder))
				{
					CortegeProperty cortegeProperty = GameData.EquipCortegeList[equipOrder];
					int typeID = cortegeProperty.typeID;
					string ownerName = string.Empty;
					// These two cortege type ids show the player's own name. Any other type shows
					// the name looked up for object type 4.
					switch (typeID)
					{
					case 110012000:
					case 110012001:
						ownerName = GameData.roleProperty.Name;
						break;
					default:
						ownerName = CommonUtil.GetObjectName(4, typeID);
						break;
					}
					_lblEquipOn.SetText(CommonUtil.Strcat(StrDict.GetStr("zhuangbeiyu_string"), ownerName));
				}
				int level = _itemProperty.Level;
				int rarity = _itemProperty.Config.rarity;
				_lblUpgradeLevel.SetText(CommonUtil.Strcat("{0}/{1}", level, _itemProperty.TopLevel));
				_lblSilverTotal.SetText(GameData.roleProperty.SilverCoin);
				_lblItemTotal.SetText(GameData.GetItemCountByType(1090016));
				if (_itemProperty.Level < _itemProperty.TopLevel)
				{
					// The cost depends on the item's rarity and current level. At the top level
					// the old cost values are kept, but SendMsg rejects top-level items before it
					// reads them.
					_costSilver = DataInterface.JJewelleryUpgradeCost.GetSilver(rarity, level);
					_costCopper = DataInterface.JJewelleryUpgradeCost.GetItem(rarity, level);
					_lblSilverCost.SetText(_costSilver);
					_lblItemCost.SetText(_costCopper);
					_lblUpgradeLevelDelta.SetText("+1");
				}
				else
				{
					_lblSilverCost.SetText(emptyText);
					_lblItemCost.SetText(emptyText);
					_lblUpgradeLevelDelta.SetText(emptyText);
				}
			}
		}
	}

	/// <summary>
	/// Sets up the panel for the given entry type. TuJian uses typeId alone with no owned item,
	/// ZhenRong2 uses the itemProperty passed in, and every other type looks the item up by id in
	/// GameData.itemList. If that lookup fails, it logs and returns before the config is loaded,
	/// the buttons are set or any text is filled.
	/// </summary>
	private void Init(dfGUIManager dfMgr, dfControl bkgCtl, eEquipInfoEnterType enterType, long id, int typeId, bool isUpgrade, Callback callback = null, ItemProperty itemProperty = null, int equipCortegeType = 0)
	{
		InitCtls();
		_dfMgr = dfMgr;
		_bkgCtl = bkgCtl;
		_callback = callback;
		_enterType = enterType;
		equipCortegeTypeID = equipCortegeType;
		if (enterType == eEquipInfoEnterType.TuJian)
		{
			_typeId = typeId;
			_itemProperty = null;
		}
		else if (enterType == eEquipInfoEnterType.ZhenRong2)
		{
			_itemProperty = itemProperty;
			_typeId = _itemProperty.typeID;
		}
		else
		{
			if (GameData.itemList.ContainsKey(id))
			{
				_itemProperty = GameData.itemList[id];
			}
			else
			{
				Print.Ef("Item Id is NOT in your item list !! id=[{0}]", id);
				return;
			}
			_typeId = _itemProperty.typeID;
		}
		_itemConfig = ItemProperty.GetItemConfig(_typeId);
		_fromZhenRong2 = (eEquipInfoEnterType.ZhenRong2 == enterType);
		// Button visibility by entry type: Detail for all but ZhenRong2, GetWay only for TuJian,
		// Upgrade for all but TuJian and ZhenRong2, and Change only for ZhenRong.
		_btnDetail.SetVisible(!_fromZhenRong2);
		_btnGetWay.SetVisible(!_fromZhenRong2 && eEquipInfoEnterType.TuJian == enterType);
		_btnUpgrade.SetVisible(!_fromZhenRong2 && eEquipInfoEnterType.TuJian != enterType);
		_btnChange.SetVisible(!_fromZhenRong2 && eEquipInfoEnterType.ZhenRong == enterType);
		// Opens the requested tab through the normal click path, so the buttons and panels end up
		// in the same state as after a real click.
		if (isUpgrade)
		{
			CtlClickHandler(_btnUpgrade, null);
		}
		else
		{
			CtlClickHandler(_btnDetail, null);
		}
		SetCommonInfo();
		GameObject gameObject = base.gameObject;
		EquipSourceUIHandler equipSourceUIHandler = gameObject.FindCtl("EquipSourcePanel").AddComponent<EquipSourceUIHandler>();
		equipSourceUIHandler.ShowObjectType = 5;
		equipSourceUIHandler.ShowTypeID = _typeId;
		equipSourceUIHandler.ClickType = eClickType.Talisman;
		// Paired with popBlockOff in OnDestroy for the same entry types.
		if (_enterType == eEquipInfoEnterType.BaoGuo || _enterType == eEquipInfoEnterType.ZhenRong)
		{
			FightPower.popBlockOn();
		}
	}

	/// <summary>
	/// Resolves the weak reference stored by Create. Create reads it right after setting it, to
	/// call Init.
	/// </summary>
	public static JewelleryInfoUIHandle Instance => _wrInstance.ToOrigin<JewelleryInfoUIHandle>(null);

	/// <summary>
	/// Entry type 3 adds both prefabs to the last active GUI manager at fixed positions, with the
	/// panel brought to the front. Other types attach them to rootGo's control, with the panel
	/// placed at a 170 vertical offset, and leave the manager passed to Init as null.
	/// </summary>
	public static void Create(GameObject rootGo, int enterType, long id, int typeId, bool isUpgrade, Callback callback = null, ItemProperty itemProperty = null, int equipCortegeType = 0)
	{
		dfGUIManager guiManager = null;
		dfControl bkgCtl;
		dfControl panelCtl;
		if (enterType == 3)
		{
			guiManager = dfGUIManager.ActiveManagers.LastOrDefault();
			GameObject panelPrefab = ResourceManager.Instance.LoadResource("UIPanel/PackagePrefab/JewlleryBasicPanel_fixed_backup") as GameObject;
			panelCtl = guiManager.AddPrefab(panelPrefab);
			GameObject bkgPrefab = ResourceManager.Instance.LoadResource("UIPanel/GreyBackGound") as GameObject;
			bkgCtl = guiManager.AddPrefab(bkgPrefab);
			bkgCtl.SetRelativePosition(-100f, -100f);
			panelCtl.BringToFront();
			panelCtl.SetRelativePosition(202f, 70f);
		}
		else
		{
			dfControl rootCtl = rootGo.GetdfControl();
			bkgCtl = rootCtl.AddPrefabConcentric("UIPanel/GreyBackGound");
			panelCtl = rootCtl.AddPrefabConcentricY("UIPanel/PackagePrefab/JewlleryBasicPanel_fixed_backup", 170f);
		}
		_wrInstance = new WeakReference(panelCtl.AddComponent<JewelleryInfoUIHandle>());
		Instance.Init(guiManager, bkgCtl, (eEquipInfoEnterType)enterType, id, typeId, isUpgrade, callback, itemProperty, equipCortegeType);
	}

	/// <summary>
	/// Matches an underscore followed by one lowercase ASCII letter. Used by ParseItemPropertyDef
	/// to turn underscore-separated names into camel case.
	/// </summary>
	private static Regex regex = new Regex("_[a-z]");
}
