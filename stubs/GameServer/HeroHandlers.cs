// The hero screens' requests, as HeroInfoSlot, QianghuaUIHandle, JinjieUIHandle, HeroShengJiUIHandle, CortegeControl
// and LineupUIHandle build them, answered from the role's heroes, shards, bag and silver by the rules of the client's
// configs (HeroConfig). Changed state goes back the way GameData reads it: cortege list, debris list, item list / item
// removal, object removal, role attributes.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public static class HeroHandlers
    {
        const int CortegeDebris = (int)ObjectType.cortegeDebris;
        const int AdvanceToken = 1090003;
        public static readonly int[] UpgradeItems = { 1090004, 1090005, 1090006 };
        static readonly int[] UpgradeExp = { 1500, 4500, 20000 };
        // HeroShengJiUIHandle.limitList: what the next skill level needs, by the current one (1 advance level, 2 level).
        static readonly int[,] SkillLimits = { { 1, 0 }, { 1, 0 }, { 1, 1 }, { 1, 2 }, { 1, 3 }, { 1, 5 }, { 1, 6 }, { 1, 7 }, { 1, 8 }, { 2, 75 }, { 2, 85 } };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMsgEventID_HeroDebrisCompose] = Compose;
            server.Events[eMsgEventID.MSG_CORTEGE_UPGRADE_REQ] = Upgrade;
            server.Events[eMsgEventID.eMsgReqGetCortegeAdvanced] = Advance;
            server.Events[eMsgEventID.SkillEnhance] = EnhanceSkill;
            server.Events[eMsgEventID.gsChangeCortegeOrder] = PutOnCortege;
            server.Events[eMsgEventID.gsChangeCortegeCheerOrder] = PutOnCheer;
            server.Events[eMsgEventID.eMsg_CS_EquipSkill] = EquipSkill;
            server.Events[eMsgEventID.eMsg_CS_EQUIP_SKILL_PVP] = EquipPvpSkill;
            server.Events[eMsgEventID.eEModuleID_Tujian] = CollectionBook;
            server.Events[eMsgEventID.eEModuleID_Tujian_Reward] = TakeCombinePrize;
            server.Events[eMsgEventID.MsgAutoPutonReq] = AutoPutOn;
        }

        static int Int(Dictionary<string, object> msg, string key)
        {
            return int.Parse((string)msg[key]);
        }

        // Entering the game (LoginHandlers.EnterGame, before the role and cortege list go out): the heroes' values
        // brought up to their type, level and advance level, the lineup and cheer places the role's level opens; the
        // hero shards.
        public static void Entering(Session s)
        {
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                foreach (Cortege c in r.Corteges)
                {
                    c.Refresh();
                    if (!r.CollectedCorteges.Contains(c.TypeId))
                        r.CollectedCorteges.Add(c.TypeId);
                }
                r[RolePropertyDef.teamFightCapacity] = r.TeamFightCapacity();
                r[RolePropertyDef.cortegeCount] = LevelCount(r, "cortege_count");
                r[RolePropertyDef.cheerCortegeCount] = LevelCount(r, "cheer_cortege_count");
                foreach (int id in RoleSkillIds())
                {
                    if (!r.RoleSkills.ContainsKey(id) && r[RolePropertyDef.Level] >= HeroConfig.Json("skill_base").GetProperty(id.ToString())[9][0].GetInt32())
                        r.RoleSkills[id] = 1;
                }
            }
            PushAllDebris(s, r);
            PushSkills(s, r);
        }

        // The role's own skills: skill_base's ids above 40000 (as HeroShengJiUIHandle tells them apart).
        static List<int> RoleSkillIds()
        {
            List<int> ids = new List<int>();
            foreach (JsonProperty p in HeroConfig.Json("skill_base").EnumerateObject())
            {
                if (int.Parse(p.Name) > 40000)
                    ids.Add(int.Parse(p.Name));
            }
            return ids;
        }

        // eMsg_SC_UpdateSkillList as GameData.RecvSkillList reads it: skill_list{n:{type_id, level, learn_state}}.
        public static void PushSkills(Session s, Role r)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                foreach (int id in RoleSkillIds())
                {
                    int level;
                    bool learned = r.RoleSkills.TryGetValue(id, out level);
                    list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "type_id", id }, { "level", level }, { "learn_state", learned ? 1 : 0 } };
                }
            }
            s.Send(eMsgEventID.eMsg_SC_UpdateSkillList, new Dictionary<string, object> { { "skill_list", list } });
        }

        // eMsg_CS_EquipSkill {effect_type, skill_id}: a learned role skill into the role hero's main slot of its type
        // (1 attack, 2 defence, 3 both: skill_base column 5), at its level.
        static void EquipSkill(Session s, Dictionary<string, object> msg)
        {
            EquipSkill(s, msg, null);
        }

        public static void EquipSkill(Session s, Dictionary<string, object> msg, Action succeeded)
        {
            int slot = Int(msg, "effect_type");
            EquipRoleSkill(s, msg, eMsgRequestType.eMsg_CS_RequestEquipSkill, slot,
                slot == 1 ? cortegePropertyDef.bigAttackSkillId : slot == 2 ? cortegePropertyDef.bigDefenceSkillId : cortegePropertyDef.bigAllSkillId, succeeded);
        }

        // eMsg_CS_EQUIP_SKILL_PVP {skill_id}: a learned role skill of any type into the PvP slot.
        static void EquipPvpSkill(Session s, Dictionary<string, object> msg)
        {
            EquipRoleSkill(s, msg, eMsgRequestType.eMsg_SC_RequestEquipPVPSkill, 0, cortegePropertyDef.pvpAutoSkillId, null);
        }

        static void EquipRoleSkill(Session s, Dictionary<string, object> msg, eMsgRequestType reply, int type, cortegePropertyDef slot, Action succeeded)
        {
            Role r = s.Account.Role;
            int skillId = Int(msg, "skill_id");
            eMsgResponseType result = eMsgResponseType.success;
            Cortege main;
            lock (s.Server.Players.Lock)
            {
                main = r.MainCortege();
                int level;
                JsonElement skill;
                if (!r.RoleSkills.TryGetValue(skillId, out level) || !HeroConfig.Json("skill_base").TryGetProperty(skillId.ToString(), out skill)
                    || type < 0 || type > 3 || type > 0 && skill[5].GetInt32() != type)
                {
                    result = eMsgResponseType.illegalParams;
                }
                else
                {
                    main[slot] = skillId;
                    main[slot + 1] = level;
                    if (slot == cortegePropertyDef.pvpAutoSkillId)
                        main[cortegePropertyDef.pvpAutoSkillType] = skill[5].GetInt32();
                }
            }
            if (result == eMsgResponseType.success)
            {
                PushCorteges(s, main);
                if (succeeded != null)
                    succeeded();
            }
            s.SendCommon(reply, result, new Dictionary<string, object> { { "skill_id", skillId } });
        }

        // A new hero of a type, its values filled from cortege_base.
        public static Cortege NewCortege(Players players, Role r, int typeId, int level = 1)
        {
            Cortege c = players.NewCortege(typeId);
            c[cortegePropertyDef.level] = level;
            c.Refresh();
            r.Corteges.Add(c);
            if (!r.CollectedCorteges.Contains(typeId))
                r.CollectedCorteges.Add(typeId);
            return c;
        }

        // eMsgEventID_HeroDebrisCompose {object_type, type_id}: composeCount shards of the type make one hero.
        static void Compose(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            Role r = s.Account.Role;
            int objectType = Int(msg, "object_type"), typeId = Int(msg, "type_id");
            if (objectType == (int)ObjectType.itemDebris) { DuobaoHandlers.Compose(s, typeId); return; }
            eMsgResponseType result;
            Cortege hero = null;
            int left = 0;
            lock (players.Lock)
            {
                int held;
                r.CortegeDebris.TryGetValue(typeId, out held);
                long need = HeroConfig.Cortege(typeId, cortegePropertyDef.composeCount);
                if (objectType != CortegeDebris || need <= 0)
                    result = eMsgResponseType.illegalParams;
                else if (held < need)
                    result = eMsgResponseType.noEnoughItem;
                else
                {
                    result = eMsgResponseType.success;
                    left = held - (int)need;
                    if (left > 0)
                        r.CortegeDebris[typeId] = left;
                    else
                        r.CortegeDebris.Remove(typeId);
                    hero = NewCortege(players, r, typeId);
                }
            }
            if (hero != null)
            {
                PushDebris(s, typeId, left);
                PushCorteges(s, hero);
            }
            s.SendCommon(eMsgRequestType.DEBRIS_COMPOSE_REQUEST, result, new Dictionary<string, object> { { "object_type", objectType }, { "type_id", typeId } });
        }

        // MSG_CORTEGE_UPGRADE_REQ {cortege_id, low/mid/high_item_count}: the items' exp goes into the hero; each level
        // passed costs that level's need_exp * silver_rate; the hero stops at the player's level, spare exp kept.
        public static void Upgrade(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            Role r = s.Account.Role;
            int[] counts = { Int(msg, "low_item_count"), Int(msg, "mid_item_count"), Int(msg, "high_item_count") };
            eMsgResponseType result = eMsgResponseType.success;
            Cortege c;
            List<BagItem> changed = new List<BagItem>(), removed = new List<BagItem>();
            lock (players.Lock)
            {
                c = r.FindCortege(long.Parse((string)msg["cortege_id"]));
                Cortege main = r.MainCortege();
                long exp = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (counts[i] < 0 || r.CountOf(UpgradeItems[i]) < counts[i])
                        result = eMsgResponseType.noEnoughItem;
                    exp += (long)counts[i] * UpgradeExp[i];
                }
                if (c == null || c == main)
                    result = eMsgResponseType.illegalCortege;
                else if (c.Level >= main.Level)
                    result = eMsgResponseType.levelHigherThanRole;
                int level = c == null ? 0 : c.Level;
                long silver = r[RolePropertyDef.silverCoin];
                exp += c == null ? 0 : c[cortegePropertyDef.curExp];
                while (result == eMsgResponseType.success && level < main.Level && exp >= HeroConfig.NeedExp(level))
                {
                    silver -= HeroConfig.UpgradeSilver(level);
                    if (silver < 0)
                        result = eMsgResponseType.noEnoughSilver;
                    exp -= HeroConfig.NeedExp(level);
                    level++;
                }
                if (result == eMsgResponseType.success)
                {
                    for (int i = 0; i < 3; i++)
                        Take(r, UpgradeItems[i], counts[i], changed, removed);
                    r[RolePropertyDef.silverCoin] = silver;
                    c[cortegePropertyDef.level] = level;
                    c[cortegePropertyDef.curExp] = exp;
                    c.Refresh();
                }
            }
            if (result == eMsgResponseType.success)
            {
                PushItems(s, changed, removed);
                PushRole(s, r, RolePropertyDef.silverCoin);
                PushCorteges(s, c);
            }
            s.SendCommon(eMsgRequestType.REQUEST_CORTEGE_UPGRADE, result, new Dictionary<string, object> { { "cortege_id", msg["cortege_id"] } });
        }

        // eMsgReqGetCortegeAdvanced {cortege_id, cur_advance_level}: the next advance level, paid as the advance need
        // row of the current level says (the role's own table for the role's hero): silver, duplicate heroes not in
        // the lineup (cards), advance tokens, and the type's extra item. Here and in EquipSkill and EnhanceSkill, succeeded
        // runs before the reply (TutorialHandlers moves the guide on there).
        static void Advance(Session s, Dictionary<string, object> msg)
        {
            Advance(s, msg, null);
        }

        public static void Advance(Session s, Dictionary<string, object> msg, Action succeeded)
        {
            Players players = s.Server.Players;
            Role r = s.Account.Role;
            eMsgResponseType result = eMsgResponseType.success;
            Cortege c;
            List<Cortege> cards = new List<Cortege>();
            List<BagItem> changed = new List<BagItem>(), removed = new List<BagItem>();
            int otherType = 0, otherCount = 0, tokens = 0;
            lock (players.Lock)
            {
                c = r.FindCortege(long.Parse((string)msg["cortege_id"]));
                if (c == null || c.Advance != Int(msg, "cur_advance_level"))
                {
                    result = eMsgResponseType.illegalParams;
                }
                else
                {
                    bool role = c == r.MainCortege();
                    int quality = (int)HeroConfig.Cortege(c.TypeId, cortegePropertyDef.quality);
                    JsonElement max = HeroConfig.Json("cortege_max_advance_number");
                    JsonElement needs = HeroConfig.Json(role ? "cortege_for_role_advance_need" : "cortege_advance_need");
                    if (quality < 1 || quality > max.GetArrayLength() || c.Advance >= max[quality - 1].GetInt32() || c.Advance >= needs.GetArrayLength())
                    {
                        result = eMsgResponseType.haveMaxAdvanceLevel;
                    }
                    else
                    {
                        JsonElement need = needs[c.Advance];
                        tokens = (int)HeroConfig.Number(need, "tokens");
                        int cardNeed = role ? 0 : (int)HeroConfig.Number(need, "cards");
                        foreach (Cortege o in r.Corteges)
                        {
                            if (cards.Count < cardNeed && o != c && o.TypeId == c.TypeId && o[cortegePropertyDef.equipOrder] == 0
                                && o[cortegePropertyDef.cheerOrder] == 0 && o[cortegePropertyDef.taishouOrder] == 0)
                                cards.Add(o);
                        }
                        JsonElement others, other;
                        if (!role && HeroConfig.Json("cortege_advance_need_other").TryGetProperty(c.TypeId.ToString(), out others)
                            && c.Advance < others.GetArrayLength() && (other = others[c.Advance]).ValueKind == JsonValueKind.Object)
                        {
                            otherType = (int)HeroConfig.Number(other, "attach_type");
                            otherCount = (int)HeroConfig.Number(other, "attach_count");
                        }
                        long silver = HeroConfig.Number(need, "silver_coin");
                        if (c.Level < HeroConfig.Number(need, "min_level"))
                            result = eMsgResponseType.cortegeLessLevel;
                        else if (r[RolePropertyDef.silverCoin] < silver)
                            result = eMsgResponseType.noEnoughSilver;
                        else if (cards.Count < cardNeed)
                            result = eMsgResponseType.noEnoughOwnerCard;
                        else if (r.CountOf(AdvanceToken) < tokens)
                            result = eMsgResponseType.noEnoughAdvanceToken;
                        else if (otherCount > 0 && r.CountOf(otherType) < otherCount)
                            result = eMsgResponseType.noEnoughAdvanceOther;
                        if (result == eMsgResponseType.success)
                        {
                            r[RolePropertyDef.silverCoin] -= silver;
                            foreach (Cortege o in cards)
                                r.Corteges.Remove(o);
                            Take(r, AdvanceToken, tokens, changed, removed);
                            Take(r, otherType, otherCount, changed, removed);
                            c[cortegePropertyDef.advanceLevel] = c.Advance + 1;
                            c.Refresh();
                        }
                    }
                }
            }
            if (result == eMsgResponseType.success)
            {
                RemoveCorteges(s, cards);
                PushItems(s, changed, removed);
                PushRole(s, r, RolePropertyDef.silverCoin);
                PushCorteges(s, c);
                if (succeeded != null)
                    succeeded();
            }
            s.SendCommon(eMsgRequestType.eReqGetCortegeAdvanced, result, new Dictionary<string, object> { { "cortege_id", msg["cortege_id"] } });
        }

        // SkillEnhance {cortege_id, skill_id}: one level up for a hero's talent or awake skill (within skill_base's maximum
        // and level limits and HeroShengJiUIHandle's advance/level rule, paid in silver by the skill's cost type), or for
        // one of the role's own skills.
        static void EnhanceSkill(Session s, Dictionary<string, object> msg)
        {
            EnhanceSkill(s, msg, null);
        }

        public static void EnhanceSkill(Session s, Dictionary<string, object> msg, Action succeeded)
        {
            Role r = s.Account.Role;
            eMsgResponseType result;
            Cortege c;
            bool role;
            lock (s.Server.Players.Lock)
            {
                c = r.FindCortege(long.Parse((string)msg["cortege_id"]));
                int skillId = Int(msg, "skill_id");
                role = c != null && c == r.MainCortege() && r.RoleSkills.ContainsKey(skillId);
                result = role ? EnhanceRoleSkill(r, c, skillId) : EnhanceHeroSkill(r, c, skillId);
            }
            if (result == eMsgResponseType.success)
            {
                PushRole(s, r, RolePropertyDef.silverCoin);
                if (role)
                    PushSkills(s, r);
                PushCorteges(s, c);
                if (succeeded != null)
                    succeeded();
            }
            s.SendCommon(eMsgRequestType.MSG_REQUEST_COMMON, result, new Dictionary<string, object> { { "cortege_id", msg["cortege_id"] }, { "skill_id", msg["skill_id"] } });
        }

        static eMsgResponseType EnhanceHeroSkill(Role r, Cortege c, int skillId)
        {
            cortegePropertyDef levelKey = 0;
            if (c != null && c[cortegePropertyDef.talentSkillId] == skillId)
                levelKey = cortegePropertyDef.talentSkillLevel;
            else if (c != null && c[cortegePropertyDef.awakeSkillId] == skillId)
                levelKey = cortegePropertyDef.awakeSkillLevel;
            JsonElement skill;
            if (levelKey == 0 || !HeroConfig.Json("skill_base").TryGetProperty(skillId.ToString(), out skill))
                return eMsgResponseType.illegalParams;
            int level = (int)c[levelKey];
            int costType = skill[1].GetInt32();
            if (level >= skill[4].GetInt32() || level >= skill[9].GetArrayLength() || level >= SkillLimits.GetLength(0))
                return eMsgResponseType.haveMaxAdvanceLevel;
            if (SkillLimits[level, 0] == 1 ? c.Advance < SkillLimits[level, 1] : c.Level < SkillLimits[level, 1])
                return SkillLimits[level, 0] == 1 ? eMsgResponseType.noEnoughAdvanceOther : eMsgResponseType.cortegeLessLevel;
            long silver = 0;
            if (costType == 2)
                silver = HeroConfig.Number(HeroConfig.Json("skill_enhance_cost_protogenic")[level - 1], "silver_coin");
            else if (costType == 3)
                silver = HeroConfig.Number(HeroConfig.Json("skill_enhance_cost_learned")[level - 1], "silver_coin");
            else if (costType == 4 || costType == 5)
                silver = HeroConfig.Number(HeroConfig.Json("skill_enhance_cost_learned_role").GetProperty(skillId.ToString()).GetProperty(level.ToString()), "silver_coin");
            if (r[RolePropertyDef.silverCoin] < silver)
                return eMsgResponseType.noEnoughSilver;
            r[RolePropertyDef.silverCoin] -= silver;
            c[levelKey] = level + 1;
            return eMsgResponseType.success;
        }

        // A role skill one level up: within skill_base's maximum, the player level its level limits ask (column 9), for
        // the silver of skill_enhance_cost_learned_role; a slot the skill is in takes the new level.
        static eMsgResponseType EnhanceRoleSkill(Role r, Cortege main, int skillId)
        {
            JsonElement skill = HeroConfig.Json("skill_base").GetProperty(skillId.ToString());
            int level = r.RoleSkills[skillId];
            JsonElement limits = skill[9];
            if (level >= skill[4].GetInt32() || level >= limits.GetArrayLength())
                return eMsgResponseType.haveMaxAdvanceLevel;
            if (limits[level].GetInt32() > main.Level)
                return eMsgResponseType.roleLessLevel;
            long silver = HeroConfig.Number(HeroConfig.Json("skill_enhance_cost_learned_role").GetProperty(skillId.ToString()).GetProperty(level.ToString()), "silver_coin");
            if (r[RolePropertyDef.silverCoin] < silver)
                return eMsgResponseType.noEnoughSilver;
            r[RolePropertyDef.silverCoin] -= silver;
            r.RoleSkills[skillId] = level + 1;
            foreach (cortegePropertyDef slot in new[] { cortegePropertyDef.bigAttackSkillId, cortegePropertyDef.bigDefenceSkillId,
                cortegePropertyDef.bigAllSkillId, cortegePropertyDef.pvpAutoSkillId })
            {
                if (main[slot] == skillId)
                    main[slot + 1] = level + 1;
            }
            return eMsgResponseType.success;
        }

        // A combine_prize set's state as Tujian shows it: 0 none of its heroes collected, 1 some, 2 all (prize to take),
        // 3 prize taken.
        static int CombineStatus(Role r, int set)
        {
            if (r.TakenCombinePrizes.Contains(set))
                return 3;
            int have = 0, all = 0;
            foreach (JsonProperty type in HeroConfig.Json("combine_prize")[set - 1][0].EnumerateObject())
            {
                foreach (JsonElement id in type.Value.EnumerateArray())
                {
                    all++;
                    if (type.Name == "4" && r.CollectedCorteges.Contains(id.GetInt32()))
                        have++;
                }
            }
            return have == 0 ? 0 : have < all ? 1 : 2;
        }

        // eEModuleID_Tujian {flag}: the collection book: the hero types collected and each set's state.
        static void CollectionBook(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            Dictionary<string, object> collected = new Dictionary<string, object>(), sets = new Dictionary<string, object>();
            Dictionary<string, object> equips = new Dictionary<string, object>(), talismans = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                foreach (int type in r.CollectedCorteges)
                    collected[type.ToString()] = 1;
                // The equipment and talismans the role holds (in the bag or worn), by type (item_base mainType 2, 3).
                foreach (BagItem item in r.Bag)
                {
                    int main = Config.Int(Config.Item(item.TypeId), "mainType");
                    if (main == (int)ItemMainType.equip) equips[item.TypeId.ToString()] = 1;
                    else if (main == (int)ItemMainType.tailisman) talismans[item.TypeId.ToString()] = 1;
                }
                for (int set = 1; set <= HeroConfig.Json("combine_prize").GetArrayLength(); set++)
                    sets[set.ToString()] = CombineStatus(r, set);
            }
            s.SendCommon(eMsgRequestType.eRT_Tujian_Enter, eMsgResponseType.success, new Dictionary<string, object>
            {
                { "cortege_list", collected }, { "protect_id_list", new Dictionary<string, object>() }, { "equip_list", equips },
                { "talisman_list", talismans }, { "combine_status_list", sets },
            });
        }

        // eEModuleID_Tujian_Reward {combine_type}: a completed set's prize (silver 12, gold 11, items 5), once.
        static void TakeCombinePrize(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            int set = Int(msg, "combine_type");
            eMsgResponseType result = eMsgResponseType.success;
            List<BagItem> changed = new List<BagItem>();
            lock (s.Server.Players.Lock)
            {
                if (set < 1 || set > HeroConfig.Json("combine_prize").GetArrayLength() || CombineStatus(r, set) != 2)
                {
                    result = eMsgResponseType.illegalParams;
                }
                else
                {
                    foreach (JsonElement prize in HeroConfig.Json("combine_prize")[set - 1][2].EnumerateArray())
                    {
                        long count = HeroConfig.Number(prize, "attach_count");
                        switch ((int)HeroConfig.Number(prize, "object_type"))
                        {
                            case (int)ObjectType.silverCoin: r[RolePropertyDef.silverCoin] += count; break;
                            case (int)ObjectType.goldCoin: r[RolePropertyDef.goldCoin] += count; break;
                            case (int)ObjectType.item: changed.Add(ItemHandlers.Give(s.Server.Players, r, (int)HeroConfig.Number(prize, "attach_type"), count)); break;
                        }
                    }
                    r.TakenCombinePrizes.Add(set);
                }
            }
            if (result == eMsgResponseType.success)
            {
                PushItems(s, changed, new List<BagItem>());
                PushRole(s, r, RolePropertyDef.silverCoin, RolePropertyDef.goldCoin);
            }
            s.SendCommon(eMsgRequestType.eRT_Tujian_Reward, result, new Dictionary<string, object> { { "t_type", set } });
        }

        // role_level_config's count at the role's level (cortege_count: lineup places, cheer_cortege_count: cheer slots).
        public static int LevelCount(Role r, string key)
        {
            JsonElement rows = HeroConfig.Json("role_level_config");
            int level = (int)Math.Min(Math.Max(r[RolePropertyDef.Level], 1), rows.GetArrayLength());
            return (int)HeroConfig.Number(rows[level - 1], key);
        }

        // eMOC_equip_cortege {order, cortege_id}: the hero takes a lineup place (2.. the role's cortege count; 1 is the
        // role's own); the hero there before leaves the lineup. One hero of a type in the lineup.
        static void PutOnCortege(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            Role r = s.Account.Role;
            int order = Int(msg, "order");
            eMsgResponseType result = eMsgResponseType.success;
            List<Cortege> changed = new List<Cortege>();
            lock (players.Lock)
            {
                Cortege c = r.FindCortege(long.Parse((string)msg["cortege_id"]));
                if (c == null || order < 2 || order > LevelCount(r, "cortege_count") || c[cortegePropertyDef.equipOrder] != 0)
                    result = eMsgResponseType.illegalParams;
                else if (r.Corteges.Exists(o => o != c && o.TypeId == c.TypeId && o[cortegePropertyDef.equipOrder] > 0 && o[cortegePropertyDef.equipOrder] != order))
                    result = eMsgResponseType.illegalCortege;
                else
                {
                    Cortege old = r.Corteges.Find(o => o[cortegePropertyDef.equipOrder] == order);
                    if (old != null)
                    {
                        old[cortegePropertyDef.equipOrder] = 0;
                        changed.Add(old);
                    }
                    if (c[cortegePropertyDef.cheerOrder] != 0)
                        c[cortegePropertyDef.cheerOrder] = 0;
                    c[cortegePropertyDef.equipOrder] = order;
                    changed.Add(c);
                }
            }
            if (changed.Count > 0)
                PushCorteges(s, changed.ToArray());
            s.SendCommon(eMsgRequestType.MsgPutOnCortegeReq, result, new Dictionary<string, object> { { "cortege_id", msg["cortege_id"] } });
        }

        // eMOC_cheer_cortege {cheer_order, cortege_id}: the hero takes a cheer slot (1.. the role's cheer count), not
        // one in the lineup nor of a type already there or cheering; the hero there before leaves it.
        static void PutOnCheer(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            Role r = s.Account.Role;
            int order = Int(msg, "cheer_order");
            eMsgResponseType result = eMsgResponseType.success;
            List<Cortege> changed = new List<Cortege>();
            lock (players.Lock)
            {
                Cortege c = r.FindCortege(long.Parse((string)msg["cortege_id"]));
                if (c == null || order < 1 || order > LevelCount(r, "cheer_cortege_count") || c[cortegePropertyDef.equipOrder] != 0 || c[cortegePropertyDef.cheerOrder] != 0)
                    result = eMsgResponseType.illegalParams;
                else if (r.Corteges.Exists(o => o != c && o.TypeId == c.TypeId && (o[cortegePropertyDef.equipOrder] > 0 || o[cortegePropertyDef.cheerOrder] > 0 && o[cortegePropertyDef.cheerOrder] != order)))
                    result = eMsgResponseType.illegalCortege;
                else
                {
                    Cortege old = r.Corteges.Find(o => o[cortegePropertyDef.cheerOrder] == order);
                    if (old != null)
                    {
                        old[cortegePropertyDef.cheerOrder] = 0;
                        changed.Add(old);
                    }
                    c[cortegePropertyDef.cheerOrder] = order;
                    changed.Add(c);
                }
            }
            if (changed.Count > 0)
                PushCorteges(s, changed.ToArray());
            s.SendCommon(eMsgRequestType.MsgChangeCheerOrderReq, result, new Dictionary<string, object> { { "cortege_id", msg["cortege_id"] } });
        }

        // MsgAutoPutonReq {order}: every equipment place (item_base equipIndex) of the hero at that lineup order gets the
        // best free piece of the bag made for it (higher rarity, then level), unless what it wears is as good.
        static void AutoPutOn(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            int order = Int(msg, "order");
            List<BagItem> changed = new List<BagItem>();
            eMsgResponseType result;
            lock (s.Server.Players.Lock)
            {
                if (!r.Corteges.Exists(c => c[cortegePropertyDef.equipOrder] == order) || order < 1)
                {
                    result = eMsgResponseType.illegalParams;
                }
                else
                {
                    List<BagItem> free = r.Bag.FindAll(i => i[ItemPropertyDef.equipOrder] == 0 && EquipIndex(i) > 0);
                    free.Sort((a, b) => Rank(b).CompareTo(Rank(a)));
                    foreach (BagItem piece in free)
                    {
                        BagItem worn = r.Bag.Find(o => o[ItemPropertyDef.equipOrder] == order && EquipIndex(o) == EquipIndex(piece));
                        if (worn != null && Rank(worn) >= Rank(piece))
                            continue;
                        if (worn != null)
                        {
                            worn[ItemPropertyDef.equipOrder] = 0;
                            changed.Add(worn);
                        }
                        piece[ItemPropertyDef.equipOrder] = order;
                        changed.Add(piece);
                    }
                    result = changed.Count > 0 ? eMsgResponseType.success : eMsgResponseType.noEnoughItem;
                }
            }
            foreach (BagItem i in changed)
                PushAttributes(s, i.Id, ObjectType.item, new Dictionary<int, long> { { (int)ItemPropertyDef.equipOrder, i[ItemPropertyDef.equipOrder] } });
            s.SendCommon(eMsgRequestType.MsgAutoPutonReq, result, new Dictionary<string, object>());
        }

        static int EquipIndex(BagItem i)
        {
            Dictionary<string, string> row = Config.Item(i.TypeId);
            return Config.Int(row, "mainType") == (int)ItemMainType.Item ? 0 : Config.Int(row, "equipIndex");
        }

        static long Rank(BagItem i)
        {
            return Config.Int(Config.Item(i.TypeId), "rarity") * 10000L + i[ItemPropertyDef.level];
        }

        public static void PushCorteges(Session s, params Cortege[] list)
        {
            s.Send(eMsgEventID.eMsgEventID_CortegeList, LoginHandlers.CortegeList(list));
            RolePush.TeamFightCapacity(s, s.Account.Role);
        }

        // The role's hero shards (all, or one type with its new count; 0 deletes the entry).
        public static void PushDebris(Session s, int typeId, int count)
        {
            Dictionary<string, object> one = new Dictionary<string, object> { { "object_type", CortegeDebris }, { "type_id", typeId }, { "count", count } };
            s.Send(eMsgEventID.eMsgEventID_DebrisList, new Dictionary<string, object> { { "debris_list", new Dictionary<string, object> { { "1", one } } } });
        }

        public static void PushAllDebris(Session s, Role r)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (KeyValuePair<int, int> d in r.CortegeDebris)
                list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "object_type", CortegeDebris }, { "type_id", d.Key }, { "count", d.Value } };
            s.Send(eMsgEventID.eMsgEventID_DebrisList, new Dictionary<string, object> { { "debris_list", list } });
        }

        // count items of a type out of the bag, from the first stack on; emptied stacks leave it.
        static void Take(Role r, int typeId, long count, List<BagItem> changed, List<BagItem> removed)
        {
            foreach (BagItem i in new List<BagItem>(r.Bag))
            {
                if (count <= 0 || i.TypeId != typeId)
                    continue;
                long n = Math.Min(count, i[ItemPropertyDef.count]);
                i[ItemPropertyDef.count] -= n;
                count -= n;
                if (i[ItemPropertyDef.count] > 0)
                {
                    changed.Add(i);
                }
                else
                {
                    r.Bag.Remove(i);
                    removed.Add(i);
                }
            }
        }

        static void PushItems(Session s, List<BagItem> changed, List<BagItem> removed)
        {
            if (changed.Count > 0)
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(changed));
            foreach (BagItem i in removed)
                s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", i.Id }, { "type_id", i.TypeId } });
        }

        public static void PushRole(Session s, Role r, params RolePropertyDef[] props)
        {
            Dictionary<int, long> values = new Dictionary<int, long>();
            foreach (RolePropertyDef p in props)
                values[(int)p] = r[p];
            PushAttributes(s, r.Id, ObjectType.role, values);
        }

        // eMsgPlayerAttributeUpdate {id, unit_type, attr_list{n:{type,value}}} (GameData.RecvModifyAttribute).
        static void PushAttributes(Session s, long id, ObjectType unit, Dictionary<int, long> values)
        {
            Dictionary<string, object> attrs = new Dictionary<string, object>();
            foreach (KeyValuePair<int, long> v in values)
                attrs[(attrs.Count + 1).ToString()] = new Dictionary<string, object> { { "type", v.Key }, { "value", v.Value } };
            s.Send(eMsgEventID.eMsgPlayerAttributeUpdate, new Dictionary<string, object> { { "id", id }, { "unit_type", (int)unit }, { "attr_list", attrs } });
        }

        public static void RemoveCorteges(Session s, List<Cortege> list)
        {
            if (list.Count == 0)
                return;
            Dictionary<string, object> objects = new Dictionary<string, object>();
            foreach (Cortege c in list)
                objects[(objects.Count + 1).ToString()] = new Dictionary<string, object> { { "id", c.Id } };
            s.Send(eMsgEventID.eMsgEventID_RemoveObject, new Dictionary<string, object> { { "obj_type", (int)ObjectType.cortege }, { "object_list", objects } });
        }
    }
}
