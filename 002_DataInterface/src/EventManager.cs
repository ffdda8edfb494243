/*
 * Declares parameterless fight event delegates and the IEventHandler contract: each handler holds
 * its FightEventConfig plus start and end callbacks, reports its FightEventType and whether the
 * fight needs preparing, and exposes init, process and tip steps.
 */
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public delegate void FightEventStart();
public delegate void FightEventEnd();
public delegate void FightProcessEventHandler();
public delegate void SkillConfigCallback();

public interface IEventHandler
{
    FightEventConfig fightEventConfig
    {
        get;
        set;
    }

    FightEventEnd EventEndHandler
    {
        get;
        set;
    }

    FightEventStart EventStartHandler
    {
        get;
        set;
    }

    bool NeedPerpareFight();
    FightEventType GetFightEventType();

    void InitEvent();
    void StartProcess();
    void StartTip();
    void EndTip();
}
