/*
 * Implements a level event that brings in reinforcements. InitEvent reads NPC ids from the event
 * config and hands their HeroData to the controller. It then spawns a BOSS wave and rebuilds the
 * hero progress line. On any round other than 0 it stops the player's heroes and lets Update glide
 * the camera carrier forward, firing EventStartHandler through AdjustEnd only once the carrier
 * arrives. On round 0 it fires the handler at the end of the frame instead. StartProcess does
 * nothing, so the start signal comes only from this path, and Awake must have run first to cache
 * FightProcess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Project.FightEditor;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// 关卡事件 增援
/// </summary>
[Event("TRIGGER_EVENT", 6)]
public class Reinforcement : MonoBehaviour, IEventHandler
{
    /// <summary>
    /// Cached in Awake from the object tagged FightController; InitEvent and Update both
    /// dereference it.
    /// </summary>
    private FightProcess _fightProcess;
    private FightEventProcess _fightEventProcess;
    /// <summary>
    /// Set in InitEvent and consumed by Update while _needAdjust is true.
    /// </summary>
    private Vector3 _targetCameraPosition;
    private bool _needAdjust;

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
    }

    public void InitEvent()
    {
        // eventValue is a '|'-separated list of integer NPC ids, kept in order; for example
        // "1001|1002" yields two HeroData entries. A segment that is empty or not numeric makes
        // Convert.ToInt32 throw.
        string[] npcTypeStr = fightEventConfig.eventValue.Split('|');
        List<HeroData> eventNPCList = new List<HeroData>();
        for (int i = 0; i < npcTypeStr.Length; i++)
        {
            eventNPCList.Add(FightEventProcess.GetEventNPCConfig(Convert.ToInt32(npcTypeStr[i])));
        }
        _fightProcess.Controller.InitReinforcement(eventNPCList);
        _fightProcess.GenerateEnemy(new GenerateEnemyDef(GenerateEnemyDef.GenerateMonsterType.BOSS));

        _fightProcess.UIHandle.InitMyHeroProgressLine();

        if (_fightProcess.CurrentRound != 0)
        {
            Vector3 fightStartPos = FightConfigHelper.Instance.GetFightStartPos(_fightProcess.CurrentRound);
            // Keeps x and y of the round's start position and moves z ahead by half the battle
            // length; for example, start z 20 and battleLength 10 give a target z of 25.
            _targetCameraPosition = new Vector3(fightStartPos.x, fightStartPos.y, fightStartPos.z + FightConfig.battleLength / 2);
            _needAdjust = true;
            // Drops the camera's follow target before Update starts moving the carrier directly.
            _fightProcess.CurrentFightScene.CameraMovement.ClearCameraTarget();
            for (int i = 0; i < _fightProcess.Controller.MyList.Count; i++)
            {
                // Entries whose Behavior is not a HeroBehavior are skipped rather than stopped.
                HeroBehavior hb = _fightProcess.Controller.MyList[i].Behavior as HeroBehavior;
                if (hb != null)
                {
                    hb.StopMove();
                }
            }
        }
        else
        {
            // With no camera move needed, the start signal only waits for the end of this frame.
            StartCoroutine("AdjustEnd");
        }
    }

    /// <summary>
    /// Waits until the end of the current frame, then invokes EventStartHandler if one is assigned.
    /// </summary>
    private IEnumerator AdjustEnd()
    {
        yield return new WaitForEndOfFrame();
        if (EventStartHandler != null)
        {
            EventStartHandler();
        }
    }


    void Update()
    {
        if (_needAdjust)
        {
            Transform camTransform = _fightProcess.CurrentFightScene.FightCameraCarrier.transform;
            // Moves at 10 units per second regardless of frame rate, so a 5-unit gap closes in
            // about half a second.
            camTransform.position = Vector3.MoveTowards(camTransform.position, _targetCameraPosition, 10 * Time.deltaTime);

            // MoveTowards lands exactly on the target, so this squared-distance test (distance
            // below about 0.03) is eventually met.
            if (((Vector3)(_fightProcess.CurrentFightScene.FightCameraCarrier.transform.position - _targetCameraPosition)).sqrMagnitude < 0.001f)
            {
                Debug.Log("adjust end");
                // Cleared before starting the coroutine so AdjustEnd is started only once per
                // adjustment.
                _needAdjust = false;
                StartCoroutine("AdjustEnd");
            }
        }
    }

    public bool NeedPerpareFight()
    {
        return true;
    }

    public FightEventType GetFightEventType()
    {
        return FightEventType.RIENFORCEMENT;
    }


    public void StartTip()
    {

    }

    public void EndTip()
    {

    }
}
