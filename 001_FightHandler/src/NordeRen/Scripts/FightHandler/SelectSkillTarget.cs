/*
 * Picks the heroes a skill acts on from a caster's ally and enemy lists, following a
 * SelectTargetBlock. GetSelectTarget branches on the block's select type: one target chosen by
 * GetTargetedSelect, a group chosen by one of the multi-select helpers, or the candidates within
 * an area around the target or the caster. Most helpers start from GetProtentialTarget, which
 * copies the ally list, the enemy list or both into a new list, so later removals and sorts leave
 * the caster's own lists alone. Group and area results then pass through FilterHero when the block
 * has a targetFilter, which trims them to the filter's count either at random or after sorting.
 * Unknown enum values are logged in debug builds and give a null or empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeRen.Scripts.FightHandler
{
    public static class SelectSkillTarget
    {
        /// <summary>
        /// Returns 1, 0 or -1 in the way a comparison does.
        /// </summary>
        public delegate int comparer(float a, float b);
        static comparer lr;
        static comparer ls;

        /// <summary>
        /// Trims a copy of heroList down to targetFilter.count. reduce is how many heroes must go,
        /// and when it is zero or negative nothing is removed. For example, 5 heroes with a count
        /// of 2 give a reduce of 3.
        /// </summary>
        public static List<HeroController> FilterHero(TargetFilter targetFilter, List<HeroController> heroList)
        {
            // 创建副本
            var resultHeroes = new List<HeroController>();
            for (int i = 0; i < heroList.Count; i++)
            {
                resultHeroes.Add(heroList[i]);
            }

            var reduce = resultHeroes.Count - targetFilter.count;

            if (targetFilter.compareSort == CompareSort.Random)
            {
                // Each pass removes one entry at a random index up to the current last position,
                // so 5 heroes with a reduce of 3 leave 2 random survivors. No sorting is done on
                // this path.
                for (int i = 0; i < reduce; i++)
                {
                    var index = CalculateController.Roll(0, resultHeroes.Count - 1);
                    resultHeroes.RemoveAt(index);
                }

                return resultHeroes;
            }

            // 比大小function
            comparer com = null;
            switch (targetFilter.compareSort)
            {
                case CompareSort.Greater:
                    com = (a, b) =>
                    {
                        if (a == b)
                            return 0;
                        return a > b ? 1 : -1;
                    };
                    break;
                case CompareSort.Less:
                    com = (a, b) =>
                    {
                        if (a == b)
                            return 0;
                        return a < b ? 1 : -1;
                    };
                    break;
            }


            SortDelegate sd = null;

            switch (targetFilter.sortFunc)
            {
                case SortFunc.HP:
                    sd = (left, right) =>
                    {
                        return com != null ? com(left.CurrentHPRatio, right.CurrentHPRatio) : 0;
                    };
                    break;
                case SortFunc.Power:
                    sd = (left, right) =>
                    {
                        return com != null ? com(left.CurrentPower, right.CurrentPower) : 0;
                    };
                    break;
                case SortFunc.LessHpAndDebuff:
                    // 先判断debuff再判断hp
                    sd = (left, right) =>
                    {
                        if (com == null)
                        {
                            return 0;
                        }
                        var isContainsDebuffOfLeft = left.MyDebuffs.Count > 0 || left.MyDots.Count > 0;
                        var isContainsDebuffOfRight = right.MyDebuffs.Count > 0 || right.MyDots.Count > 0;

                        if (isContainsDebuffOfLeft != isContainsDebuffOfRight)
                        {
                            // 谁包含debufff谁靠后
                            if (isContainsDebuffOfLeft)
                            {
                                return 1;
                            }
                            return -1;
                        }
                        // debuff没有影响，接着比compare
                        return com(left.CurrentHPRatio, right.CurrentHPRatio);
                    };
                    break;
            }

            // With an unknown sortFunc the list stays in candidate order, and the trim below just
            // cuts off its tail.
            if (sd != null)
            {
                FightController.SortList(resultHeroes, sd);
            }

            // Drops the last reduce entries, so the heroes kept are the first ones in the order
            // SortList produced.
            for (; reduce > 0; reduce--)
            {
                resultHeroes.RemoveAt(resultHeroes.Count - 1);
            }

            return resultHeroes;
        }

        // base function
        private static List<HeroController> GetProtentialTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = new List<HeroController>();
            switch (sBlock.targetType)
            {
                case TargetType.Ally:
                    for (int i = 0; i < caster.AllyList.Count; i++)
                    {
                        protentialList.Add(caster.AllyList[i]);
                    }
                    break;
                case TargetType.Enemy:
                    for (int i = 0; i < caster.TargetList.Count; i++)
                    {
                        protentialList.Add(caster.TargetList[i]);
                    }
                    break;
                case TargetType.EveryOne:
                    protentialList = new List<HeroController>();
                    for (int i = 0; i < caster.AllyList.Count; i++)
                    {
                        protentialList.Add(caster.AllyList[i]);
                    }
                    for (int i = 0; i < caster.TargetList.Count; i++)
                    {
                        protentialList.Add(caster.TargetList[i]);
                    }
                    break;
                default:
                    if (FightConfig.DEBUG)
                    {
                        FightController.LogError(skillID + " can't get TargetType in GetProtentialTarget");
                    }
                    break;
            }
            return protentialList;
        }
        /// <summary>
        /// 目标来源+目标类型+距离排序
        /// 获得游戏坐标有相对距离的(有间距)最近/最远单位
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static HeroController GetNearesetTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            // The starting value caps the search, so a candidate 100000 or more away is never
            // picked. The strict less-than keeps the first of several equally near candidates.
            int distance = 100000;
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            HeroController target = null;
            for (int i = 0; i < protentialList.Count; i++)
            {
                var tempDistance = Math.Abs(protentialList[i].GamePos - caster.GamePos);
                if (tempDistance < distance)
                {
                    distance = tempDistance;
                    target = protentialList[i];
                }
            }
            return target;
        }

        private static HeroController GetFarthestTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            // Starting at 0 with a strict greater-than means a candidate at the caster's own
            // GamePos is never picked. If every candidate is there, the result is null.
            int distance = 0;
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            HeroController target = null;
            for (int i = 0; i < protentialList.Count; i++)
            {
                var tempDistance = Math.Abs(protentialList[i].GamePos - caster.GamePos);
                if (tempDistance > distance)
                {
                    distance = tempDistance;
                    target = protentialList[i];
                }
            }
            return target;
        }

        /// <summary>
        /// 攻击返回主角
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static HeroController GetMainHeroTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            // Returns the first main hero in candidate order, or null when there is none.
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            HeroController target = null;
            for (int i = 0; i < protentialList.Count; i++)
            {
                if (protentialList[i].IsMainHero)
                {
                    return protentialList[i];
                }
            }
            return target;
        }

        private static HeroController GetRandomTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);

            if (protentialList.Count > 0)
            {
                // The roll is used directly as an index, so each call gives one candidate; an
                // empty list gives null.
                int roll = CalculateController.Roll(0, protentialList.Count - 1);
                return protentialList[roll];
            }
            return null;
        }

        private static HeroController GetLowestHpTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);

            HeroController target = null;
            if (protentialList.Count > 0)
            {
                // Starts from the first candidate and switches only on a strictly lower ratio, so
                // ties keep the earlier hero.
                target = protentialList[0];
                var hp = protentialList[0].CurrentHPRatio;

                for (int i = 1; i < protentialList.Count; i++)
                {
                    if (protentialList[i].CurrentHPRatio < hp)
                    {
                        hp = protentialList[i].CurrentHPRatio;
                        target = protentialList[i];
                    }
                }
            }

            return target;
        }

        private static HeroController GetHightestPowerTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);

            HeroController target = null;
            if (protentialList.Count > 0)
            {
                // Index 0 becomes the result before the main-hero check, so a main hero first in
                // the list is returned unless a later non-main hero has strictly more power.
                target = protentialList[0];
                var power = protentialList[0].CurrentPower;

                for (int i = 1; i < protentialList.Count; i++)
                {
                    if (protentialList[i].IsMainHero)
                        continue;
                    if (protentialList[i].CurrentPower > power)
                    {
                        power = protentialList[i].CurrentPower;
                        target = protentialList[i];
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Orders heroes by ascending GamePos, and treats a null on either side as equal.
        /// </summary>
        private static int CompareGamePos(HeroController left, HeroController right)
        {
            if(left==null||right==null)
            {
                return 0;
            } 
            if(left.GamePos==right.GamePos)
            {
                return 0;
            } 
            if(left.GamePos>right.GamePos)
            {
                return 1;
            }
            return-1;
        }
        /// <summary>
        /// 攻击倒数第2个目标(被虐专用)
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static HeroController GetManyiTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            // Reads caster.TargetList directly and ignores targetType. For example, enemies [A, B,
            // C] give B, a single enemy gives that enemy, and no enemies give null.
            var heroList = caster.TargetList;
            if (heroList.Count <= 0)
            {
                return null;
            }
            if (heroList.Count <= 1)
            {
                return heroList[0];
            }
            return heroList[heroList.Count - 2];
        }

        /// <summary>
        /// 攻击带有最多debuff类型的敌人
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static HeroController GetMostDebuffTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            List<HeroController> toggleList = GetProtentialTarget(sBlock, caster, skillID);

            HeroController target = null;
            if (toggleList.Count > 0)
            {
                // Counts debuff types plus dots. A later candidate wins only with a strictly
                // larger count, so ties keep the earlier one.
                int debuffNumber = toggleList[0].MyDebuffs.Count + toggleList[0].MyDots.Count;
                target = toggleList[0];

                for (int i = 1; i < toggleList.Count; i++)
                {
                    int temDebuffNumber = toggleList[i].MyDebuffs.Count + toggleList[i].MyDots.Count;
                    if (temDebuffNumber > debuffNumber)
                    {
                        debuffNumber = temDebuffNumber;
                        target = toggleList[i];
                    }
                }
            }

            return target;
        }

        private static HeroController GetMidPosTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            List<HeroController> toggleList = GetProtentialTarget(sBlock, caster, skillID);
            var toggleList2 = new List<HeroController>();
            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList2.Add(toggleList[i]);
            }

            HeroController target = null;
            if (toggleList.Count > 0)
            {

                // List.Sort is not stable, so candidates that share a GamePos can come out in any
                // order.
                toggleList2.Sort(CompareGamePos);

                // Count/2 picks the exact middle of an odd-length list and the upper middle of an
                // even one: 5 sorted heroes give index 2, and 4 heroes also give index 2, the
                // third.
                target = toggleList2[((toggleList2.Count) / 2)];

            }

            return target;
        }

        /// <summary>
        /// 首次攻击者
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static HeroController GetFirstTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            // For EveryOne this is the first ally, since allies are listed before enemies.
            return protentialList.Count > 0 ? protentialList[0] : null;
        }

        private static HeroController GetSelf(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            // Returns the caster whatever the block's targetType is.
            return caster;
        }

        private static List<HeroController> GetAllTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);

            return protentialList;
        }

        /// <summary>
        /// 随机选择X目标,可能有同目标
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static List<HeroController> RandomGetXTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            var resultList = new List<HeroController>();
            // A count of -1 means as many picks as there are candidates. Picks are made with
            // replacement, so 3 candidates with a count of 3 can give A, A, C. An empty candidate
            // list gives an empty result.
            int number = (sBlock.count != -1) ? sBlock.count : protentialList.Count;

            for (int i = 0; i < number && protentialList.Count > 0; i++)
            {
                int index = CalculateController.Roll(0, protentialList.Count - 1);
                resultList.Add(protentialList[index]);
            }
            return resultList;
        }

        private static List<HeroController> GetRandomXTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            var backList = new List<HeroController>();

            // 复制列表
            for (int i = 0; i < protentialList.Count; i++)
            {
                backList.Add(protentialList[i]);
            }

            // 洗牌
            for (int i = 0; i < backList.Count; i++)
            {
                int index = CalculateController.Roll(0, protentialList.Count - 1);

                var temp = backList[i];
                backList[i] = backList[index];
                backList[index] = temp;
            }

            // 取洗牌后的列表的前X个
            int limit = (sBlock.count != -1) ? sBlock.count : protentialList.Count;
            var resultList = new List<HeroController>(limit);
            for (int i = 0; i < limit; i++)
            {
                if (i < backList.Count)
                {
                    resultList.Add(backList[i]);
                }
                else
                {
                    break;
                }
            }
            return resultList;
        }

        /// <summary>
        /// 除主角外的所有目标
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        private static List<HeroController> GetAllTargetsExpectHero(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            var protentialList = GetProtentialTarget(sBlock, caster, skillID);
            var targetList = new List<HeroController>();
            // number limits the indices scanned, not the heroes returned. A count of 3 with a main
            // hero at index 1 scans indices 0 to 2 and returns two heroes.
            int number = (sBlock.count != -1) ? sBlock.count : protentialList.Count;
            for (int i = 0; i < number && i < protentialList.Count; i++)
            {
                if (!protentialList[i].IsMainHero)
                {
                    targetList.Add(protentialList[i]);
                }
            }
            return targetList;
        }

        private static List<HeroController> GetMultiSelectTarget(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            List<HeroController> toggleList = null;
            switch (sBlock.multiSelectFunc)
            {
                case MultiSelectFunc.RandomChooseXTargets:
                    toggleList = RandomGetXTarget(sBlock, caster, skillID);
                    break;
                case MultiSelectFunc.AllTargetsExceptMainHero:
                    toggleList = GetAllTargetsExpectHero(sBlock, caster, skillID);
                    break;
                case MultiSelectFunc.AllTargets:
                    toggleList = GetAllTarget(sBlock, caster, skillID);
                    break;
                case MultiSelectFunc.ChooseRandom:
                    toggleList = GetRandomXTarget(sBlock, caster, skillID);
                    break;
                default:
                    if (FightConfig.DEBUG)
                    {
                        FightController.LogError(skillID + " can't get multiSelectFunc type in GetMultiSelectTarget");
                    }
                    break;
            }

            // The filter runs on whatever list the chosen method returned.
            if (sBlock.targetFilter != null)
            {
                return FilterHero(sBlock.targetFilter, toggleList);

            }
            return toggleList;
        }

        private static List<HeroController> GetAreaSelectTarget(SelectTargetBlock sBlock, HeroController caster, int skillID, HeroController target)
        {
            var heroes = new List<HeroController>();
            HeroController center = null;
            switch (sBlock.areaCenter)
            {
                case AreaCenterType.Target:
                    center = target;
                    break;
                case AreaCenterType.Caster:
                    center = caster;
                    break;
                default:
                    if (FightConfig.DEBUG)
                    {
                        FightController.LogError(skillID + " can't get areaCenter type in GetAreaSelectTarget");
                    }
                    break;
            }
            // center stays null for an unknown areaCenter or a null target, and then the result is
            // an empty list.
            if (center == null)
            {
                return heroes;
            }

            var protentialHeroes = GetProtentialTarget(sBlock, caster, skillID);
            var length = FightController.GetGameLength(sBlock.area);
            var number = sBlock.count != -1 ? sBlock.count : protentialHeroes.Count;

            if (number > 0)
            {
                for (int i = 0; i < protentialHeroes.Count; i++)
                {
                    // When includeTarget is false the center itself is skipped by UID, whether the
                    // center is the target or the caster.
                    if (!sBlock.includeTarget && center.UID == protentialHeroes[i].UID)
                        continue;
                    // The distance must be strictly less than the game length. With the center at
                    // 500 and a length of 200, units at 350 and 690 (distances 150 and 190) are
                    // taken, but a unit at 720 (distance 220) is not. Candidates are taken in list
                    // order until number is reached, and a count of 0 gives none.
                    if (Math.Abs(protentialHeroes[i].GamePos - center.GamePos) < length)
                    {
                        heroes.Add(protentialHeroes[i]);
                        if (heroes.Count >= number)
                            break;
                    }
                }
            }


            if (sBlock.targetFilter != null)
            {
                return FilterHero(sBlock.targetFilter, heroes);

            }
            return heroes;
        }
        /// <summary>
        /// 目标来源+目标类型+距离排序
        /// 获得 最近/最远/血量最低/血量最高/主单位/自己
        /// </summary>
        /// <param name="sBlock"></param>
        /// <param name="caster"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        public static HeroController GetTargetedSelect(SelectTargetBlock sBlock, HeroController caster, int skillID)
        {
            HeroController target = null;
            // A null block is logged even outside debug builds.
            if (sBlock == null)
            {
                FightController.LogError(skillID + " can't get targetedSelect");
                return target;
            }
            switch (sBlock.targetedSelect)
            {
                case TargetedSelectFunc.NearestTarget:
                    // A locked target wins over the nearest search, whatever the targetType or
                    // distance.
                    if (caster.LockedTarget != null)
                    {
                        target = caster.LockedTarget;
                    }
                    else
                    {
                        target = GetNearesetTarget(sBlock, caster, skillID);
                    }
                    break;
                case TargetedSelectFunc.FarthestTarget:
                    target = GetFarthestTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.HighestPowerTarget:
                    target = GetHightestPowerTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.LowestHpTarget:
                    target = GetLowestHpTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.MainHeroTarget:
                    target = GetMainHeroTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.Me:
                    target = GetSelf(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.RandomTarget:
                    target = GetRandomTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.MidPosTarget:
                    target = GetMidPosTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.ManyiTarget:
                    target = GetManyiTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.MostDebuffTarget:
                    target = GetMostDebuffTarget(sBlock, caster, skillID);
                    break;
                case TargetedSelectFunc.FirstTarget:
                    target = GetFirstTarget(sBlock, caster, skillID);
                    break;
                default:
                    if (FightConfig.DEBUG)
                    {
                        FightController.LogError(skillID + " can't get targetedSelect type in GetTargetedSelect");
                    }
                    break;
            }

            return target;
        }

        /// <summary>
        /// SingleTarget always returns a one-element list, which holds null when no target was
        /// found. An unknown select type returns null rather than an empty list.
        /// </summary>
        public static List<HeroController> GetSelectTarget(SelectTargetBlock sBlock, HeroController caster, int skillID, HeroController target)
        {
            List<HeroController> heroList = null;
            switch (sBlock.selectFuncType)
            {
                case SelectFuncType.SingleTarget:
                    heroList = new List<HeroController>();
                    heroList.Add(GetTargetedSelect(sBlock, caster, skillID));
                    break;
                case SelectFuncType.MultiTarget:
                    heroList = GetMultiSelectTarget(sBlock, caster, skillID);
                    break;
                case SelectFuncType.AreaTarget:
                    heroList = GetAreaSelectTarget(sBlock, caster, skillID, target);
                    break;
                default:
                    if (FightConfig.DEBUG)
                    {
                        FightController.LogError(skillID + " can't get selectFuncType type in GetSelectTarget");
                    }
                    break;
            }

            return heroList;
        }
    }

}
