/*
 * Loads tollgate fight events from CSV and builds the matching event handler when a fight reaches
 * the configured round. ConfigDict is read lazily into a static dictionary shared by all
 * instances. Init must supply the fight process before any handler is built or heroes are moved,
 * since every builder and MoveToTargetLocation use it. NeedProcess checks for an event on a given
 * round, and InitFightEvent switches on the event type to add a component and hand it the config.
 * MoveToTargetLocation walks the player's heroes forward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using NordeRen.Scripts.FightHandler;

public class FightEventProcess : MonoBehaviour
{
    private FightProcess _fightProcess;

    private static Dictionary<int, FightEventConfig> _configDict;
    public static Dictionary<int, FightEventConfig> ConfigDict
    {
        get
        {
            // The dictionary is assigned before InitConfig because InitConfig fills _configDict
            // directly.
            if (_configDict == null)
            {
                _configDict = new Dictionary<int, FightEventConfig>();
                InitConfig();
            }
            return _configDict;
        }
    }

    /// <summary>
    /// The first line is skipped as a header. The columns are tollgate ID, one-based round (stored
    /// minus one, so CSV round 1 becomes 0), event type number and value string. Only the first row
    /// for each tollgate is kept, so a tollgate has at most one event.
    /// </summary>
    private static void InitConfig()
    {
        Stream stream = ResourceManager.LoadCsv("tollgate_event_config", false);
        var streamReader = new StreamReader(stream);
        var str=streamReader.ReadLine();
        if (str != null)
        {
            var lineStr = streamReader.ReadLine();
            while (lineStr != null)
            {
                var strs = lineStr.Split(',');

                var tollgate = Convert.ToInt32(strs[0]);
                var round = Convert.ToInt32(strs[1])-1;
                var eventType = (FightEventType)Convert.ToInt32(strs[2]);
                var eventValues = strs[3];
                if (!_configDict.ContainsKey(tollgate))
                {
                    _configDict.Add(tollgate, new FightEventConfig(round, eventType, eventValues));
                }

                lineStr = streamReader.ReadLine();

            }
        }

        stream.Close();
    }

    

    public void Init(FightProcess fightProcess)
    {
        _fightProcess = fightProcess;
    }

    /// <summary>
    /// False for tollgates with no event; round must be zero-based to match the stored value.
    /// </summary>
    public bool NeedProcess(int tollgateID, int round)
    {
        if (!ConfigDict.ContainsKey(tollgateID))
        {
            return false;
        }
        var fightEventConfig = ConfigDict[tollgateID];
        return fightEventConfig.round == round;
    }

    /// <summary>
    /// Spawns the prop, adds it to the fight view, and gives the event one guardian hero made from
    /// a character prefab.
    /// </summary>
    private IEventHandler PrizeFightEvent(int tollgateID, int round)
    {
        var go = ResourceManager.Instance.LoadResource("Fight/Item/zizhongche");
        var zzc = Instantiate(go) as GameObject;
        _fightProcess.AddToFightView(zzc);

        var zizhongcheEvent = zzc.AddComponent<ZiZhongChe>();
        zizhongcheEvent.fightEventConfig = ConfigDict[tollgateID];

        var go2 = GameObjectExtensions.Create("Characters/2002/2002");
        var hero = go2.AddComponent<HeroBehavior>();
        zizhongcheEvent.Guardians.Add(hero);
        
        return zizhongcheEvent;
    }

    /// <summary>
    /// The food and poison food builders share the cart prefab and differ only in the component
    /// added.
    /// </summary>
    private IEventHandler FoodFightEvent(int tollgateID, int round)
    {
        var go = ResourceManager.Instance.LoadResource("Fight/Winecart");
        var zzc = Instantiate(go) as GameObject;
        _fightProcess.AddToFightView(zzc);

        IEventHandler foodEvent = zzc.AddComponent<FoodEvent1>();
        foodEvent.fightEventConfig = ConfigDict[tollgateID];

        return foodEvent;
    }

    private IEventHandler PoisonFoodFightEvent(int tollgateID, int round)
    {
        var go = ResourceManager.Instance.LoadResource("Fight/Winecart");
        var zzc = Instantiate(go) as GameObject;
        _fightProcess.AddToFightView(zzc);

        IEventHandler foodEvent = zzc.AddComponent<PoisonFoodEvent>();
        foodEvent.fightEventConfig = ConfigDict[tollgateID];

        return foodEvent;
    }

    /// <summary>
    /// NeedAddToMyList is set before the config, which is the only difference between the two save
    /// event types that use this builder.
    /// </summary>
    private IEventHandler SaveFightEvent(int tollgateID, int round, bool needAddToList = true)
    {
        var go = ResourceManager.Instance.LoadResource("Fight/Item/laolong");
        var zzc = Instantiate(go) as GameObject;
        _fightProcess.AddToFightView(zzc);

        IEventHandler saveNpcEvent = zzc.AddComponent<SaveNPC>();
        (saveNpcEvent as SaveNPC).NeedAddToMyList = needAddToList;
        saveNpcEvent.fightEventConfig = ConfigDict[tollgateID];

        return saveNpcEvent;
    }

    /// <summary>
    /// Events without a prop of their own attach their component to the fight process object.
    /// </summary>
    private IEventHandler ReinforcementFightEvent(int tollgateID, int round)
    {
        var reinforcementEvent = _fightProcess.gameObject.AddComponent<Reinforcement>();
        reinforcementEvent.fightEventConfig = ConfigDict[tollgateID];

        return reinforcementEvent;
    }
    
    private IEventHandler BreakRoadBlockFightEvent(int tollgateID, int round)
    {
        var breakRoadBlockEvent = _fightProcess.gameObject.AddComponent<RoadBlock>();

        breakRoadBlockEvent.fightEventConfig = ConfigDict[tollgateID];

        return breakRoadBlockEvent;
    }
    /// <summary>
    /// BreakOut locates the fight process through the tagged object in its own Awake.
    /// </summary>
    private IEventHandler BreakOutFightEvent(int tollgateID, int round)
    {
        var breakOutEvent = _fightProcess.gameObject.AddComponent<BreakOut>();
        breakOutEvent.fightEventConfig = ConfigDict[tollgateID];
        return breakOutEvent;
    }
    /// <summary>
    /// 初始化 某个关卡 某一波
    /// </summary>
    public IEventHandler InitFightEvent(int tollgateID, int round)
    {
        // Throws KeyNotFoundException for a tollgate with no config row; an event type not in the
        // switch returns null.
        var  fightEventConfig = ConfigDict[tollgateID];
        IEventHandler eventHandler = null;
        Debug.Log(fightEventConfig.eventType);
        switch (fightEventConfig.eventType)
        {
            case FightEventType.EVENT_TYPE_ITEM:
                eventHandler = PrizeFightEvent(tollgateID, round);
                break;

            case FightEventType.EVENT_TYPE_SAVE_WITHOUT_ADD_TO_MYLIST:
                eventHandler = SaveFightEvent(tollgateID, round, false);
                break;
            case FightEventType.EVENT_TYPE_SAVE_WITH_ADD_TO_MYLIST:
                eventHandler = SaveFightEvent(tollgateID, round, true);
                break;

            case FightEventType.EVENT_TYPE_FOOD:
                eventHandler = FoodFightEvent(tollgateID, round);
                break;
            case FightEventType.EVENT_TYPE_POISION_FOOD:
                eventHandler = PoisonFoodFightEvent(tollgateID, round);
                break;

            case FightEventType.EVENT_TYPE_BREAK_ROAD_BLOCK:
                eventHandler = BreakRoadBlockFightEvent(tollgateID, round);
                break;
            case FightEventType.EVENT_TYPE_BREAK_OUT:
                eventHandler = BreakOutFightEvent(tollgateID, round);
                break;
            case FightEventType.EVENT_TYPE_EINFORCEMENT:
                eventHandler = ReinforcementFightEvent(tollgateID, round);
                break;
        }
        return eventHandler;


    }

    /// <summary>
    /// Builds NPC hero data from the cortege config of typeID, with awake skill level 1, max power
    /// 1000, skill sequence {0,0,1}, and base attack speed 2.8 passed through
    /// FightController.GetGameTime.
    /// </summary>
    public static HeroData GetEventNPCConfig(int typeID)
    {
        var cortegeConfig = CortegeProperty.GetCortegeConfig(typeID);
        var heroData = new HeroData();
        heroData.AwakeSkillID = cortegeConfig.awakeSkillID;
        heroData.AwakeSkillLevel = 1;
        heroData.PowerPerSecond = cortegeConfig.autoReply;
        heroData.NormalSkillID = cortegeConfig.normalSkillID;
        heroData.TalentSkillID = cortegeConfig.talentSkillID;
        heroData.AwakeSkillID = cortegeConfig.awakeSkillID;
        heroData.MaxPower = 1000;
        heroData.BaseMaxHP = cortegeConfig.baseMaxHp;
        heroData.CurrentHP = cortegeConfig.baseMaxHp;
        heroData.BaseMoveSpeed = cortegeConfig.baseMoveSpeed / 10;
        heroData.BasePhysicalDamage = cortegeConfig.basePhysicalAttack;
        heroData.BasePhysicalDefence = cortegeConfig.basePhysicalDefence;
        heroData.BaseAttackSpeed = 2.8f;
        heroData.TypeID = cortegeConfig.typeID;
        heroData.AttackPlusPower = cortegeConfig.baseAttackReply;
        heroData.SkillSeq = new int[] { 0, 0, 1 };

        heroData.BaseAttackSpeed =
            (float)FightController.GetGameTime(heroData.BaseAttackSpeed);
        heroData.BaseMoveSpeed = heroData.BaseMoveSpeed * 10;

        return heroData;
    }

    /// <summary>
    /// Hero i in MyList moves to moveDis plus i*0.8 further along Z, so with moveDis 5, heroes 0, 1
    /// and 2 go to +5, +5.8 and +6.6. moveEndHandler is called only from the last hero's arrival
    /// callback, and not at all if that hero has no behavior.
    /// </summary>
    public void MoveToTargetLocation( float moveDis, HeroMoveEndHandler moveEndHandler = null)
    {

        var heroCount = _fightProcess.Controller.MyList.Count;
        for (var i = 0; i < heroCount; i++)
        {
            var behavoir = (HeroBehavior)_fightProcess.Controller.MyList[i].Behavior;
            if (behavoir != null)
            {
                Vector3 pos1 = new Vector3(behavoir.transform.position.x, behavoir.transform.position.y,
                behavoir.transform.position.z + moveDis + i*0.8f);
                if (i == heroCount - 1)
                {
                    behavoir.MoveToPosition(pos1, 3, delegate()
                    {
                        behavoir.StopMove();
                        if (moveEndHandler != null)
                        {
                            moveEndHandler();
                        }
                    });
                }
                else
                {
                    behavoir.MoveToPosition(pos1, 3, delegate()
                    {
                        behavoir.StopMove();
                    });

                }
            }
        }
    }

    /// <summary>
    /// Both tip hooks here are empty.
    /// </summary>
    public void StartTip()
    {
    }

    public void EndTip()
    {
    }
}
