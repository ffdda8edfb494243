// The family boss's fights, rankings and chest, as FamilyBossUI, FightEndMsg, TopListUIHandle, PrizeListUIHandle and
// OneCardUIHandle read them: each member's damage per boss; the round's cards, dealt from clan_boss_prize_config when
// its last boss falls, one taken by each member.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class ClanBossHit
    {
        public int Boss;
        public long RoleId, Damage;
    }

    public class ClanBossCard
    {
        public int ObjectType, AttachType, AttachCount;
        public long Owner;
    }

    public partial class Clan
    {
        public List<ClanBossHit> BossHits = new List<ClanBossHit>();
        public List<ClanBossCard> BossCards = new List<ClanBossCard>();
    }

    public partial class Role
    {
        // The boss fight handed out and not reported yet (0: none), and its boss.
        public int ClanBossFightId, ClanBossFighting;
    }

    public static class FamilyBossHandlers
    {
        // Bosses 1 to 4 are cortege_base's 500016002 to 500016005 (resources 6002 to 6005, FamilyBossUI.FightEndCallBack).
        public const int BossType = 500016001, MaxDifficulty = 10;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.COMMON_CMD_1981] = Attack;
            server.Events[eMsgEventID.COMMON_CMD_1982] = Result;
            server.Events[eMsgEventID.COMMON_CMD_1986] = Cards;
            server.Events[eMsgEventID.E_MSG_REQUEST_CLAN_GIVE_GIFT] = TakeCard;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        // The family's ranking of one boss (top_list) and the server's (server_top_list), most damage first.
        public static Dictionary<string, object> Tops(Players players, Clan c, int boss, bool server)
        {
            Dictionary<string, object> list = D();
            IEnumerable<Clan> clans = server ? players.Clans : new List<Clan> { c };
            foreach (var hit in clans.SelectMany(x => x.BossHits.Where(h => h.Boss == boss).Select(h => new { Clan = x, Hit = h })).OrderByDescending(x => x.Hit.Damage))
            {
                Role r = SocialHandlers.FindRole(players, hit.Hit.RoleId);
                Dictionary<string, object> row = new Dictionary<string, object> { { "role_id", r.Id }, { "damage", hit.Hit.Damage } };
                if (server)
                    row = new Dictionary<string, object>
                    {
                        { "id", r.Id }, { "damage", hit.Hit.Damage }, { "clan_name", hit.Clan.Name }, { "name", r.Name }, { "level", r[RolePropertyDef.Level] },
                        { "power", r[RolePropertyDef.teamFightCapacity] }, { "vip_level", r[RolePropertyDef.vipLevel] }, { "show_type", r[RolePropertyDef.showType] },
                    };
                list[(list.Count + 1).ToString()] = row;
            }
            return list;
        }

        static int Boss(Dictionary<string, object> msg)
        {
            return int.Parse((string)msg["boss_id"]);
        }

        // COMMON_CMD_1981 {boss_id}: one of the day's attacks on a living boss: FamilyAttackBoss, then the fight (type 12:
        // the lineup against the boss, with the health it has left).
        static void Attack(Session s, Dictionary<string, object> msg)
        {
            int boss = Boss(msg);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c == null || boss < 1 || boss > c.BossHp.Length)
                    result = eMsgResponseType.illegalParams;
                else if (c.BossHp[boss - 1] == 0)
                    result = eMsgResponseType.bossHasDead;
                else if (r.ClanBossAttacks >= FamilyHandlers.BossAttacks + r.ClanBossBuys)
                    result = eMsgResponseType.noAttackCount;
                else
                {
                    r.ClanBossAttacks++;
                    r.ClanBossFightId = FightHandlers.nextFightId++;
                    r.ClanBossFighting = boss;
                    fight = FightHandlers.FightData(r, (int)FightType.familybossFight, r.ClanBossFightId, Random.Shared.Next(1, int.MaxValue),
                        new[] { new[] { BossType + boss } }, 10 * c.BossDifficulty);
                    Dictionary<string, object> hero = (Dictionary<string, object>)((Dictionary<string, object>)((Dictionary<string, object>)fight["defense_series"])["1"])["defense_lineup_data"];
                    long init = FamilyHandlers.BossInitHp(c.BossDifficulty);
                    ((Dictionary<string, object>)hero["1"])["max_hp"] = init;
                    ((Dictionary<string, object>)hero["1"])["cur_hp"] = c.BossHp[boss - 1] < 0 ? init : c.BossHp[boss - 1];
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " attacks family boss " + boss + (fight == null ? ", refused " + result : ""));
            s.SendCommon(eMsgRequestType.FamilyAttackBoss, result, D());
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // COMMON_CMD_1982 {boss_id, fight_id, skill_series, is_win, damage}: the damage comes off the boss and counts in the
        // rankings; the round's last boss down deals its cards and opens the next difficulty. Reply {damage}.
        static void Result(Session s, Dictionary<string, object> msg)
        {
            int boss = Boss(msg);
            eMsgResponseType result = eMsgResponseType.success;
            long damage = 0;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c == null || r.ClanBossFightId == 0 || r.ClanBossFightId != int.Parse((string)msg["fight_id"]) || r.ClanBossFighting != boss)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    long left = c.BossHp[boss - 1] < 0 ? FamilyHandlers.BossInitHp(c.BossDifficulty) : c.BossHp[boss - 1];
                    damage = Math.Min(left, Math.Max(0, long.Parse((string)msg["damage"])));
                    c.BossHp[boss - 1] = left - damage;
                    ClanBossHit hit = c.BossHits.Find(h => h.Boss == boss && h.RoleId == r.Id);
                    if (hit == null) c.BossHits.Add(hit = new ClanBossHit { Boss = boss, RoleId = r.Id });
                    hit.Damage += damage;
                    if (Array.TrueForAll(c.BossHp, h => h == 0))
                    {
                        c.BossCards.Clear();
                        foreach (JsonElement row in RolePush.ConfigJson("clan_boss_prize_config")[c.BossDifficulty - 1].EnumerateArray())
                        {
                            JsonElement p = row.GetProperty("prize")[0];
                            c.BossCards.Add(new ClanBossCard { ObjectType = p.GetProperty("object_type").GetInt32(), AttachType = p.GetProperty("attach_type").GetInt32(), AttachCount = p.GetProperty("attach_count").GetInt32() });
                        }
                        c.BossMaxDifficulty = Math.Max(c.BossMaxDifficulty, Math.Min(MaxDifficulty, c.BossDifficulty + 1));
                    }
                }
                r.ClanBossFightId = 0;
            }
            Console.WriteLine("game server: " + s.Account.Name + " fight at family boss " + boss + ", damage " + damage + ", result " + result);
            s.SendCommon(eMsgRequestType.OPEN_FAMILY_BOSS_FIGHT_RESPONSE, result, new Dictionary<string, object> { { "damage", damage } });
        }

        static Dictionary<string, object> CardList(Players players, Clan c)
        {
            Dictionary<string, object> list = D();
            foreach (ClanBossCard card in c.BossCards)
            {
                Role owner = card.Owner == 0 ? null : SocialHandlers.FindRole(players, card.Owner);
                Dictionary<string, object> prize = new Dictionary<string, object>
                {
                    { "object_type", card.ObjectType }, { "attach_type", card.AttachType }, { "attach_count", card.AttachCount }, { "attach_level", 0 },
                };
                list[(list.Count + 1).ToString()] = new Dictionary<string, object>
                {
                    { "prize", new Dictionary<string, object> { { "1", prize } } }, { "is_get", owner != null }, { "owner", owner == null ? string.Empty : owner.Name },
                };
            }
            return list;
        }

        // COMMON_CMD_1986 {flag}: the chest of a round whose bosses are all down: the member's contribution and the cards
        // (FamilyGetPrize).
        static void Cards(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c == null || c.BossCards.Count == 0)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    reply["my_contribution"] = c.Members.Find(m => m.RoleId == r.Id).TotalContribution;
                    reply["prize_list"] = CardList(s.Server.Players, c);
                }
            }
            s.SendCommon(eMsgRequestType.FamilyGetPrize, result, reply);
        }

        // E_MSG_REQUEST_CLAN_GIVE_GIFT {index}: the member turns one card not yet taken, once a round, and gets its prize;
        // a refusal sends the cards as they are now.
        static void TakeCard(Session s, Dictionary<string, object> msg)
        {
            int index = int.Parse((string)msg["index"]);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = new Dictionary<string, object> { { "index", index } };
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(players, r.ClanId);
                ClanBossCard card = c == null || index < 1 || index > c.BossCards.Count ? null : c.BossCards[index - 1];
                if (card == null || card.Owner != 0 || c.BossCards.Exists(x => x.Owner == r.Id))
                {
                    result = eMsgResponseType.illegalParams;
                    if (c != null) reply["prize_list"] = CardList(players, c);
                }
                else
                {
                    card.Owner = r.Id;
                    RolePush.Grant(s, players, r, card.ObjectType, card.AttachType, card.AttachCount);
                }
            }
            s.SendCommon(eMsgRequestType.MSG_TYPE_CLAN_BOSS_BOX_AWARD_CARD, result, reply);
        }
    }
}
