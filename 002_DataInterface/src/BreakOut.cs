/*
 * Fight event component for the break-out event type, which the event builder attaches to the
 * fight process object. Awake finds the object tagged FightController and caches its fight process
 * and event process components, and later calls reach the fight UI through them. InitEvent turns
 * the config value into NPC hero data and sets the UI's total enemy count. StartProcess fires the
 * start handler and shows the remaining-enemy label, and StartTip and EndTip show and hide the tip
 * sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class BreakOut : MonoBehaviour, IEventHandler
{
    private FightProcess _fightProcess;
    private FightEventProcess _fightEventProcess;

    public FightEventConfig fightEventConfig { get; set; }

    public FightEventEnd EventEndHandler { get; set; }

    public FightEventStart EventStartHandler { get; set; }

    void Awake()
    {
        _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
        _fightEventProcess = GameObject.FindWithTag("FightController").GetComponent<FightEventProcess>();
    }

    public void StartProcess()
    {
        if (EventStartHandler != null)
        {
            EventStartHandler();
        }
        _fightProcess.UIHandle.LeftEnemyCountLable.IsVisible = true;

        
    }

    public void InitEvent()
    {
        // eventValue holds NPC type IDs separated by '|', so "7|9" gives two entries; a part that
        // is not a number makes Convert.ToInt32 throw.
        var eventStrs = fightEventConfig.eventValue.Split('|');
        var enemyConfigs = new List<HeroData>();
        for (int i = 0; i < eventStrs.Length; i++)
        {
            enemyConfigs.Add(FightEventProcess.GetEventNPCConfig(Convert.ToInt32(eventStrs[i])));
        }
        _fightProcess.UIHandle.TotalEnemyCount = 20;
    }

    public bool NeedPerpareFight()
    {
        return true;
    }

    public FightEventType GetFightEventType()
    {
        return FightEventType.EVENT_TYPE_BREAK_OUT;
    }

    public void StartTip()
    {
        _fightProcess.UIHandle.LeftEnemyTipSprite.IsVisible = true;
    }

    public void EndTip()
    {
        _fightProcess.UIHandle.LeftEnemyTipSprite.IsVisible = false;
    }
}
