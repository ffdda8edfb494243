/*
 * Builds the trial activity list view. Create instantiates the view, sets this component as the
 * base class's static activityList and parses the status dictionary. Unity's Start then lays out
 * one slot per typeList entry, adds two background effects and starts tutorial 27.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShilianListUIHandle : ActivityListUIHandleBase {
    private static Tutorial.CallbackFunc tutorialCallback;
	
	public ShilianListUIHandle() : base() {
	}

    public static ShilianListUIHandle Create(Dictionary<string, object> statusList) {
        GameObject activityListUIHandle = ViewController.CreateView("UIPanel/ActivityUI/ActivityView", null);
        // Each Create call overwrites the shared static activityList, so it points at the latest
        // view.
        ActivityListUIHandleBase.activityList = activityListUIHandle.AddComponent<ShilianListUIHandle>();
        ActivityListUIHandleBase.activityList.ListView = activityListUIHandle;
        ActivityListUIHandleBase.activityList.ParseMsg(statusList);
        return ActivityListUIHandleBase.activityList as ShilianListUIHandle;
    }

    void Start() {
        base.Start();
        int itemPos = 0;
        ActivitySlotsList = new Dictionary<int, ActivityInfoSlotBase>();
        List<string> desList = CsvConfigManager.ActivityDesList;
        for(int i = 0; i < typeList.Count; ++i) {
            // desList is indexed in step with typeList, so it must have at least as many entries.
            // Slots sit 370 apart: x = 0, 370, 740 and so on.
            ActivityInfoSlotBase instance = ShilianInfoSlot.Create(RootPanel, LayoutPanel, typeList[i], itemPos, desList[i]);
            ActivitySlotsList.Add(i, instance);
            itemPos += 370;
        }

        // 1600 covers four slots, and each extra slot adds 370. With 6 entries the width is 1600 +
        // 2*370 = 2340. With 3 entries it shrinks to 1230.
        LayoutPanel.Width = 1600 + (typeList.Count - 4) * 370;
        // With 6 slots itemPos ends at 2220, so the end line sits at 2214.
        EndLine.RelativePosition = new Vector3((float)(itemPos - 6), 0.0f, 0.0f);
        StartLine.BringToFront();
        EndLine.BringToFront();

        GameObject back_fire = CommonUtil.GetGo("Effect/_UIEffects/UI_Backfire_2");
        CommonUtil.GoAddChild(BackCamera, back_fire);
        back_fire.transform.localPosition = new Vector3(0.1240506f, -0.8233449f, 4.420277f);

        GameObject back_fire2 = CommonUtil.GetGo("Effect/_UIEffects/UI_Backfire1");
        CommonUtil.GoAddChild(RootPanel.gameObject, back_fire2);
        Vector3 firePos = back_fire2.transform.localPosition;
        back_fire2.transform.localPosition = new Vector3(1.92f, -1f, firePos.z);

        Tutorial.CallbackFunc[] callbacks = new Tutorial.CallbackFunc[] {
            (_attr) => { DuobaoSelectUIHandle.Create(RootPanel); return; },
            (_attr) => { HeroRank.Create(); return; }
        };
        // This reads slot keys 0 through 6, so it needs at least seven opened activities and is
        // skipped otherwise.
        if (ActivitySlotsList.Count < 7) return;
        // Slot 2 is skipped, and the layout panel's parent control is included.
        dfControl[] controls = new dfControl[] { ActivitySlotsList[0].ItemImage, ActivitySlotsList[1].ItemImage, ActivitySlotsList[3].ItemImage, ActivitySlotsList[4].ItemImage, ActivitySlotsList[6].ItemImage, LayoutPanel.transform.parent.GetComponent<dfControl>(), ActivitySlotsList[5].ItemImage };
        Tutorial.GetInstance().ProcessTutorial(27, callbacks, null, controls);
        Tutorial.GetInstance().ProcessExtra(777, 27, callbacks, null, controls);
    }

    void OnDestroy() {
        base.OnDestroy();
    }
}
