/*
 * Implements a road-block level event. InitEvent splits the config's eventValue, treating the
 * first id as the road-block NPC and every later id as an archer, and passes both to the
 * controller. It then marks the current round's enemies as already generated. StartProcess fires
 * EventStartHandler immediately when it is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Project.FightEditor;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// 关卡事件 路障
/// </summary>
[Event("TRIGGER_EVENT", 8)]
public class RoadBlock : MonoBehaviour, IEventHandler
{
    private FightProcess _fightProcess;
    private FightEventProcess _fightEventProcess;
    

    private void Awake()
    {
        _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
        _fightEventProcess = GameObject.FindWithTag("FightController").GetComponent<FightEventProcess>();
    }

    public FightEventConfig fightEventConfig
    {
        get;
        set;
    }

    public FightEventEnd EventEndHandler
    {
        get;
        set;
    }

    public FightEventStart EventStartHandler
    {
        get;
        set;
    }

    public void StartProcess()
    {
        if (EventStartHandler != null)
        {
            EventStartHandler();
        }
    }

    public void InitEvent()
    {
        // For example, "3001|3002|3003" gives road block 3001 and archers [3002, 3003]; a single
        // id leaves the archer list empty, and a non-numeric segment throws.
        string[] npcTypeStr = fightEventConfig.eventValue.Split('|');
        HeroData roadBlockNPCConfig = null;
        List<HeroData> archerConfigList = new List<HeroData>();
        for (int i = 0; i < npcTypeStr.Length; i++)
        {
            if (i == 0)
            {
                roadBlockNPCConfig = FightEventProcess.GetEventNPCConfig(Convert.ToInt32(npcTypeStr[i]));
            }
            else
            {
                archerConfigList.Add(FightEventProcess.GetEventNPCConfig(Convert.ToInt32(npcTypeStr[i])));
            }
            
        }
        _fightProcess.Controller.InitRoadBlockAndArcher(roadBlockNPCConfig, archerConfigList);
        // Flags this round's enemies as generated, since InitRoadBlockAndArcher has already placed
        // them.
        _fightProcess.CurrentRoundEnemyGenerated = true;
    }

    public void GetEnemyList()
    {

    }


    public bool NeedPerpareFight()
    {
        return true;
    }

    public FightEventType GetFightEventType()
    {
        return FightEventType.ROAD_BLOCK;
    }


    public void StartTip()
    {

    }

    public void EndTip()
    {

    }
}
