/*
 * On entry, pays for and activates the Sp chosen by AnyState2UsingSp, then a default transition
 * leads to start cast.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class UsingSpState : FSMState
    {
        public UsingSpState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.UsingSp;
        }

        public override void OnEnter()
        {
            FightController fightController = Character.CurrentFightController;
            if (Character.IsMainHero)
            {
                // Main heroes pay the per-slot cost at SpIndex, set by AnyState2UsingSp. Other
                // heroes pay MaxPower, matching the full-bar rule there.
                Character.MinusPower(FightConfig.SpPowerConfig[Character.SpIndex],
                    ChangeLog.GetChangeLog(ModifyReason.UseSp, Character, null));
            }
            else
            {
                Character.MinusPower(Character.MaxPower,
                    ChangeLog.GetChangeLog(ModifyReason.UseSp, Character, null));
            }
                

            fightController.HeroStartUseSp(Character);
            if (Character.Behavior != null)
            {
                Character.Behavior.RemoveCurrentEffect();
            }
            // NextSpForUse is cleared so the queued-Sp check in AnyState2UsingSp does not fire
            // again for the same skill.
            Character.CurrentSkill = Character.NextSpForUse;
            Character.NextSpForUse = null;
            // The local capture makes the timer callback reset the cooldown on this skill even
            // after CurrentSkill changes. The skill's cooldown is set to TotalCD and cleared to
            // zero by a global timer created with TotalCD.
            SkillData curSkill = Character.CurrentSkill;
            if (curSkill.TotalCD > 0)
            {
                curSkill.SkillCD = curSkill.TotalCD;
                fightController.CreateGlobalTimer(curSkill.TotalCD, curSkill.TotalCD, (object o) =>
                {
                    curSkill.SkillCD = 0;
                }, null, null);
            }
        }
    }
}
