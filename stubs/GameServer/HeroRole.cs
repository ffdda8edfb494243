// The hero area's part of the player state: hero shards, and what a hero's level and advance level make of its
// cortege_base row.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GameServer
{
    public partial class Role
    {
        // Hero shards by hero type id (debris_list, object type 10).
        public Dictionary<int, int> CortegeDebris = new Dictionary<int, int>();
        // The role's own skills (skill_base ids above 40000) learned so far, by level.
        public Dictionary<int, int> RoleSkills = new Dictionary<int, int>();
        // The collection book: every hero type the role has had, and the sets (combine_prize, from 1) whose prize it took.
        public List<int> CollectedCorteges = new List<int>();
        public List<int> TakenCombinePrizes = new List<int>();
        public Cortege MainCortege()
        {
            return Corteges.Find(c => c[cortegePropertyDef.equipOrder] == 1);
        }

        public Cortege FindCortege(long id)
        {
            return Corteges.Find(c => c.Id == id);
        }

        // Field 22, teamFightCapacity: the lined-up heroes' fightCapacity summed.
        public long TeamFightCapacity()
        {
            long sum = 0;
            foreach (Cortege c in Corteges.FindAll(c => c[cortegePropertyDef.equipOrder] > 0))
                sum += c[cortegePropertyDef.fightCapacity];
            return sum;
        }
    }

    public partial class Cortege
    {
        [JsonIgnore]
        public int TypeId { get { return (int)this[cortegePropertyDef.typeId]; } }
        [JsonIgnore]
        public int Level { get { return (int)this[cortegePropertyDef.level]; } }
        [JsonIgnore]
        public int Advance { get { return (int)this[cortegePropertyDef.advanceLevel]; } }

        // The values the client reads that follow from type, level and advance level: the row's skills (level 1
        // when first given), next level's exp, and the stats (base + per-level gain + advance gains, the crit rates from the row).
        public void Refresh()
        {
            int type = TypeId;
            // The row's identity as the client keeps it in cortegeData (names are the client's: the name is the type id).
            this[cortegePropertyDef.baseTypeId] = HeroConfig.Cortege(type, cortegePropertyDef.baseTypeId);
            this[cortegePropertyDef.resource] = HeroConfig.Cortege(type, cortegePropertyDef.resource);
            this[cortegePropertyDef.name] = type;
            // The role's hero has the three main skill slots and the PvP one, empty (0) until a skill is put in.
            if (this[cortegePropertyDef.equipOrder] == 1)
            {
                foreach (cortegePropertyDef slot in new[] { cortegePropertyDef.bigAttackSkillId, cortegePropertyDef.bigAttackSkillLevel,
                    cortegePropertyDef.bigDefenceSkillId, cortegePropertyDef.bigDefenceSkillLevel, cortegePropertyDef.bigAllSkillId,
                    cortegePropertyDef.bigAllSkillLevel, cortegePropertyDef.pvpAutoSkillId, cortegePropertyDef.pvpAutoSkillLevel })
                    this[slot] = this[slot];
            }
            Skill(cortegePropertyDef.talentSkillId, cortegePropertyDef.talentSkillLevel, HeroConfig.Cortege(type, cortegePropertyDef.talentSkillId));
            Skill(cortegePropertyDef.awakeSkillId, cortegePropertyDef.awakeSkillLevel, HeroConfig.Cortege(type, cortegePropertyDef.awakeSkillId));
            this[cortegePropertyDef.nextExp] = HeroConfig.NeedExp(Level);
            long[] gain = HeroConfig.AdvanceGains(type, Advance);
            int up = Math.Max(Level - 1, 0);
            this[cortegePropertyDef.maxHp] = HeroConfig.Cortege(type, cortegePropertyDef.baseMaxHp) + HeroConfig.Cortege(type, cortegePropertyDef.deltaMaxHp) * up + gain[2];
            this[cortegePropertyDef.physicalAttack] = HeroConfig.Cortege(type, cortegePropertyDef.basePhysicalAttack) + HeroConfig.Cortege(type, cortegePropertyDef.deltaPhysicalAttack) * up + gain[3];
            this[cortegePropertyDef.physicalDefence] = HeroConfig.Cortege(type, cortegePropertyDef.basePhysicalDefence) + HeroConfig.Cortege(type, cortegePropertyDef.deltaPhysicalDefence) * up + gain[4];
            this[cortegePropertyDef.magicAttack] = HeroConfig.Cortege(type, cortegePropertyDef.baseMagicAttack) + HeroConfig.Cortege(type, cortegePropertyDef.deltaMagicAttack) * up + gain[5];
            this[cortegePropertyDef.magicDefence] = HeroConfig.Cortege(type, cortegePropertyDef.baseMagicDefence) + HeroConfig.Cortege(type, cortegePropertyDef.deltaMagicDefence) * up + gain[6];
            this[cortegePropertyDef.veracity] = HeroConfig.Cortege(type, cortegePropertyDef.baseVeracity) + gain[7];
            this[cortegePropertyDef.duck] = HeroConfig.Cortege(type, cortegePropertyDef.baseDuck) + gain[8];
            // The crit stats the lineup shows (LineupConfig.PropertyList), as the fight data gives them: the row's rates, no extra damage.
            this[cortegePropertyDef.eruptRate] = HeroConfig.Cortege(type, cortegePropertyDef.baseEruptRate);
            this[cortegePropertyDef.againstEruptRate] = HeroConfig.Cortege(type, cortegePropertyDef.baseAgainstEruptRate);
            this[cortegePropertyDef.eruptDamage] = this[cortegePropertyDef.eruptDamage];
            this[cortegePropertyDef.eruptTenacity] = this[cortegePropertyDef.eruptTenacity];
            this[cortegePropertyDef.fightCapacity] = this[cortegePropertyDef.maxHp] / 10 + this[cortegePropertyDef.physicalAttack] + this[cortegePropertyDef.magicAttack]
                + this[cortegePropertyDef.physicalDefence] + this[cortegePropertyDef.magicDefence];
        }

        void Skill(cortegePropertyDef id, cortegePropertyDef level, long skillId)
        {
            if (skillId == 0)
                return;
            this[id] = skillId;
            if (this[level] == 0)
                this[level] = 1;
        }
    }
}
