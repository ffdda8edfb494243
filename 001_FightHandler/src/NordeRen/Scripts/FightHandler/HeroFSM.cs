/*
 * Runs one hero's combat loop as a state machine, built once in the constructor. The normal cycle
 * is init, find target, lock target, start cast, front swing, using skill, then back swing.
 * Channel skills pass through channeling and channel end before the back swing. Cast finished then
 * returns to find target. Any-state transitions can jump to cast finished, dead, using Sp (which
 * leads to start cast) or fight end. Each Update call is one tick: it advances the attack
 * cooldown, then either switches state or runs the active state's OnUpdate, never both.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class HeroFSM : FiniteStateMachine
    {
        private HeroController character;

        public HeroFSM(HeroController character)
        {
            this.character = character;
            InitHeroFSM();
        }

        /// <summary>
        /// The state left on the most recent switch; null after Reset or before the first switch.
        /// </summary>
        public FSMState PreviousState { get; set; }

        /// <summary>
        /// Resets only the machine's pointers. Hero counters such as CDTick and SwingTick keep
        /// their values.
        /// </summary>
        public void Reset()
        {
            PreviousState = null;
            ActiveState = InitialState;
        }

        public override void Update()
        {
            // CDTick rises by one per tick until it reaches AttackSpeed, in every state. With
            // AttackSpeed 30, it stops at 30, so LockTarget2StartCast can fire as soon as a target
            // is locked.
            if (character.CDTick < character.AttackSpeed)
            {
                character.CDTick++;
            }

            // Any-state transitions are checked first, in registration order: cast finished, dead,
            // using Sp, fight end. A condition that stays true, such as Dead, re-enters its target
            // state on every update.
            var resultState = CheckState(AnyState);

            if (resultState == null && ActiveState != null)
                resultState = CheckState(ActiveState);

            // OnEnter of the new state runs before ActiveState is reassigned, so inside OnEnter,
            // ActiveState still refers to the old state.
            if (resultState != null)
            {
                ActiveState.OnExit();
                PreviousState = ActiveState;
                resultState.OnEnter();
                ActiveState = resultState;
            }
            else
            {
                if (ActiveState != null)
                {
                    ActiveState.OnUpdate();
                }
            }
        }

        #region Init FSM 

        /// <summary>
        /// The transition locals are never read again, because each transition registers itself
        /// into its source state's list. Their construction order sets check priority within each
        /// state.
        /// </summary>
        private void InitHeroFSM()
        {
            FSMInitState initState = new FSMInitState(character);
            BackSwingState backSwingState = new BackSwingState(character);
            CastFinishedState castFinishedState = new CastFinishedState(character);
            DeadState deadState = new DeadState(character);
            FindTargetState findTargetState = new FindTargetState(character);
            FrontSwingState frontSwingState = new FrontSwingState(character);
            LockTargetState lockTargetState = new LockTargetState(character);
            StartCastState startCastState = new StartCastState(character);
            UsingSkillState usingSkillState = new UsingSkillState(character);
            UsingSpState usingSpState = new UsingSpState(character);
            ChannelingState channelingState = new ChannelingState(character);
            ChannelEndState channelEndState = new ChannelEndState(character);
            FightEndState fightEndState = new FightEndState(character);

            AnyState = new AnyCurrentState(character);
            InitialState = initState;
            ActiveState = InitialState;

            FindTarget2LockTarget findTarget2LockTarget = new FindTarget2LockTarget(findTargetState, lockTargetState,
                character);
            // Created before the StartCast transition, so losing the target wins over a ready
            // cooldown.
            LockTarget2FindTarget lockTarget2FindTarget = new LockTarget2FindTarget(lockTargetState, findTargetState,
                character);
            LockTarget2StartCast lockTarget2StartCast = new LockTarget2StartCast(lockTargetState, startCastState,
                character);
            // Start cast lasts exactly one update before the front swing begins.
            DefaultTransition startCast2FrontSwing = new DefaultTransition(startCastState, frontSwingState, character);
            FrontSwing2UsingSkill frontSwing2UsingSkill = new FrontSwing2UsingSkill(frontSwingState, usingSkillState,
                character);
            UsingSkill2BackSwing usingSkill2BackSwing = new UsingSkill2BackSwing(usingSkillState, backSwingState,
                character);
            // Using skill leaves by skill style. A style that is neither Instant nor Channel has
            // no matching transition and stays in this state.
            UsingSkill2Channeling usingSkill2Channeling = new UsingSkill2Channeling(usingSkillState, channelingState, character);
            Channeling2ChannelEnd channeling2ChannelEnd = new Channeling2ChannelEnd(channelingState, channelEndState, character);
            DefaultTransition usingChannelEnd2BackSwing = new DefaultTransition(channelEndState,backSwingState, character);
            BackSwing2CastFinished backSwing2CastFinished = new BackSwing2CastFinished(backSwingState, castFinishedState,
                character);
            DefaultTransition castFinished2FindTarget = new DefaultTransition(castFinishedState, findTargetState,
                character);

            AnyState2CastFinished anyState2CastFinished = new AnyState2CastFinished(AnyState, castFinishedState,
                character);
            AnyState2Dead anyState2Dead = new AnyState2Dead(AnyState, deadState, character);
            AnyState2UsingSp anyState2UsingSp = new AnyState2UsingSp(AnyState, usingSpState, character);
            AnyState2FightEnd anyState2FightEnd = new AnyState2FightEnd(AnyState, fightEndState, character);
            DefaultTransition usingSp2Start = new DefaultTransition(usingSpState, startCastState, character);
            DefaultTransition init2FindTarget = new DefaultTransition(initState, findTargetState, character);
        }

        #endregion
    }
}
