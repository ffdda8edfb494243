/*
 * Drives one entry of the display-type scroll list. Create adds the item prefab to the scroll
 * panel and attaches this component. Its Awake finds the icon and splash controls and hooks the
 * icon's click, and Init then shows the icon and marks the entry if it is in use. Clicking an
 * entry that is not in use sends a change request with its order and type and closes the whole
 * list.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ShowTypeScrollItemUIHandle : MonoBehaviour
{
    enum eCtlTags
    {
        Icon,
    }

    private dfControl _sprSplash;
    private dfSprite _sprShowType;

    private ShowTypeData _info;

    /// <summary>
    /// Controls whose Click is hooked, kept so OnDestroy can unhook each one.
    /// </summary>
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    
	// Use this for initialization
	void Awake () 
    {
        Dictionary<eCtlTags, string> clickedItems = new Dictionary<eCtlTags, string>()
        {
            {eCtlTags.Icon, "IconSprite"},
        };

        // 自动查找 控件，并挂载上 点击调用 函数
        GameObject objRoot = this.gameObject;
        foreach(var tmpKvp in clickedItems)
        {
            eCtlTags tag = tmpKvp.Key;
            dfControl ctl = objRoot.FindCtl(tmpKvp.Value);
            // The tag carries the enum value so the shared handler can tell which control was
            // clicked.
            ctl.Tag = tag;

            ctl.Click += CtlClickHandler;

            _clickCtls.Add(tag, ctl);
        }

        _sprShowType = _clickCtls[eCtlTags.Icon] as dfSprite;
        _sprSplash = objRoot.FindCtl("SplashSprite");
	}

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch(tag)
        {
        case eCtlTags.Icon:
            SendMsg(_info);
            break;
        }
    }

    void OnDestroy()
    {
        foreach(var tmpCtl in _clickCtls.Values)
        {
            tmpCtl.Click -= CtlClickHandler;
        }
    }

    void SendMsg(ShowTypeData info)
    {
        // The entry already in use is ignored, so no request is sent and no wait screen appears.
        if(info.InUse) // 不能选择 在用的 范围
            return;

        WaitUIHandle.Start(20, "wait_server_tip_default");
        Print.Pf("Show Type change to [{0}]", info.ShowType);

        // The list panel is closed before the request is sent, and the reply is not awaited here.
        ShowTypeUIHandle.Instance.Clear();
        Dictionary<string, object> request = new Dictionary<string, object>()
        {
            {"order", info.Order},
            {"show_type", info.ShowType},
        };
        Network.SendCommonMsg(eMsgEventID.ChangeShowTypeSetReq, request);
    }

    void Init(ShowTypeData info)
    {
        _info = info;
        _sprSplash.SetVisible(_info.InUse);
        CommonUtil.SetIcon(_sprShowType, 4, _info.ShowType);
        Print.P("ShowTypeData " + _info.ShowType);
    }

    // Global
    public static void Create(dfScrollPanel fatherScp, ShowTypeData info)
    {
        dfControl newRoot = fatherScp.AddPrefab("UIPanel/MainUI/MAIN_ShowTypeScrollItem");

        // 添加主脚本
        ShowTypeScrollItemUIHandle comp = newRoot.AddComponent<ShowTypeScrollItemUIHandle>();
        // Init relies on Awake having found the controls; Unity runs Awake inside AddComponent
        // when the object is active.
        comp.Init(info);
    }
}
