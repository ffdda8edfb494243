/*
 * On entering lock target, stops movement and marks the hero as fighting, notifying the controller
 * the first time. On the first lock of a round, it also presets CDTick so the first attack waits
 * for a delay instead of a full cooldown.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class LockTargetState : FSMState
    {
        public LockTargetState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.LockTarget;
        }

        public override void OnEnter()
        {
            if (Character.Behavior != null)
            {
                Character.Behavior.StopMove();
            }


            FightController fc = Character.CurrentFightController;
            // IsInFightStatus makes SomeoneStartFight fire only once per hero until something else
            // clears the flag.
            if (!Character.IsInFightStatus)
            {
                fc.SomeoneStartFight(Character);
                Character.IsInFightStatus = true;
            }

            //每轮战斗第一次攻击按站位索引取延迟
            if (!Character.IsFirstRoundDelayAdded && Character.FirstAttackDelay != null)
            {
                // This boss starts one third of the way through its cooldown. With AttackSpeed 90,
                // CDTick becomes 30, so it waits 60 ticks.
                if (Character.IsManYiBoss)
                {
                    Character.CDTick = Character.AttackSpeed / 3;
                }
                else
                {
                    // The position index is clamped to the last delay entry. Position 5 with three
                    // delays uses index 2.
                    int index = Character.PositionIndex < Character.FirstAttackDelay.Length
                        ? Character.PositionIndex
                        : Character.FirstAttackDelay.Length - 1;
                    int leftTime = FightController.GetGameTime(Character.FirstAttackDelay[index]);
                    // Setting CDTick short of AttackSpeed by leftTime makes the first cast wait
                    // exactly leftTime ticks. With AttackSpeed 60 and leftTime 20, CDTick is 40,
                    // so the cast starts 20 ticks later.
                    Character.CDTick = Character.AttackSpeed - leftTime;
                }

                Character.IsFirstRoundDelayAdded = true;
            }
        }
    }
}
