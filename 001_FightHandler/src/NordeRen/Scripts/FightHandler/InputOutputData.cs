/*
 * Plain data carriers for one fight: per-hero input stats, the attacker lineup and a series of
 * defense lineups in FightInputData, and per-hero results with overall totals in FightOutputData.
 * The field names keep their lower snake_case form, with the naming inspection disabled around
 * them, and the classes hold no behavior.
 */
using System.Collections.Generic;

namespace NordeRen.Scripts.FightHandler
{
    // ReSharper disable InconsistentNaming
    public class HeroInputData
    {
        public int big_attack_skill_level;
        /// <summary>
        /// HP and id are long while most other stats are int, and the rates are float.
        /// </summary>
        public long max_hp;
        public int pvp_auto_skill_id;
        public float erupt_rate;  //爆发加成率
        public long cur_hp;
        public int physical_defence;
        public int type_id;
        public int pvp_auto_skill_type;
        public int move_speed;
        public int erupt_tenacity;
        public int big_all_skill_level;
        public int pvp_auto_skill_level;
        public int absolute_defence;
        public int big_defence_skill_id;
        public float cure_effect_rate;
        public int attack_reply;
        public int talent_skill_level;
        public float talisman_absolute_defence_rate;
        public int absolute_damage;
        public int equip_order;
        public float veracity_rate;
        public int attack_speed;
        public long id;
        public float against_erupt_rate;
        public float talisman_absolute_damage_rate;
        public int against_erupt_value;
        public int normal_skill_id;
        public int big_all_skill_id;
        public int talent_skill_id;
        public float veracity;
        public int awake_skill_level;
        public int magic_defence;
        /// <summary>
        /// open_talent and cycle_skill_order arrive as strings; nothing here parses them.
        /// </summary>
        public string open_talent;
        public int big_attack_skill_id;
        public int big_all_plus_skill_level;
        public int level;
        public int big_attack_plus_skill_level;
        public int auto_reply;
        public int awake_skill_id;
        public string cycle_skill_order;
        public int advance_level;
        public int erupt_damage;
        public int erupt_value;
        public int cur_energy;
        public float duck_rate;
        public int physical_attack;
        public int cure_effect;
        public float duck;
        public int big_defence_plus_skill_level;
        public int magic_attack;
        public int big_defence_skill_level;
        public int damage_scope;  //攻击范围
    }

    public class DefenseLineupData
    {
        /// <summary>
        /// The hero list of a single defending lineup.
        /// </summary>
        public List<HeroInputData> defense_lineup_data;
    }

    public class FightInputData
    {
        /// <summary>
        /// fight_id defaults to 1; the other fields start at zero or null until filled.
        /// </summary>
        public int fight_id = 1;
        public int fight_seed;
        public int fight_type;
        public int add_time;
        public string skill_series;
        public List<HeroInputData> attack_lineup;
        /// <summary>
        /// A list of defending lineups, each with its own hero list.
        /// </summary>
        public List<DefenseLineupData> defense_series;
    }

    public class HeroFightResultData
    {
        public long currentHP;
        public int currentPower;
        public int dealedDamage;
        public int order;
    }

    public class FightOutputData
    {
        public int fight_result;
        public List<HeroFightResultData> attackOutput;
        public List<HeroFightResultData> defenceOutput;
        /// <summary>
        /// The overall damage is a long, while each hero's dealedDamage is an int.
        /// </summary>
        public long damage;
    }
    // ReSharper restore InconsistentNaming
}
