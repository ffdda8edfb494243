/*
 * Runs a skill-loadout panel. Create instantiates the panel prefab under a parent control and
 * attaches this component, and Unity's Start then finds the child controls, subscribes to server
 * messages and draws twelve skill icons in three rows of four. Dragging a learned icon onto a slot
 * sends an equip request, and clicking an icon opens an upgrade panel. Server replies arrive
 * through DealWithEquipSkillResult and DealWithUpdateSkillList, which redraw through UpdateUI.
 * UpdateUI rebuilds the three per-row dictionaries on every call, so the drag and click handlers
 * read the data from the latest redraw. The static showFlag stops a second panel from opening
 * until OnDestroy clears it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class SkillConfigUI : MonoBehaviour
{
    /// <summary>
    /// Set by Create. Start and the message handlers return early while it is null, and Close nulls
    /// it after destroying the panel.
    /// </summary>
    private GameObject root = null;
    private dfControl RootControl = null;
    private dfControl CloseBtn = null;
    private dfSprite CursorSprite = null;
    private dfLabel SlotLabel1 = null;
    private dfSprite SlotSprite1 = null;
    private dfSprite SlotQuan1 = null;
    private dfControl Slot1 = null;
    private dfLabel EnergyCost1 = null;
    private dfLabel SlotLabel2 = null;
    private dfSprite SlotSprite2 = null;
    private dfSprite SlotQuan2 = null;
    private dfControl Slot2 = null;
    private dfLabel EnergyCost2 = null;
    private dfLabel SlotLabel3 = null;
    private dfSprite SlotSprite3 = null;
    private dfSprite SlotQuan3 = null;
    private dfControl Slot3 = null;
    private dfLabel SlotLabel4 = null;
    private dfSprite SlotSprite4 = null;
    private dfSprite SlotQuan4 = null;
    private dfControl Slot4 = null;
    private dfLabel EnergyCost3 = null;
    private dfControl equip1 = null;
    private dfControl equip2 = null;
    private dfControl equip3 = null;
    private dfControl equip4 = null;
    private dfControl LightDown = null;
    private dfSprite Tab1 = null;
    private dfSprite Tab2 = null;
    private dfSprite TabBK1 = null;
    private dfSprite TabBK2 = null;
    private dfControl LinerBkg = null;
    private dfControl BotEdge1 = null;
    private dfControl BotEdge2 = null;
    private dfControl BotEdge3 = null;
    private dfCheckbox CheckBox1 = null;
    private dfCheckbox CheckBox2 = null;

    /// <summary>
    /// Start fills this with twelve entries. Entry (row - 1) * 4 + (column - 1) holds the icon for
    /// that row and column, and the rows take their data from damageSkillData, assistSkillData and
    /// compositiveSkillData in turn.
    /// </summary>
    private List<SkillConfigTree> skillList = new List<SkillConfigTree>();

    private SkillConfigCallback callback = null;

    private bool dragFlag = false;
    /// <summary>
    /// Holds 1 to 12, matching the Tag of the icon being dragged or last clicked. It is reset to 0
    /// after an equip reply, and DragSkillDropHandle ignores drops while it is 0.
    /// </summary>
    private int currentEquipSkillIndex = 0;
    private SkillProperty currentSkillInfo = null;

    /// <summary>
    /// Filled by SeperateSkill. Each dictionary is keyed by the column number (1 to 4) read from
    /// element 12 of the skill's skill_base row.
    /// </summary>
    private Dictionary<int, SkillProperty> damageSkillData = new Dictionary<int, SkillProperty>();
    private Dictionary<int, SkillProperty> assistSkillData = new Dictionary<int, SkillProperty>();
    private Dictionary<int, SkillProperty> compositiveSkillData = new Dictionary<int, SkillProperty>();

    /// <summary>
    /// Records the Tag (1 to 4) of the slot that was last dropped on.
    /// </summary>
    private int configSkillType = 1;

    private JObject skillBase = null;

    /// <summary>
    /// Static, so every instance shares it. It is true from Create until OnDestroy, and Create does
    /// nothing while it is set.
    /// </summary>
    public static bool showFlag = false;

    /// <summary>
    /// Builds the panel from the prefab at the parent's origin. It then gives this component its
    /// root, RootControl and callback before Unity calls Start, which needs root to be set.
    /// </summary>
    public static void Create(GameObject parent, SkillConfigCallback cb = null)
    {
        if (showFlag == true)
        {
            return;
        }

        dfControl parentControl = parent.GetComponent<dfControl>();
        dfControl mRootControl = parentControl.AddPrefabWithPosition("UIPanel/SkillConfigPrefab/SkillConfigTreePanel", new Vector3(0, 0, 0));
        mRootControl.BringToFront();
        mRootControl.gameObject.AddComponent<SkillConfigUI>();
        mRootControl.gameObject.GetComponent<SkillConfigUI>().RootControl = mRootControl;
        mRootControl.gameObject.GetComponent<SkillConfigUI>().root = mRootControl.gameObject;

        showFlag = true;
        mRootControl.gameObject.GetComponent<SkillConfigUI>().callback = cb;
    }

    public static bool isSkillConfigActive()
    {
        return showFlag;
    }

	// Use this for initialization
	void Start ()
    {
	    if (root == null)
        {
            return;
        }
        
        CloseBtn = RootControl.Find("CloseBtn");
        CloseBtn.Click += CloseBtnClickHandle;

        CheckBox1 = RootControl.Find("Checkbox1").GetComponent<dfCheckbox>();
        CheckBox1.CheckChanged += CheckChangedHandle;
        CheckBox2 = RootControl.Find("Checkbox2").GetComponent<dfCheckbox>();
        CheckBox2.CheckChanged += CheckChangedHandle;

        CursorSprite = RootControl.Find("CursorSprite").GetComponent<dfSprite>();
        SlotLabel1 = RootControl.Find("SlotLabel1").GetComponent<dfLabel>();
        SlotSprite1 = RootControl.Find("SlotSprite1").GetComponent<dfSprite>();
        SlotQuan1 = RootControl.Find("SlotQuan1").GetComponent<dfSprite>();
        Slot1 = RootControl.Find("Slot1");
        Slot1.DragDrop += DragSkillDropHandle;
        EnergyCost1 = RootControl.Find("EnergyCost1").GetComponent<dfLabel>();        

        SlotLabel2 = RootControl.Find("SlotLabel2").GetComponent<dfLabel>();
        SlotSprite2 = RootControl.Find("SlotSprite2").GetComponent<dfSprite>();
        SlotQuan2 = RootControl.Find("SlotQuan2").GetComponent<dfSprite>();
        Slot2 = RootControl.Find("Slot2");
        Slot2.DragDrop += DragSkillDropHandle;
        EnergyCost2 = RootControl.Find("EnergyCost2").GetComponent<dfLabel>();

        SlotLabel3 = RootControl.Find("SlotLabel3").GetComponent<dfLabel>();
        SlotSprite3 = RootControl.Find("SlotSprite3").GetComponent<dfSprite>();
        SlotQuan3 = RootControl.Find("SlotQuan3").GetComponent<dfSprite>();
        Slot3 = RootControl.Find("Slot3");
        Slot3.DragDrop += DragSkillDropHandle;

        SlotLabel4 = RootControl.Find("SlotLabel4").GetComponent<dfLabel>();
        SlotSprite4 = RootControl.Find("SlotSprite4").GetComponent<dfSprite>();
        SlotQuan4 = RootControl.Find("SlotQuan4").GetComponent<dfSprite>();
        Slot4 = RootControl.Find("Slot4");
        Slot4.DragDrop += DragSkillDropHandle;
        EnergyCost3 = RootControl.Find("EnergyCost3").GetComponent<dfLabel>();

        equip1 = RootControl.Find("equip1");
        equip2 = RootControl.Find("equip2");
        equip3 = RootControl.Find("equip3");
        equip4 = RootControl.Find("equip4");

        LightDown = RootControl.Find("LightDown");

        Tab1 = RootControl.Find("Tab1").GetComponent<dfSprite>();
        Tab2 = RootControl.Find("Tab2").GetComponent<dfSprite>();
        TabBK1 = RootControl.Find("TabBK1").GetComponent<dfSprite>();
        TabBK2 = RootControl.Find("TabBK2").GetComponent<dfSprite>();
        LinerBkg = RootControl.Find("LinerBkg");
        BotEdge1 = RootControl.Find("BotEdge1");
        BotEdge2 = RootControl.Find("BotEdge2");
        BotEdge3 = RootControl.Find("BotEdge3");

        // Equip replies for both request types go to the same handler, and Close unregisters all
        // three.
        MsgHandler.RegistEventFun(eMsgEventID.eMsg_SC_UpdateSkillList, DealWithUpdateSkillList);
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsg_CS_RequestEquipSkill, DealWithEquipSkillResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsg_SC_RequestEquipPVPSkill, DealWithEquipSkillResult);

        dfControl parentControl = root.GetComponent<dfControl>();        

        // Builds entries from children named Lock1 to Lock12, TreeSprite1 to TreeSprite12 and so
        // on. Each icon's Tag (1 to 12) is how the drag and click handlers find its row and
        // column.
        for (int i = 1; i < 13; ++i)
        {
            SkillConfigTree tree = new SkillConfigTree();

            tree.Lock = parentControl.Find(CommonUtil.Strcat("Lock{0}", i));
            tree.New = parentControl.Find(CommonUtil.Strcat("New{0}", i));
            tree.TreeSprite = parentControl.Find(CommonUtil.Strcat("TreeSprite{0}", i)).GetComponent<dfSprite>();
            tree.TreeSprite.Tag = i;
            tree.TreeSprite.Click += SkillIconClickHandle;
            tree.TreeSprite.DragStart += DragSkillStartHandle;
            tree.TreeSprite.DragEnd += DragSkillEndHandle;
            tree.TreeQuan = parentControl.Find(CommonUtil.Strcat("TreeQuan{0}", i));
            tree.TreeName = parentControl.Find(CommonUtil.Strcat("TreeName{0}", i)).GetComponent<dfLabel>();
            tree.TreeLevelColor = parentControl.Find(CommonUtil.Strcat("TreeLevelColor{0}", i)).GetComponent<dfLabel>();
            tree.TreeLevel = parentControl.Find(CommonUtil.Strcat("TreeLevel{0}", i)).GetComponent<dfLabel>();
            tree.TreeLevelIcon = parentControl.Find(CommonUtil.Strcat("TreeLevelIcon{0}", i));
            tree.TreeBubble = parentControl.Find(CommonUtil.Strcat("TreeBubble{0}", i));

            skillList.Add(tree);
        }

        // Slot tags 1 to 3 are sent as effect_type in equip requests. Slot4 is the slot used on
        // the other tab.
        Slot1.Tag = 1;
        Slot2.Tag = 2;
        Slot3.Tag = 3;
        Slot4.Tag = 4;

        skillBase = JSONConfigManager.GetConfigData("skill_base");
        // The cost labels show fixed numbers and are not read from config.
        EnergyCost1.Text = CommonUtil.Strcat(StrDict.GetStr("energy_cost"), 200);
        EnergyCost2.Text = CommonUtil.Strcat(StrDict.GetStr("energy_cost"), 500);
        EnergyCost3.Text = CommonUtil.Strcat(StrDict.GetStr("energy_cost"), 800);

        // The first redraw must come after all the lookups above, because UpdateUI reads Tab1, the
        // slot labels and the tree entries.
        UpdateUI();

        // The tutorial callbacks call the handlers without a control. That makes them use index 9,
        // the first icon of the third row.
        Tutorial.GetInstance().ProcessTutorial(22, new Tutorial.CallbackFunc[]{
            (_attr) =>{ DragSkillStartHandle(); },
            (_attr) =>{ DragSkillEndHandle(); },
            (_attr) =>{ SkillIconClickHandle(); }
        }, null, new dfControl[] { CursorSprite.GetComponent<dfControl>() });
        Tutorial.GetInstance().ProcessExtra(9, 2);
    }

    /// <summary>
    /// Rebuilds the three dictionaries from GameData.skillList. Element 5 of a skill's skill_base
    /// row picks the dictionary (1, 2 or 3; any other value is skipped), and element 12 becomes the
    /// key. Every skill id must have a skill_base row. Two skills of the same type with the same
    /// element 12 make Dictionary.Add throw.
    /// </summary>
    private void SeperateSkill()
    {
        damageSkillData.Clear();
        assistSkillData.Clear();
        compositiveSkillData.Clear();

        foreach (KeyValuePair<int, SkillProperty> pair in GameData.skillList)
        {
            int soltVal = pair.Key;
            JArray skillData = (JArray)skillBase[soltVal.ToString()];

            int skillType = Convert.ToInt32(skillData[5]);
            int index = Convert.ToInt32(skillData[12]);

            if (skillType == 1)
            {
                damageSkillData.Add(index, pair.Value);
            }
            else if (skillType == 2)
            {
                assistSkillData.Add(index, pair.Value);
            }
            else if (skillType == 3)
            {
                compositiveSkillData.Add(index, pair.Value);
            }
        }
    }

    void Update ()
    {
        if (dragFlag == true)
        {
            // Converts the mouse position into GUI coordinates through the panel's manager. It
            // then places the cursor icon 60 units less on both axes, so the dragged icon follows
            // the pointer every frame.
            Vector2 pos = CloseBtn.GetManager().ScreenToGui(Input.mousePosition);

            CursorSprite.RelativePosition = new Vector2(pos.x - 60, pos.y - 60);
        }
	}

    /// <summary>
    /// Unregisters the message handlers before destroying root, so no later reply reaches this
    /// panel. Destroy then triggers OnDestroy, which clears showFlag. The New markers are cleared
    /// and saved, so they stay gone after the panel closes.
    /// </summary>
    public void Close()
    {
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsg_SC_UpdateSkillList, DealWithUpdateSkillList);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsg_CS_RequestEquipSkill, DealWithEquipSkillResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsg_SC_RequestEquipPVPSkill, DealWithEquipSkillResult);

        if (callback != null)
        {
            callback();
        }

        Destroy(root);
        root = null;

        GameData.skillListNew.Clear();
        GameData.SaveSkillNew();

        MainUIHandle.MainHotDot();

        Tutorial.GetInstance().ProcessExtra(717, 40);
    }

    /// <summary>
    /// Clears showFlag so Create can open the panel again, and removes the event handlers that
    /// Start attached.
    /// </summary>
    private void OnDestroy()
    {
        CloseBtn.Click -= CloseBtnClickHandle;
        CheckBox1.CheckChanged -= CheckChangedHandle;
        CheckBox2.CheckChanged -= CheckChangedHandle;
        Slot1.DragDrop -= DragSkillDropHandle;
        Slot2.DragDrop -= DragSkillDropHandle;
        Slot3.DragDrop -= DragSkillDropHandle;
        Slot4.DragDrop -= DragSkillDropHandle;

        showFlag = false;
        for (int i = 0; i < skillList.Count; ++i)
        {
            SkillConfigTree tree = skillList[i];
            tree.TreeSprite.Click -= SkillIconClickHandle;
            tree.TreeSprite.DragStart -= DragSkillStartHandle;
            tree.TreeSprite.DragEnd -= DragSkillEndHandle;
        }
    }

    private void UpdateUI()
    {
        if (root == null)
        {
            return;
        }

        // The dictionaries are rebuilt first, so the loops below see the current
        // GameData.skillList.
        SeperateSkill();

        CortegeProperty cortegeInfo = GameData.roleCortege;
        int atkSkillId = cortegeInfo.BigAttackSkillID;
        int defSkillId = cortegeInfo.BigDefenceSkillID;
        int bothSkillId = cortegeInfo.BigAllSkillID;
        int auto_skill = cortegeInfo.PvpAutoSkillId;

        int atkSkillIdx = 0;
        int defSkillIdx = 0;
        int bothSkillIdx = 0;
        int currentPVPIndex = 0;

        // i is the row (1 to 3) and j the column (0 to 3). Each row's dictionary needs keys 1 to
        // 4, or the indexer throws KeyNotFoundException.
        for (int i = 1; i < 4; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                SkillProperty skillInfo = null;

                if (i == 1)
                {
                    skillInfo = damageSkillData[(j + 1)];
                    if (skillInfo.TypeID == atkSkillId)
                    {
                        atkSkillIdx = (j + 1);
                    }
                }
                else if (i == 2)
                {
                    skillInfo = assistSkillData[(j + 1)];
                    if (skillInfo.TypeID == defSkillId)
                    {
                        defSkillIdx = (j + 1);
                    }
                }
                else if (i == 3)
                {
                    skillInfo = compositiveSkillData[(j + 1)];
                    if (skillInfo.TypeID == bothSkillId)
                    {
                        bothSkillIdx = (j + 1);
                    }
                }

                // Only a null value stored in a dictionary stops the redraw here. The later icons
                // and all slot labels are then left as they were.
                if (skillInfo == null)
                {
                    return;
                }

                if (skillInfo.TypeID == auto_skill)
                {
                    // Example: an auto skill at row 2 with j = 2 gives 3 + 4 = 7.
                    currentPVPIndex = (j + 1) + ((i - 1) * 4);
                }

                SkillConfigTree tree = skillList[((i - 1) * 4) + j];
                tree.TreeName.Text = StrDict.GetSkillName(skillInfo.TypeID);
                CommonUtil.SetSkillIcon(tree.TreeSprite, skillInfo.TypeID);

                // A learned skill shows its level and bubble. Any other state greys the icon and
                // removes its click and drag handlers. Start is the only place that attaches those
                // handlers, so an icon greyed here stays inert until the panel is opened again.
                if (skillInfo.LearnState == 1)
                {
                    tree.TreeSprite.Color = new Color32(255, 255, 255, 255);
                    tree.TreeName.Color = new Color(229.0f / 255.0f, 213 / 255.0f, 200 / 255.0f);
                    tree.TreeLevelColor.Text = skillInfo.Level.ToString();

                    tree.Lock.IsVisible = false;
                    tree.TreeLevel.IsVisible = false;
                    tree.TreeBubble.IsVisible = true;
                }
                else
                {
                    tree.TreeSprite.Color = new Color32(200, 200, 200, 255);
                    tree.TreeSprite.Click -= SkillIconClickHandle;
                    tree.TreeSprite.DragStart -= DragSkillStartHandle;
                    tree.TreeSprite.DragEnd -= DragSkillEndHandle;

                    tree.TreeName.Color = new Color(133 / 255.0f, 133 / 255.0f, 133 / 255.0f);
                    tree.TreeLevel.Color = new Color(133 / 255.0f, 133 / 255.0f, 133 / 255.0f);
                    // The unlock text appends the first element of entry 9 in the skill's
                    // skill_base row.
                    tree.TreeLevel.Text = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), skillBase[skillInfo.TypeID.ToString()][9][0]);

                    tree.Lock.IsVisible = true;
                    tree.TreeLevelColor.IsVisible = false;
                    tree.TreeLevelIcon.IsVisible = false;
                    tree.TreeBubble.IsVisible = false;
                }

                // The New badge never shows on tree index 0, 4 or 8, the first icon of each row,
                // even when the skill is listed as new.
                if (GameData.skillListNew.Contains(skillInfo.TypeID) &&
                    ((i - 1) * 4) + (j) != 0 &&
                    ((i - 1) * 4) + (j) != 4 &&
                    ((i - 1) * 4) + (j) != 8)
                {
                    tree.New.IsVisible = true;
                }
                else
                {
                    tree.New.IsVisible = false;
                }
            }
        }

        // Each equipped-skill marker is placed over its icon. The column is index % 4, with 0
        // mapped to 4, and x = 390 + 158 * (column - 1). Example: atkSkillIdx 3 gives x = 706. An
        // equipped id that is not found in the row leaves the index at 0, which also maps to
        // column 4.
        if (atkSkillId != 0)
        {
            SlotLabel1.Text = StrDict.GetSkillName(atkSkillId);
            int index = (atkSkillIdx % 4);
            if (index == 0) index = 4;
            equip1.RelativePosition = new Vector2(390 + 158 * (index - 1), 163);
            // Markers 1 to 3 show only while Tab1 is visible, and marker 4 shows only while it is
            // hidden.
            if (Tab1.IsVisible)
            {
                equip1.IsVisible = true;
            }
            else
            {
                equip1.IsVisible = false;
            }
            CommonUtil.SetSkillIcon(SlotSprite1, atkSkillId);
        }
        else
        {
            SlotLabel1.Text = StrDict.GetStr("no_equip_skill");
            equip1.IsVisible = false;
        }

        if (defSkillId != 0)
        {
            SlotLabel2.Text = StrDict.GetSkillName(defSkillId);
            int index = (defSkillIdx % 4);
            if (index == 0) index = 4;
            // The rows are 210 apart, at y = 163, 373 and 583.
            equip2.RelativePosition = new Vector2(390 + 158 * (index - 1), 373);
            if (Tab1.IsVisible)
            {
                equip2.IsVisible = true;
            }
            else
            {
                equip2.IsVisible = false;
            }
            CommonUtil.SetSkillIcon(SlotSprite2, defSkillId);
        }
        else
        {
            SlotLabel2.Text = StrDict.GetStr("no_equip_skill");
            equip2.IsVisible = false;
        }

        if (bothSkillId != 0)
        {
            SlotLabel3.Text = StrDict.GetSkillName(bothSkillId);
            int index = (bothSkillIdx % 4);
            if (index == 0) index = 4;
            equip3.RelativePosition = new Vector2(390 + 158 * (index - 1), 583);
            if (Tab1.IsVisible)
            {
                equip3.IsVisible = true;
            }
            else
            {
                equip3.IsVisible = false;
            }
            CommonUtil.SetSkillIcon(SlotSprite3, bothSkillId);
        }
        else
        {
            SlotLabel3.Text = StrDict.GetStr("no_equip_skill");
            equip3.IsVisible = false;
        }

        if (auto_skill != 0)
        {
            SlotLabel4.Text = StrDict.GetSkillName(auto_skill);
            int index = (currentPVPIndex % 4);
            if (index == 0) index = 4;
            // The auto skill can sit in any row, so its y comes from (currentPVPIndex - 1) / 4.
            // Example: index 7 gives column 3 and row 1, which is position (706, 373). Index 0
            // truncates to row 0 and maps to column 4.
            equip4.RelativePosition = new Vector2(390 + 158 * (index - 1), 163 + 210 * ((currentPVPIndex - 1) / 4));
            if (Tab1.IsVisible)
            {
                equip4.IsVisible = false;
            }
            else
            {
                equip4.IsVisible = true;
            }
            CommonUtil.SetSkillIcon(SlotSprite4, auto_skill);
        }
        else
        {
            SlotLabel4.Text = StrDict.GetStr("no_equip_skill");
            equip4.IsVisible = false;
        }
    }

    /// <summary>
    /// Both checkboxes share this handler and are told apart by GameObject name. A checked box
    /// switches tabs, while an unchecked one changes nothing but still causes a redraw. UpdateUI
    /// runs after the toggles because it decides marker visibility from Tab1.
    /// </summary>
    public void CheckChangedHandle(dfControl control, bool value)
    {
        if (value == true && control.name.Equals("Checkbox1"))
        {
            Tab1.IsVisible = true;
            Slot1.IsVisible = true;
            Slot2.IsVisible = true;
            Slot3.IsVisible = true;
            Tab2.IsVisible = false;
            Slot4.IsVisible = false;
            LinerBkg.IsVisible = false;
            BotEdge1.IsVisible = true;
            BotEdge2.IsVisible = true;
            BotEdge3.IsVisible = true;
        }
        else if (value == true && control.name.Equals("Checkbox2"))
        {
            Tab1.IsVisible = false;
            Slot1.IsVisible = false;
            Slot2.IsVisible = false;
            Slot3.IsVisible = false;
            Tab2.IsVisible = true;
            Slot4.IsVisible = true;
            LinerBkg.IsVisible = true;
            BotEdge1.IsVisible = false;
            BotEdge2.IsVisible = false;
            BotEdge3.IsVisible = false;
        }

        UpdateUI();
    }

    /// <summary>
    /// Maps the icon Tag to a row and column. Tags 1 to 4 read damageSkillData, 5 to 8
    /// assistSkillData and 9 to 12 compositiveSkillData, and the column is Tag % 4 with 0 mapped to
    /// 4. Example: Tag 6 gives column 2 of assistSkillData with Slot2 as the target. While Tab2 is
    /// visible the target is always Slot4.
    /// </summary>
    public void DragSkillStartHandle(dfControl control = null, dfDragEventArgs args = null)
    {
        if (control == null)
        {
            currentEquipSkillIndex = 9;
        }
        else
        {
            currentEquipSkillIndex = Convert.ToInt32(control.Tag);
        }

        dfControl gotControl = null;

        int index = currentEquipSkillIndex % 4;
        if (index == 0)
            index = 4;

        if (currentEquipSkillIndex <= 4)
        {
            currentSkillInfo = damageSkillData[index];
            gotControl = Slot1;
        }
        else if(currentEquipSkillIndex > 4 && currentEquipSkillIndex <= 8)
        {
            currentSkillInfo = assistSkillData[index];
            gotControl = Slot2;
        }
        else
        {
            currentSkillInfo = compositiveSkillData[index];
            gotControl = Slot3;
        }

        if (Tab2.IsVisible)
        {
            gotControl = Slot4;
        }

        // A level-0 skill only shows a hint. dragFlag stays false and no cursor appears, although
        // currentEquipSkillIndex has already been set.
        if (currentSkillInfo.Level == 0)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("skill_config_tip1"));
            return;
        }

        CommonUtil.SetSkillIcon(CursorSprite, currentSkillInfo.TypeID);
        CursorSprite.IsVisible = true;
        // args is null on the tutorial path, which has no real drag event to mark.
        if (args != null)
        {
            args.State = dfDragDropState.Dragging;
            args.Use();
        }
        dragFlag = true;
        LightDown.IsVisible = true;
        LightDown.BringToFront();
        gotControl.IsEnabled = true;
        gotControl.BringToFront();
        // Tag - 1 indexes skillList, so the ring appears on the dragged icon.
        skillList[currentEquipSkillIndex - 1].TreeQuan.IsVisible = true;
        skillList[currentEquipSkillIndex - 1].TreeQuan.BringToFront();
    }

    /// <summary>
    /// Undoes the drag visuals and moves the cursor to (-200, 0). It indexes skillList with
    /// currentEquipSkillIndex - 1, so it depends on a drag start having set that index.
    /// </summary>
    public void DragSkillEndHandle(dfControl control = null, dfDragEventArgs args = null)
    {
        dragFlag = false;
        CursorSprite.IsVisible = false;
        CursorSprite.Position = new Vector2(-200, 0);
        SlotSprite1.IsEnabled = true;
        SlotSprite2.IsEnabled = true;
        SlotSprite3.IsEnabled = true;
        SlotSprite4.IsEnabled = true;
        LightDown.IsVisible = false;
        SkillConfigTree tree = skillList[currentEquipSkillIndex - 1];
        tree.TreeQuan.IsVisible = false;
    }

    /// <summary>
    /// Sends the equip request for the skill chosen at drag start. The slot's Tag is not checked
    /// against the skill's row here. The wait indicator started here is stopped by the equip reply
    /// or the skill-list reply.
    /// </summary>
    public void DragSkillDropHandle(dfControl control, dfDragEventArgs args)
    {
        if (currentEquipSkillIndex == 0)
        {
            return;
        }

        configSkillType = Convert.ToInt32(control.Tag);

        args.State = dfDragDropState.Dropped;
        args.Use();

        WaitUIHandle.Start(20, "wait_server_tip_default");
        // While Tab1 is visible, the request names the slot through effect_type. Otherwise it
        // carries only the skill id and uses the PVP message.
        if (Tab1.IsVisible)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "effect_type", Convert.ToInt32(control.Tag) },
                { "skill_id", currentSkillInfo.TypeID }
            };
            Network.SendCommonMsg(eMsgEventID.eMsg_CS_EquipSkill, data);
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "skill_id", currentSkillInfo.TypeID }
            };
            Network.SendCommonMsg(eMsgEventID.eMsg_CS_EQUIP_SKILL_PVP, data);
        }
    }

    /// <summary>
    /// Uses the same Tag-to-row-and-column mapping as DragSkillStartHandle, but without the level
    /// check. It opens the upgrade panel as a child of root with the skill id, the skill level and
    /// the cortege id, and passes shengjiCallback to that panel.
    /// </summary>
    public void SkillIconClickHandle(dfControl control = null, dfMouseEventArgs args = null)
    {
        if (control == null)
        {
            currentEquipSkillIndex = 9;
        }
        else
        {
            currentEquipSkillIndex = Convert.ToInt32(control.Tag);
        }

		int index = currentEquipSkillIndex % 4;
		if (index == 0)
			index = 4;

        if (currentEquipSkillIndex <= 4)
        {
            currentSkillInfo = damageSkillData[index];
        }
        else if (currentEquipSkillIndex > 4 && currentEquipSkillIndex <= 8)
        {
            currentSkillInfo = assistSkillData[index];
        }
        else
        {
            currentSkillInfo = compositiveSkillData[index];
        }

        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            { "skill_id", currentSkillInfo.TypeID },
            { "skill_level", currentSkillInfo.Level },
            { "cortege_id", GameData.RoleCortegeId }
        };
        HeroShengJiUIHandle.Create(root.gameObject, data, shengjiCallback);
        Tutorial.GetInstance().ProcessExtra(717, 26);
    }

    private void shengjiCallback()
    {
        Tutorial.GetInstance().ProcessTutorial(26, null, null, new dfControl[] { CloseBtn });
    }

    public void CloseBtnClickHandle(dfControl control, dfMouseEventArgs args)
    {
        Close();
    }

    /// <summary>
    /// A skill-list update redraws from GameData and stops any wait indicator still showing.
    /// </summary>
    public void DealWithUpdateSkillList(Dictionary<string, object> msg)
    {
        if (root == null)
        {
            return;
        }

        UpdateUI();
        WaitUIHandle.Stop();
    }

    /// <summary>
    /// A response_type of 0 counts as success: the skill loses its New flag, which is saved at
    /// once, and the panel redraws. On any reply the wait indicator stops and
    /// currentEquipSkillIndex returns to 0, so drops are ignored until the next drag start.
    /// </summary>
    public void DealWithEquipSkillResult(Dictionary<string, object> msg)
    {
        if (root == null)
        {
            return;
        }

        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == 0)
        {
            if (GameData.skillListNew.Contains(currentSkillInfo.TypeID))
            {
                GameData.skillListNew.Remove(currentSkillInfo.TypeID);
                GameData.SaveSkillNew();
            }

            UpdateUI();
        }

        WaitUIHandle.Stop();
        currentEquipSkillIndex = 0;
        Tutorial.GetInstance().ProcessTutorial(23, new Tutorial.CallbackFunc[]{
            (_attr) => SkillIconClickHandle()});
    }
}
