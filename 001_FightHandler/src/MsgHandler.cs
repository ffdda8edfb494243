/*
 * Routes incoming server messages to callbacks through two static delegate tables, one keyed by
 * top-level event ID and one keyed by the request type carried inside common-event messages.
 * RegistAllFun must run before any registration: it fills both tables with do-nothing handlers for
 * every enum value and hooks DispatchSubEventFun onto gsCommonEvent. That fans each common event
 * out again by its "request_type" field. Registering works only for keys already in a table, and
 * unregistering a missing key throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//@net
public  class MsgHandler
{
    //回调-只适合做400.5.10这种通信请求的回调。
    public delegate void MsgEventHandler(Dictionary<string, object> msg);

    public static Dictionary<eMsgEventID, MsgEventHandler> EventFunc = new Dictionary<eMsgEventID, MsgEventHandler>();
    public static Dictionary<eMsgRequestType, MsgEventHandler> RequestFunc = new Dictionary<eMsgRequestType, MsgEventHandler>();

    //空函数
    static MsgEventHandler _emptyEventHandler = delegate(Dictionary<string, object> msg) { };
    /// <summary>
    /// Each entry starts as a do-nothing delegate, so dispatch can invoke an entry with no
    /// subscribers. Removing the last subscriber leaves this delegate behind rather than null.
    /// </summary>
    static MsgEventHandler _emptyRequestHandler = delegate(Dictionary<string, object> msg) { };

    //注册
    public static void RegistEventFun(eMsgEventID EventID, MsgEventHandler fun)
    {
        if (!EventFunc.ContainsKey(EventID))
        {
            Debug.LogError("event func not exist before register:" + "[event = " + EventID);
            return;
        }
        // Removing before adding keeps exactly one copy of a handler. For example, registering the
        // same method twice and unregistering it once leaves it unsubscribed.
        EventFunc[EventID] = EventFunc[EventID] - fun;
        EventFunc[EventID] = EventFunc[EventID] + fun;
    }

    //去掉注册
    public static void UnRegistEventFun(eMsgEventID EventID, MsgEventHandler fun)
    {
        EventFunc[EventID] = EventFunc[EventID] - fun;
    }

    //注册
    public static void RegistRequestFun(eMsgRequestType RequestType, MsgEventHandler fun)
    {
        if (!RequestFunc.ContainsKey(RequestType))
        {
            Debug.LogError("request func not exist before register:" + "[event = " + RequestType);
            return;
        }
        RequestFunc[RequestType] = RequestFunc[RequestType] - fun;
        RequestFunc[RequestType] = RequestFunc[RequestType] + fun;
    }

    //去掉注册
    public static void UnRegistRequestFun(eMsgRequestType RequestType, MsgEventHandler fun)
    {
        RequestFunc[RequestType] = RequestFunc[RequestType] - fun;
    }

    // Some screens pass the request type as an int.
    public static void RegistRequestFun(int RequestType, MsgEventHandler fun)
    {
        // The cast accepts any int, including one with no enum name; such a value fails the
        // ContainsKey check, so only an error is logged.
        RegistRequestFun((eMsgRequestType)RequestType, fun);
    }

    public static void UnRegistRequestFun(int RequestType, MsgEventHandler fun)
    {
        UnRegistRequestFun((eMsgRequestType)RequestType, fun);
    }

    //调度_主动消息
    public static void DispatchEvent(eMsgEventID EventID, Dictionary<string, object> msg, string msgBody)
    {
        if (EventFunc.ContainsKey(EventID))
        {
            // Only this one event logs its raw message body.
            if (EventID == eMsgEventID.gsBuyMysticalGoods)
            {
                Debug.Log(string.Format("{0}:{1}", EventID, msgBody));
            }
            EventFunc[EventID](msg);
        }
        else
        {
            Debug.LogError("unknown EventID :" + EventID);
        }
    }

    //调度_400.5.10
    public static void DispatchSubEventFun(Dictionary<string, object> msg)
    {
        // The message must carry a "request_type" entry, or the indexer throws before any check
        // runs.
        eMsgRequestType reqType = (eMsgRequestType)MsgValueExtensions.ToInt(msg["request_type"]);
        if (RequestFunc.ContainsKey(reqType))
        {
            // The response type is used only for the tip display, which runs before the subscribed
            // handlers are called.
            eMsgResponseType rspType = (eMsgResponseType)MsgValueExtensions.ToInt(msg["response_type"]);

            //飘提示 弹界面 播放特效
            GameScriptProxy.Instance.commonProxy.DisplayTipString((int)reqType, (int)rspType);

            RequestFunc[reqType](msg);
        }
        else
        {
            Debug.LogError("unknown RequestType :" + reqType);
        }
    }

    //首次初始化所有函数字典
    public static void RegistAllFun()
    {
        // A second call keeps the handlers already registered.
        if (EventFunc.Count > 0)
        {
            return;
        }

        //一级协议
        Array eventIDArr = Enum.GetValues(typeof(eMsgEventID));
        // A name that shares its number with another (the screens' names) is listed again, so
        // the entry is set, not added.
        foreach (eMsgEventID val in eventIDArr)
        {
            // Every entry is reset to the empty handler, so this loop must run before any
            // RegistEventFun call.
            EventFunc[val] = _emptyEventHandler;
        }

        //二级协议
        Array requestTypeArr = Enum.GetValues(typeof(eMsgRequestType));
        // Request types get the same empty start, which DispatchSubEventFun relies on when it
        // finds a key.
        foreach (eMsgRequestType val in requestTypeArr)
        {
            RequestFunc[val] = _emptyRequestHandler;
        }

        //协议分发
        RegistEventFun(eMsgEventID.gsCommonEvent, DispatchSubEventFun);
    }
}
