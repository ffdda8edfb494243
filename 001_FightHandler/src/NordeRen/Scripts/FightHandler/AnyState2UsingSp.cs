/*
 * Decides whether the hero starts a special skill (Sp) this update, and stores the chosen skill in
 * NextSpForUse and its slot in SpIndex for UsingSpState to consume. It needs a locked target,
 * permission from CanHeroUseSkill, no Sp already being cast, and a valid SpIndex. Non-main heroes
 * always use the first Sp at full power. Main heroes auto-pick an Sp only in PvP or auto fight,
 * against a per-slot power cost. Otherwise they fire only when an Sp was already queued in
 * NextSpForUse. The check writes to the hero, so each call can change SpIndex and NextSpForUse,
 * not just report a result.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class AnyState2UsingSp : FSMTransition
    {
        public AnyState2UsingSp(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.LockedTarget == null)
            {
                return false;
            }

            if (!Character.CanHeroUseSkill())
            {
                return false;
            }

            //如果正在施任务我的能量又满了，但之前没来得及停止当前的sp
            if (Character.CurrentSkill != null && Character.CurrentSkill.IsSp && Character.Casting)
            {
                return false;
            }

            // This also covers an empty SpList: SpIndex 0 >= Count 0 returns here, so the
            // SpList[0] read below always has an element.
            if (Character.SpIndex >= Character.SpList.Count)
            {
                return false;
            }

            FightController fc = Character.CurrentFightController;

            //杂兵的sp使用与主角sp使用
            if (!Character.IsMainHero)
            {
                if (fc.IsWaitForEnd)
                {
                    return false;
                }

                //增加单人挑战时的BossSp
                SkillData sp = Character.SpList[0];
                // SpIndex is reset to 0 whenever the cast condition holds, even if power is not
                // yet full and the method returns false.
                if (Character.CheckForCastCondition(sp.AIType))
                {
                    Character.SpIndex = 0;
                    // Non-main heroes need a full bar, which matches UsingSpState subtracting
                    // MaxPower for them.
                    if (Character.CurrentPower >= Character.MaxPower)
                    {
                        Character.NextSpForUse = sp;
                        return true;
                    }
                }
            }
            else
            {
                bool isPvP = fc.IsPvP;
                bool isAutoFight = fc.IsAutoFight;

                //逻辑没有问题，先只开放PVP和AutoFight,如果是手动操作，不会使用Sp2 
                if (isPvP || isAutoFight)
                {
                    if (Character.MainHeroAutoUseSpIndex >= 0)
                    {
                        int spId = Character.MainHeroAutoUseSpIndex;
                        // The cost comes from FightConfig.SpPowerConfig by slot. With spId 1,
                        // SpPowerConfig[1] = 200 and CurrentPower 250, the check passes; at 150 it
                        // does not.
                        if (spId < Character.SpList.Count && Character.CurrentPower >= FightConfig.SpPowerConfig[spId])
                        {
                            //Pvp下预知Sp有冲突则不发起Sp
                            if (!fc.CheckMainHeroCanUseSkill(Character, spId))
                            {
                                return false;
                            }

                            SkillData sp = null;
                            if (isAutoFight)
                            {
                                // Auto fight prefers PvPSkillData when one is set. PvP always
                                // takes the SpList entry for the slot.
                                sp = Character.PvPSkillData == null
                                    ? Character.SpList[spId]
                                    : Character.PvPSkillData;
                            }
                            else
                            {
                                sp = Character.SpList[spId];
                            }

                            if (Character.CheckForCastCondition(sp.AIType))
                            {
                                Character.SpIndex = spId;
                                Character.NextSpForUse = sp;
                                if (isAutoFight && fc.FightUI != null)
                                {
                                    fc.FightUI.MaskSkillWhileCast();
                                }

                                return true;
                            }
                        }
                    }

                    // In PvP, any failed auto check ends here, so an Sp queued in NextSpForUse is
                    // never used in PvP.
                    if (isPvP)
                    {
                        return false;
                    }
                }

                // For manual play, and for auto fight when the auto pick failed, an Sp queued
                // elsewhere in NextSpForUse still triggers the transition.
                if (Character.NextSpForUse != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
