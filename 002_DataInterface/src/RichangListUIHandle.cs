/*
 * Daily activity list screen. Create builds the view, stores the component as the shared
 * activityList and parses the server status. Start then places one slot per opened activity in
 * minimum-level order and, when there are enough slots, starts the exam and world-boss tutorials
 * focused on them.
 */
using System.Collections.Generic;
using UnityEngine;

public class RichangListUIHandle : ActivityListUIHandleBase
{
    public static RichangListUIHandle Create(Dictionary<string, object> statusList)
    {
        GameObject _parent = ViewController.CreateView("UIPanel/ActivityUI/ActivityView");
        activityList = _parent.AddComponent<RichangListUIHandle>();

        // ListView must be set before Start runs, because the base FindControls searches under it.
        activityList.ListView = _parent;

        activityList.ParseMsg(statusList);
        return activityList as RichangListUIHandle;
    }

    void Start()
    {
        // base.Start runs first so RootPanel, LayoutPanel and the lines are found before the slots
        // are placed on them.
        base.Start();
        int _offsetX = 0;
        ActivitySlotsList = new Dictionary<int, ActivityInfoSlotBase>();
        for(int i = 0; i < typeList.Count; i++)
        {
            ActivityInfoSlotBase slot = RichangInfoSlot.Create(RootPanel, LayoutPanel, typeList[i], _offsetX);
            ActivitySlotsList.Add(i, slot);
            _offsetX += 370;
        }
        // Slots sit 370 apart. The layout fits four slots in a width of 1600 and adds 370 for each
        // extra slot, so 6 slots give 2340. The end line then sits 6 left of the final offset,
        // which is 2214 for 6 slots.
        LayoutPanel.Width = 1600 + (typeList.Count - 4) * 370;
        EndLine.RelativePosition =new Vector3(_offsetX - 6, 0, 0);
        StartLine.BringToFront();
        EndLine.BringToFront();

        // The exam tutorial step opens the exam screen on RootPanel.
        Tutorial.CallbackFunc[] func = new Tutorial.CallbackFunc[] { 
            (_attr) => 
            {
               ExamUIHandle.Create(RootPanel);
            }
        };

        // The tutorial indexes slots by position in the sorted list, so it needs at least five
        // opened activities and is skipped otherwise.
        if (ActivitySlotsList.Count < 5) return;
        dfControl[] focusCtl = new dfControl[]
        {
            ActivitySlotsList[2].ItemImage,//2是试练
            LayoutPanel.transform.parent.GetComponent<dfControl>(),
            ActivitySlotsList[1].ItemImage,//1 是日常
            ActivitySlotsList[4].ItemImage,//4是比武
            ActivitySlotsList[3].ItemImage//3是世界boss
        };
        Tutorial.GetInstance().ProcessExtra(EventId.ExamProcess, 30, func, null, focusCtl);
        Tutorial.GetInstance().ProcessExtra(EventId.WorldBossOpen, 30, null, null, focusCtl);
    }

    /// <summary>
    /// Forwards to the base so the close button handler is removed.
    /// </summary>
    void OnDestroy()
    {
        base.OnDestroy();
    }
}
