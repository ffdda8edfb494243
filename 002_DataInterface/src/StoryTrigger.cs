/*
 * Declares a timer-elapsed callback carrying data and source, and a remove-by-index timer
 * callback.
 */
using UnityEngine;
using System.Timers;

public delegate void TimeoutHandler(object timerData, object sourceObject, ElapsedEventArgs eventArgs);
public delegate void RemoveTimerHandler(int timerIndex);
