using UnityEngine;
using Com.Game.Utilities;
using Com.Game.Data;
using Com.Game.Module;
using Com.Game.Manager;
using Com.Game.Message;
using LuaInterface;
using System.Timers;
using Peldetec.SLua;
using ProtoBuf;

/// <summary>
/// Signature matches a System.Timers elapsed callback plus the caller's data and source object.
/// </summary>
public delegate void TimeoutHandler(object timerData, object sourceObject, ElapsedEventArgs eventArgs);
/// <summary>
/// Identifies the timer to remove by its index.
/// </summary>
public delegate void RemoveTimerHandler(int timerIndex);
