/*
 * Schedules callbacks on System.Timers.Timer instances. TimerManager hands out increasing indices
 * and keeps each TimerUnit in a dictionary, guarded by a lock. Each unit fires its handler every
 * interval, and once a finite cycle count is reached it calls RemoveTimer, which stops the unit
 * and drops it from the dictionary. Elapsed events run on thread-pool threads, not on Unity's main
 * thread, so handlers run off the main thread too.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Timers;

public class TimerUnit
{
    private int _executeCount;
    private int _cycleCount;
    private int _timerIndex;
    private System.Object _timerData;
    private Timer _timerObject;
    private TimeoutHandler _toHandler;
    private RemoveTimerHandler _rtHandler;

    /// <summary>
    /// timeInterval is in milliseconds, as System.Timers.Timer expects; the timer starts at once
    /// and keeps repeating because AutoReset is true.
    /// </summary>
    public TimerUnit(double timeInterval, int cycleCount,int timerIndex, System.Object timerData, TimeoutHandler toHandler, RemoveTimerHandler rtHandler)
    {
        _executeCount = 0;
        _cycleCount = cycleCount;
        _timerIndex = timerIndex;
        _toHandler = toHandler;
        _rtHandler = rtHandler;
        _timerData = timerData;
        _timerObject = new Timer(timeInterval);
        _timerObject.Elapsed += new ElapsedEventHandler(OnTimeout);
        _timerObject.AutoReset = true;
        _timerObject.Enabled = true;
    }

    public int ExecuteCount
    {
        get { return _executeCount;}
        set{_executeCount = value;}
    }

    public int CycleCount
    {
        get { return _cycleCount; }
        set { _cycleCount = value; }
    }

    public int TimerIndex
    {
        get { return _timerIndex; }
        set { _timerIndex = value; }
    }

    public System.Object TimerData
    {
        get { return _timerData; }
        set { _timerData = value; }
    }

    /// <summary>
    /// Clears the handlers, the data and the timer reference, so a stopped unit cannot be started
    /// again.
    /// </summary>
    public void Stop()
    {
        _timerObject.Enabled = false;
        _timerObject.Stop();
        _executeCount = 0;
        _cycleCount = 0;
        _timerIndex = 0;
        _toHandler = null;
        _rtHandler = null;
        _timerData = null;
        _timerObject = null;
    }

    private void OnTimeout(object sourceObject, ElapsedEventArgs eventArgs)
    {
        // The handler runs before the count check, so the last cycle still gets its callback.
        _toHandler(_timerData, sourceObject, eventArgs);
        // A cycle count of 0 repeats until the timer is removed; with cycleCount 3, the third run
        // asks the manager to remove this timer.
        if (_cycleCount > 0)
        {
            _executeCount++;
            if (_executeCount >= _cycleCount)
            {
                _rtHandler(_timerIndex);
            }
        }
    }

}

public class TimerManager
{
    private TimerManager() { }
    private static TimerManager instance = null; 
    public static TimerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TimerManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Incremented before each use, so the first index is 1 and a return of 0 can signal a rejected
    /// request.
    /// </summary>
    private int NewTimerIndex = 0;
    private Dictionary<int, TimerUnit> TimerList = new Dictionary<int, TimerUnit>();

    /// <summary>
    /// Returns the new timer's index, or 0 when cycleCount is negative or the interval is not
    /// positive; by default the timer runs once.
    /// </summary>
    public int NewTimer(TimeoutHandler toHandler,double timeInterval, int cycleCount = 1, System.Object timerData = null)
    {
        if (cycleCount < 0)
        {
            Debug.LogError("cycleCount must be greater than or equal to 0.");
            return 0;
        }
        if (timeInterval <= 0)
        {
            Debug.LogError("timeInterval must be greater than 0.");
            return 0;
        }
        // Locks because RemoveTimer can run on timer threads at the same time.
        lock (TimerList)
        {
            NewTimerIndex ++ ;
            // Passes RemoveTimer so the unit can remove itself after its last cycle.
            TimerUnit timeUnit = new TimerUnit(timeInterval, cycleCount, NewTimerIndex, timerData, toHandler,RemoveTimer);
            TimerList.Add(NewTimerIndex, timeUnit);
            return NewTimerIndex;
        }
    }

    /// <summary>
    /// Indices below 1 are logged as errors; unknown or already removed indices are ignored.
    /// </summary>
    public void RemoveTimer(int timerIndex)
    {
        if (timerIndex <= 0)
        {
            Debug.LogError("timerIndex must be greater than 0.");
            return;
        }
        lock (TimerList)
        {
            TimerUnit tUnit;
            // TryGetValue leaves tUnit null when the index is missing.
            TimerList.TryGetValue(timerIndex, out tUnit);
            if (tUnit != null)
            {
                tUnit.Stop();
                TimerList.Remove(timerIndex);
            }
        }
        
    }
}
