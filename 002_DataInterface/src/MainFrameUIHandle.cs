/*
 * Builds the player status bar on its GameObject's dfControl and keeps it current. Create adds the
 * component and records a layout type, and Start then builds one of two layouts: type 1 with
 * portrait, name and combat power, or a compact one for any other value. Each layout loads its
 * prefabs, resolves named child controls into dfControlDic, fills them from GameData, tags the buy
 * buttons and subscribes to its own GameDataEvent refresh event. ButtonHandle opens the matching
 * purchase or player screen from the clicked control's tag. OnDestroy removes the subscriptions
 * using the same type test, so type must not change after Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

	internal class MainFrameUIHandle : MonoBehaviour
	{
		/// <summary>
		/// Read in both Start and OnDestroy; changing it in between makes OnDestroy remove the
		/// handler from the other layout's event and leaves this one subscribed.
		/// </summary>
		public int type;

		/// <summary>
		/// Maps the key used by the refresh and binding code to the child name passed to Find. The
		/// two layouts map some keys to different names, so the shared code can keep one key set.
		/// </summary>
		private Dictionary<string, string> dfNameDic;

		private Dictionary<string, dfControl> dfControlDic;

		/// <summary>
		/// Sets type right after AddComponent, which happens before Unity calls Start, so the
		/// chosen layout is in place when Start builds the UI.
		/// </summary>
		public static void Create(GameObject root, int type)
		{
			MainFrameUIHandle mainFrameUIHandle = root.AddComponent<MainFrameUIHandle>();
			mainFrameUIHandle.type = type;
		}

		/// <summary>
		/// Only has an effect if called before Start runs, since Start reads type once.
		/// </summary>
		public void Init(int type)
		{
			this.type = type;
		}

		private void Start()
		{
			// Only 1 selects the full layout; every other value, 0 included, falls to layout 2.
			if (this.type == 1)
			{
				this.InitPlayerProperty1();
			}
			else
			{
				this.InitPlayerProperty2();
			}
		}

		public void InitPlayerProperty2()
		{
			dfControl rootControl = base.gameObject.GetComponent<dfControl>();
			dfControl propertyPanel = rootControl.AddPrefab("UIPanel/MainUI/player_property2");
			dfControl wealthPanel = rootControl.AddPrefab("UIPanel/MainUI/player_wealth");
			// Offsets are relative to the root control; the wealth panel sits at the same spot in
			// both layouts.
			propertyPanel.RelativePosition = new Vector2(5f, 2f);
			wealthPanel.RelativePosition = new Vector2(373f, -5f);
			this.dfNameDic = new Dictionary<string, string>
			{
				{
					"vip_1",
					"vip_1"
				},
				{
					"vip_2",
					"vip_2"
				},
				{
					"vip",
					"vip"
				},
				{
					"exp",
					"exp"
				},
				{
					"exp_value",
					"exp_value"
				},
				{
					"level",
					"level"
				},
				{
					"energy_value",
					"energy_value"
				},
				{
					"energy_add",
					"energy_add"
				},
				{
					"strength_add",
					"strength_add"
				},
				{
					"strength_value",
					"strength_value"
				},
				{
					"sliver_value",
					"sliver_value"
				},
				{
					"sliver_add",
					"sliver_add"
				},
				{
					"gold_add",
					"gold_add"
				},
				{
					"gold_value",
					"gold_value"
				}
			};
			this.dfControlDic = new Dictionary<string, dfControl>();
			foreach (KeyValuePair<string, string> nameEntry in this.dfNameDic)
			{
				// Find's result is stored as is. Later accesses cast it with "as" to dfLabel or
				// dfSprite, so each named child must exist and have that type, or the property
				// access throws NullReferenceException.
				dfControl childControl = rootControl.Find(nameEntry.Value);
				this.dfControlDic.Add(nameEntry.Key, childControl);
			}
			// Refresh runs once right away so values show before the first event, and again on
			// each MainFrameRefresh_2 raise.
			this.Refresh_2();
			this.BlindClick2();
			GameDataEvent.MainFrameRefresh_2 += this.Refresh_2;
		}

		/// <summary>
		/// Copies current values into the cached controls. Energy and strength show against fixed
		/// maxima of 30 and 150, so current energy 12 reads "12/30". The exp percentage is
		/// truncated to an int, so a ratio of 0.456 shows "45%".
		/// </summary>
		public void Refresh_2()
		{
			(this.dfControlDic["sliver_value"] as dfLabel).Text = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.银币)).ToString();
			(this.dfControlDic["gold_value"] as dfLabel).Text = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.金币)).ToString();
			(this.dfControlDic["energy_value"] as dfLabel).Text = string.Format("{0}/{1}", GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.当前精力)), 30);
			(this.dfControlDic["strength_value"] as dfLabel).Text = string.Format("{0}/{1}", GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.当前体力)), 150);
			(this.dfControlDic["level"] as dfLabel).Text = GameData.PlayerLevel.ToString();
			dfSprite vipDigit1 = this.dfControlDic["vip_1"] as dfSprite;
			dfSprite vipDigit2 = this.dfControlDic["vip_2"] as dfSprite;
			dfSprite vipIcon = this.dfControlDic["vip"] as dfSprite;
			int vipLevel = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.当前VIP等级));
			// One-digit levels use only the first sprite: level 7 sets vip_1 to "7" and blanks
			// vip_2, while level 12 sets "1" and "2".
			if (vipLevel / 10 == 0)
			{
				vipDigit1.SpriteName = (vipLevel % 10).ToString();
				vipDigit2.SpriteName = string.Empty;
			}
			else
			{
				vipDigit1.SpriteName = (vipLevel / 10).ToString();
				vipDigit2.SpriteName = (vipLevel % 10).ToString();
			}
			(this.dfControlDic["exp"] as dfSprite).FillAmount = GameData.ExpRation;
			(this.dfControlDic["exp_value"] as dfLabel).Text = string.Format("{0}%", (int)(100f * GameData.ExpRation));
		}

		public void BlindClick2()
		{
			// The enum value stored in LuaTag is what ButtonHandle switches on, so one shared
			// handler serves every button.
			this.dfControlDic["gold_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuyGold);
			this.dfControlDic["gold_add"].Click += this.ButtonHandle;
			this.dfControlDic["sliver_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuySilver);
			this.dfControlDic["sliver_add"].Click += this.ButtonHandle;
			this.dfControlDic["energy_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuyEnergy);
			this.dfControlDic["energy_add"].Click += this.ButtonHandle;
			this.dfControlDic["strength_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuyStrength);
			this.dfControlDic["strength_add"].Click += this.ButtonHandle;
		}

		public void InitPlayerProperty1()
		{
			dfControl rootControl = base.gameObject.GetComponent<dfControl>();
			dfControl propertyPanel = rootControl.AddPrefab("UIPanel/MainUI/player_property");
			dfControl wealthPanel = rootControl.AddPrefab("UIPanel/MainUI/player_wealth");
			propertyPanel.RelativePosition = new Vector2(0f, -5f);
			wealthPanel.RelativePosition = new Vector2(373f, -5f);
			// Uses the same keys as layout 2 plus the portrait, name, combat power and clickable
			// panel. Here "vip" and "exp" point at differently named children, and
			// "player_property" resolves to the instantiated panel under its "(Clone)" name.
			this.dfNameDic = new Dictionary<string, string>
			{
				{
					"vip_1",
					"vip_1"
				},
				{
					"vip_2",
					"vip_2"
				},
				{
					"vip",
					"vip_icon"
				},
				{
					"exp",
					"exp_icon"
				},
				{
					"level",
					"level"
				},
				{
					"lv",
					"lv"
				},
				{
					"lv_1",
					"lv_1"
				},
				{
					"lv_2",
					"lv_2"
				},
				{
					"fight_cap_value",
					"fight_cap_value"
				},
				{
					"player_icon",
					"player_icon"
				},
				{
					"player_kuang",
					"player_kuang"
				},
				{
					"Player_Name",
					"Player_Name"
				},
				{
					"exp_value",
					"exp_value"
				},
				{
					"energy_value",
					"energy_value"
				},
				{
					"energy_add",
					"energy_add"
				},
				{
					"strength_add",
					"strength_add"
				},
				{
					"strength_value",
					"strength_value"
				},
				{
					"sliver_value",
					"sliver_value"
				},
				{
					"sliver_add",
					"sliver_add"
				},
				{
					"gold_add",
					"gold_add"
				},
				{
					"gold_value",
					"gold_value"
				},
				{
					"player_property",
					"player_property(Clone)"
				}
			};
			this.dfControlDic = new Dictionary<string, dfControl>();
			foreach (KeyValuePair<string, string> nameEntry in this.dfNameDic)
			{
				dfControl childControl = rootControl.Find(nameEntry.Value);
				this.dfControlDic.Add(nameEntry.Key, childControl);
			}
			this.Refresh_1();
			this.BlindClick1();
			GameDataEvent.MainFrameRefresh_1 += this.Refresh_1;
		}

		public void Refresh_1()
		{
			(this.dfControlDic["sliver_value"] as dfLabel).Text = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.银币)).ToString();
			(this.dfControlDic["gold_value"] as dfLabel).Text = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.金币)).ToString();
			(this.dfControlDic["energy_value"] as dfLabel).Text = string.Format("{0}/{1}", GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.当前精力)), 30);
			(this.dfControlDic["strength_value"] as dfLabel).Text = string.Format("{0}/{1}", GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.当前体力)), 150);
			(this.dfControlDic["fight_cap_value"] as dfLabel).Text = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.战斗力)).ToString();
			dfSprite lvDigit1 = this.dfControlDic["lv_1"] as dfSprite;
			dfSprite lvDigit2 = this.dfControlDic["lv_2"] as dfSprite;
			dfSprite lvIcon = this.dfControlDic["lv"] as dfSprite;
			dfSprite vipDigit1 = this.dfControlDic["vip_1"] as dfSprite;
			dfSprite vipDigit2 = this.dfControlDic["vip_2"] as dfSprite;
			dfSprite vipIcon = this.dfControlDic["vip"] as dfSprite;
			dfSprite playerIcon = this.dfControlDic["player_icon"] as dfSprite;
			// Fills the portrait sprite through CommonUtil.SetIcon, using an id read from the role
			// properties.
			CommonUtil.SetIcon(playerIcon, Convert.ToInt32(ObjectType.英雄), GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.头像)), false);
			(this.dfControlDic["Player_Name"] as dfLabel).Text = GameData.roleProperty.Name;
			int vipLevel = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.当前VIP等级));
			if (vipLevel / 10 == 0)
			{
				vipDigit1.SpriteName = (vipLevel % 10).ToString();
				vipDigit2.SpriteName = string.Empty;
			}
			else
			{
				vipDigit1.SpriteName = (vipLevel / 10).ToString();
				vipDigit2.SpriteName = (vipLevel % 10).ToString();
			}
			(this.dfControlDic["level"] as dfLabel).Text = GameData.PlayerLevel.ToString();
			(this.dfControlDic["exp"] as dfSprite).FillAmount = GameData.ExpRation;
			(this.dfControlDic["exp_value"] as dfLabel).Text = string.Format("{0}%", (int)(100f * GameData.ExpRation));
		}

		public void BlindClick1()
		{
			this.dfControlDic["gold_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuyGold);
			this.dfControlDic["gold_add"].Click += this.ButtonHandle;
			this.dfControlDic["sliver_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuySilver);
			this.dfControlDic["sliver_add"].Click += this.ButtonHandle;
			this.dfControlDic["energy_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuyEnergy);
			this.dfControlDic["energy_add"].Click += this.ButtonHandle;
			this.dfControlDic["strength_add"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.BuyStrength);
			this.dfControlDic["strength_add"].Click += this.ButtonHandle;
			// Only this layout makes the whole property panel clickable, which opens the player
			// screen.
			this.dfControlDic["player_property"].LuaTag = Convert.ToInt32(MainFrameUIHandle.eButtonType.PlayerCenter);
			this.dfControlDic["player_property"].Click += this.ButtonHandle;
		}

		public void ButtonHandle(dfControl control, dfMouseEventArgs mouseEvent)
		{
			// Casts the tag set by BlindClick1 or BlindClick2 back to the enum; a tag outside the
			// enum matches no case and opens nothing.
			switch ((MainFrameUIHandle.eButtonType)control.LuaTag)
			{
			case MainFrameUIHandle.eButtonType.PlayerCenter:
				PlayerInfoUIHandle.Create(base.gameObject);
				break;
			case MainFrameUIHandle.eButtonType.BuyGold:
				ChargeUIHandle.Create(base.gameObject.GetComponent<dfControl>(), 0f);
				break;
			case MainFrameUIHandle.eButtonType.BuySilver:
				BuySilverUIHandle.Create(true);
				break;
			case MainFrameUIHandle.eButtonType.BuyEnergy:
				// Energy and strength share one purchase screen, told apart by the second
				// argument: 2 for energy, 1 for strength.
				BuyItemUIHandle.Create(base.gameObject, 2);
				break;
			case MainFrameUIHandle.eButtonType.BuyStrength:
				BuyItemUIHandle.Create(base.gameObject, 1);
				break;
			}
			// Runs for every click, including tags that matched no case.
			Tutorial.GetInstance().RemoveHint();
		}

		private void OnDestroy()
		{
			// Uses the same test as Start, so it removes the handler that was added for the layout
			// actually built.
			if (this.type == 1)
			{
				GameDataEvent.MainFrameRefresh_1 -= this.Refresh_1;
			}
			else
			{
				GameDataEvent.MainFrameRefresh_2 -= this.Refresh_2;
			}
			this.dfControlDic["gold_add"].Click -= this.ButtonHandle;
			this.dfControlDic["sliver_add"].Click -= this.ButtonHandle;
			this.dfControlDic["energy_add"].Click -= this.ButtonHandle;
			this.dfControlDic["strength_add"].Click -= this.ButtonHandle;
			// Only layout 1 bound the panel click.
			if (this.type == 1)
			{
				this.dfControlDic["player_property"].Click -= this.ButtonHandle;
			}
		}

		/// <summary>
		/// Implicit values 0 to 4 in declaration order; they travel as ints through LuaTag and are
		/// cast back in ButtonHandle.
		/// </summary>
		private enum eButtonType
		{
			PlayerCenter,
			BuyGold,
			BuyStrength,
			BuySilver,
			BuyEnergy
		}
	}
