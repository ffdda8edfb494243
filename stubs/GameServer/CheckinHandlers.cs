// Daily check-in, level-up gifts and login-day prizes as CheckUIHandle, UpLevelGiftUIHandle and LoginPrizeUI read them;
// the prizes come from the client's own json configs (checkin_prize, checkin_bonus).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // Days checked in, when last; days whose VIP share is still to take (1); bonus days ready to take.
        public int CheckinCount;
        public long CheckinTime;
        public Dictionary<int, int> CheckinPrize = new Dictionary<int, int>();
        public List<int> CheckinBonus = new List<int>();
        // Level-up gifts taken: level -> when.
        public Dictionary<int, long> LevelGifts = new Dictionary<int, long>();
    }

    public static class CheckinHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.gsUpdateCheckinInfo] = Checkin;
            server.Events[eMsgEventID.gsReceiveUpgradeGift] = LevelGift;
        }

        // config_list 4 (GameData.ServiceData[4]): checkin_count, checkin_time, checkin_prize{day: 1}, checkin_bonus{day: 1}.
        public static Dictionary<string, object> CheckinData(Role r)
        {
            Dictionary<string, object> prize = new Dictionary<string, object>(), bonus = new Dictionary<string, object>();
            foreach (KeyValuePair<int, int> p in r.CheckinPrize)
                prize[p.Key.ToString()] = p.Value;
            foreach (int d in r.CheckinBonus)
                bonus[d.ToString()] = 1;
            return new Dictionary<string, object>
            {
                { "checkin_count", r.CheckinCount }, { "checkin_time", r.CheckinTime }, { "checkin_prize", prize }, { "checkin_bonus", bonus },
            };
        }

        static void Give(Players players, Role r, JsonElement list, HashSet<RolePropertyDef> props, List<BagItem> items)
        {
            foreach (JsonElement p in list.EnumerateArray())
            {
                Prize prize = new Prize { Type = (int)HeroConfig.Number(p, "object_type"), Attach = (int)HeroConfig.Number(p, "attach_type"), Count = HeroConfig.Number(p, "attach_count") };
                ActivityHandlers.Grant(players, r, prize, props, items);
            }
        }

        // checkin_type 3 checks in today (day checkin_count + 1), 4 takes a checked-in day's prizes again once the VIP
        // level reaches its attach_level, 2 takes the bonus of a day the count has reached.
        static void Checkin(Session s, Dictionary<string, object> msg)
        {
            Checkin(s, int.Parse((string)msg["checkin_type"]), int.Parse((string)msg["day_index"]));
        }

        // Also the check-in step of the tutorial (TutorialHandlers.Trigger): today's check-in, day `day`.
        public static eMsgResponseType Checkin(Session s, int type, int day)
        {
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> data;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                JsonElement days = HeroConfig.Json("checkin_prize"), bonus = HeroConfig.Json("checkin_bonus"), list;
                JsonElement row = day >= 1 && day <= days.GetArrayLength() ? days[day - 1] : default(JsonElement);
                int vipNeed = (int)HeroConfig.Number(row, "attach_level");
                if (type == 3)
                {
                    if (r.CheckinTime / 86400 == Players.Now() / 86400) result = eMsgResponseType.outofLimit;
                    else if (day != r.CheckinCount + 1 || row.ValueKind != JsonValueKind.Object) result = eMsgResponseType.illegalParams;
                    else
                    {
                        r.CheckinCount = day;
                        r.CheckinTime = Players.Now();
                        Give(players, r, row.GetProperty("prize_list"), props, items);
                        if (vipNeed > 0) r.CheckinPrize[day] = 1;
                        if (bonus.TryGetProperty(day.ToString(), out list)) r.CheckinBonus.Add(day);
                    }
                }
                else if (type == 4)
                {
                    int flag;
                    if (!r.CheckinPrize.TryGetValue(day, out flag) || flag != 1) result = eMsgResponseType.noPrecondition;
                    else if (r[RolePropertyDef.vipLevel] < vipNeed) result = eMsgResponseType.noPrecondition;
                    else
                    {
                        r.CheckinPrize[day] = 0;
                        Give(players, r, row.GetProperty("prize_list"), props, items);
                    }
                }
                else if (type == 2 && r.CheckinBonus.Remove(day))
                    Give(players, r, bonus.GetProperty(day.ToString()), props, items);
                else result = eMsgResponseType.noPrecondition;
                data = CheckinData(r);
            }
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.updateCheckinInfo, result, new Dictionary<string, object> { { "checkin_type", type }, { "checkin_data", data } });
            return result;
        }

        // eMsgUpLevelGiftList (GameData.GiftData): receive_info_list{n: {level, time}}, the gifts taken.
        public static void SendGiftList(Session s)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                foreach (KeyValuePair<int, long> g in s.Account.Role.LevelGifts)
                    list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "level", g.Key }, { "time", g.Value } };
            }
            s.Send(eMsgEventID.gsUpgradeGiftReceiveInfoList, new Dictionary<string, object> { { "receive_info_list", list } });
        }

        // Takes upgrade_gift_bag's gift for `level` once, at that level or above.
        static void LevelGift(Session s, Dictionary<string, object> msg)
        {
            LevelGift(s, int.Parse((string)msg["level"]));
        }

        // Also the level-prize step of the tutorial (TutorialHandlers.Trigger), whose gift is the first row's.
        public static eMsgResponseType LevelGift(Session s, int level)
        {
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                JsonElement gift;
                if (!HeroConfig.Json("upgrade_gift_bag").TryGetProperty(level.ToString(), out gift)) result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.Level] < level) result = eMsgResponseType.roleLessLevel;
                else if (r.LevelGifts.ContainsKey(level)) result = eMsgResponseType.hasBeingUsed;
                else
                {
                    r.LevelGifts[level] = Players.Now();
                    Give(players, r, gift, props, items);
                }
            }
            ActivityHandlers.Push(s, props, items);
            SendGiftList(s);
            s.SendCommon(eMsgRequestType.receiveUpgradeGift, result, new Dictionary<string, object> { { "level", level } });
            return result;
        }
    }
}
