/*
 * Shows one shared waiting panel while the client waits for a server reply. The static Start
 * creates the panel on first use, sets its tip from StrDict, restarts the timeout coroutine and
 * schedules a garbage collection. Stop runs when called directly or when the timeout expires. It
 * destroys either the GUI manager object that CreateWaitPanel created or just the panel, then
 * clears instance. The static fields carry this state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class WaitUIHandle : MonoBehaviour {

    public static int MsgOverTimeCount;
    // Wait for a charge request's reply, in seconds (the default wait).
    public static int waitDataTimeCharge = 20;
    public static dfLabel tipsLabel;

    public static WaitUIHandle instance = null;
    /// <summary>
    /// True when CreateWaitPanel had to create its own GUI manager. In that case Stop destroys that
    /// whole object instead of only the panel.
    /// </summary>
    static bool _addDfGUIManager = false;
    static GameObject _addViewGo = null;

    static public void Start(int waitSecond = 20, string tipKey = "wait_server_tip_default")
    {
        if (instance == null)
        {
            var panel = CreateWaitPanel(tipKey);
            instance = panel.GetComponent<WaitUIHandle>();
        }
        // Repeated here so that an already shown panel switches to the new tip.
        tipsLabel.Text = StrDict.GetStr(tipKey);
        instance.StartTimer(waitSecond);
        instance.StartCoroutine("CallGC");
    }

    static public void Stop(bool IsOverTime = false)
    {
        if (instance != null)
        {
            if (_addDfGUIManager)
            {
                _addViewGo.Destroy(false);
                _addViewGo = null;
                _addDfGUIManager = false;
            }
            else
            {
                Destroy(instance.gameObject);
            }
            instance = null;
        }
    }

    static public void ResetMsgOverTimeCount()
    {
        MsgOverTimeCount = 0;
    }

    private IEnumerator StopWaiting(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Stop(true);
    }

    private void StartTimer(int waitSecond)
    {
        // Stopping first makes a repeated Start restart the timeout. For example, Start(20)
        // followed by Start(5) ends the wait five seconds after the second call.
        StopCoroutine("StopWaiting");
        StartCoroutine("StopWaiting", (float)waitSecond);
    }

    static private dfControl CreateWaitPanel(string tipKey = "wait_server_tip_default")
    {
        _addDfGUIManager = false;
        // Takes the last active manager. If none exists, a manager prefab is created to host the
        // panel.
        dfGUIManager recentUIMgr = dfGUIManager.ActiveManagers.LastOrDefault();
        if (recentUIMgr == null)
        {
            _addViewGo = GameObjectExtensions.Create("UIPanel/WaitForServerUI/WaitForServerManager");
            recentUIMgr = dfGUIManager.ActiveManagers.LastOrDefault();
            _addDfGUIManager = true;
        }

        var panel = CommonUtil.GetDfControl("UIPanel/WaitForServerUI/WaitForServerBasicPanel");

        tipsLabel = panel.Find("Label") as dfLabel;
        tipsLabel.Text = StrDict.GetStr(tipKey);

        panel.transform.localPosition = new Vector3(0,0,0);
        return panel;
    }

    private IEnumerator CallGC()
    {
        yield return new WaitForSeconds(.1f);
        GC.Collect();
    }
}
