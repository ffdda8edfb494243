// Mail, chat and social, as GameData (RecvMailList, InsertMailToClient, SetRelationList, RecvChatInfo*), YouJianUIHandle,
// ChatUI, ShejiaoUIHandle and SheJiaoCommonUIHandle read them: the role's mails and their attachments, friends and
// blacklist (other players are other accounts' roles), chat between roles.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Mail
    {
        // From: the role that sent it (a boss-assist invite's inviter).
        public long Id, RecvTime, SrcId, From;
        public string Body = string.Empty;
        // show_icon: "0" system, "1" fight, "2" service, "3" friend invite (SrcId asks), "4" boss-assist invite (SrcId the boss).
        public string ShowIcon = "0";
        public int BossType;
        public List<MailAttach> Attach = new List<MailAttach>();
        // Read (receiptMailList); attachments taken, or the invite answered.
        public bool Read, Taken;
    }

    public class MailAttach
    {
        // object_type (ObjectType: goldCoin, silverCoin, item...), attach_type (the item's type id), count.
        public int ObjectType, AttachType;
        public long Count;
    }

    public partial class Role
    {
        public List<Mail> Mails = new List<Mail>();
        public List<long> Friends = new List<long>();
        public List<long> Blacklist = new List<long>();
        // What the role said: channel (1 world, 2 family, 4 private), to whom, when, the text.
        public List<ChatLine> ChatLog = new List<ChatLine>();
        // The role a duel was handed out against (0: none); the chat lines the role reported.
        public long DuelTarget;
        // The role whose city boss this role's boss fight is at.
        public long AssistOwner;
        public List<ChatLine> Reports = new List<ChatLine>();
    }

    public class ChatLine
    {
        public int Channel;
        public long DesId, Time;
        public string Text = string.Empty;
    }

    public partial class Players
    {
        // System notices: every role gets them on entering, as chat on the system channel (3).
        public List<string> Notices = new List<string>();
    }

    public static class SocialHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMsgEventID_ReadMail] = ReadMail;
            server.Events[eMsgEventID.RECEIVE_MAIL_ATTACH] = TakeAttach;
            server.Events[eMsgEventID.eMsgEventID_ReceiptMail] = ReceiptMail;
            server.Events[eMsgEventID.ER_CHAT] = Chat;
            server.Events[eMsgEventID.REQUEST_SOCIAL] = Relation;
            server.Events[eMsgEventID.REQUEST_SOCIAL_LIST] = RelationList;
            server.Events[eMsgEventID.REQUEST_SEARCH_FRIEND] = Search;
            server.Events[eMsgEventID.REQUEST_MODIFY_QQGROUP] = Modify;
            server.Events[eMsgEventID.eAskCompare] = Duel;
            server.Events[eMsgEventID.eAskCompareResult] = DuelResult;
            server.Events[eMsgEventID.eAskChatReport] = Report;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        // On entering: the role's mail ids (mailList), its relations (friendRelation: plus_info{role id: relation}), the notices.
        public static void Entering(Session s)
        {
            Dictionary<string, object> ids = D(), relations = D();
            List<string> notices;
            lock (s.Server.Players.Lock)
            {
                notices = new List<string>(s.Server.Players.Notices);
                Role r = s.Account.Role;
                foreach (Mail m in r.Mails)
                    ids[(ids.Count + 1).ToString()] = m.Id;
                foreach (long id in r.Friends)
                    relations[id.ToString()] = (int)eMsgRequestType.addToFriend;
                foreach (long id in r.Blacklist)
                    relations[id.ToString()] = (int)eMsgRequestType.addToBlack;
            }
            s.SendCommon(eMsgRequestType.mailList, eMsgResponseType.success, new Dictionary<string, object> { { "plus_data", ids } });
            s.SendCommon(eMsgRequestType.friendRelation, eMsgResponseType.success, new Dictionary<string, object> { { "plus_info", relations } });
            foreach (string n in notices)
            {
                Dictionary<string, object> line = new Dictionary<string, object> { { "channel", 3 }, { "time", Players.Now() }, { "chat_msg", n } };
                foreach (string k in new[] { "show_type", "src_vip", "src_level", "src_id", "des_id", "title", "friend_type" })
                    line[k] = 0;
                line["src_name"] = line["des_name"] = line["union_name"] = string.Empty;
                s.Send(eMsgEventID.eMsgEventID_AddFriend, line);
            }
        }

        // eMsgEventID_ReadMail {mail_id}: mailContent plus_data{mail_id, mail_body, attach_list, show_icon, recv_time, plus_data, read_flag}.
        static void ReadMail(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["mail_id"]);
            Dictionary<string, object> mail = null;
            lock (s.Server.Players.Lock)
            {
                Mail m = s.Account.Role.Mails.Find(x => x.Id == id);
                if (m != null)
                {
                    mail = new Dictionary<string, object>
                    {
                        { "mail_id", m.Id }, { "mail_body", m.Body }, { "attach_list", m.Taken ? D() : AttachList(m.Attach) },
                        { "show_icon", m.ShowIcon }, { "recv_time", m.RecvTime }, { "read_flag", m.Read ? 1 : 0 },
                        { "plus_data", new Dictionary<string, object> { { "src_id", m.SrcId }, { "boss_type", m.BossType } } },
                    };
                }
            }
            if (mail == null)
                s.SendCommon(eMsgRequestType.mailContent, eMsgResponseType.noMail, D());
            else
                s.SendCommon(eMsgRequestType.mailContent, eMsgResponseType.success, new Dictionary<string, object> { { "plus_data", mail } });
        }

        // eMsgEventID_ReceiptMail {mail_id}: the mail is read; receiptMailList plus_data{"1": mail_id}. A service question is
        // a mail in the client's list (QuestionDataQuery), read by its id too.
        static void ReceiptMail(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["mail_id"]);
            bool found;
            lock (s.Server.Players.Lock)
            {
                Mail m = s.Account.Role.Mails.Find(x => x.Id == id);
                found = m != null || s.Account.Role.Questions.Exists(x => x.Id == id);
                if (m != null)
                    m.Read = true;
            }
            s.SendCommon(eMsgRequestType.receiptMailList, found ? eMsgResponseType.success : eMsgResponseType.noMail,
                new Dictionary<string, object> { { "plus_data", new Dictionary<string, object> { { "1", id } } } });
        }

        static Dictionary<string, object> AttachList(List<MailAttach> list)
        {
            Dictionary<string, object> attach = D();
            foreach (MailAttach a in list)
            {
                attach[(attach.Count + 1).ToString()] = new Dictionary<string, object>
                {
                    { "object_type", a.ObjectType }, { "attach_type", a.AttachType }, { "attach_level", 0 }, { "attach_count", a.Count },
                };
            }
            return attach;
        }

        // RECEIVE_MAIL_ATTACH {mail_id}: the attachments go to the role (currency, bag); mailAttach plus_data{mail_id, attach_list}.
        // Refusals are the codes YouJianUIHandle knows: 1 nothing left to take, 2 no such mail.
        static void TakeAttach(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["mail_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> attach = D();
            List<BagItem> items = new List<BagItem>();
            List<RolePropertyDef> props = new List<RolePropertyDef>();
            Role r;
            lock (s.Server.Players.Lock)
            {
                r = s.Account.Role;
                Mail m = r.Mails.Find(x => x.Id == id);
                if (m == null)
                    result = (eMsgResponseType)2;
                else if (m.Taken || m.Attach.Count == 0)
                    result = (eMsgResponseType)1;
                else
                {
                    attach = AttachList(m.Attach);
                    foreach (MailAttach a in m.Attach)
                    {
                        if (a.ObjectType == (int)ObjectType.silverCoin || a.ObjectType == (int)ObjectType.goldCoin)
                        {
                            RolePropertyDef p = a.ObjectType == (int)ObjectType.silverCoin ? RolePropertyDef.silverCoin : RolePropertyDef.goldCoin;
                            r[p] += a.Count;
                            props.Add(p);
                        }
                        else
                        {
                            BagItem i = ItemHandlers.Give(s.Server.Players, r, a.AttachType, a.Count);
                            if (!items.Contains(i)) items.Add(i);
                        }
                    }
                    m.Taken = m.Read = true;
                }
            }
            Console.WriteLine("game server: mail " + id + " attachments -> " + (int)result);
            if (items.Count > 0)
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(items));
            if (props.Count > 0)
                s.SendRoleAttributes(r, props.ToArray());
            s.SendCommon(eMsgRequestType.mailAttach, result, new Dictionary<string, object>
            {
                { "plus_data", new Dictionary<string, object> { { "mail_id", id }, { "attach_list", attach } } },
            });
        }

        // The role whose city boss gsEliteBossAttackRequest {boss_id, mail_id} (ZhuLuHandlers) is at: the role's own for mail_id 0,
        // else the inviter named by the role's boss-assist mail (show_icon "4"), which that answers; null for any other mail.
        public static Role BossOwner(Players players, Role r, Dictionary<string, object> msg)
        {
            long mailId = long.Parse((string)msg["mail_id"]), bossId = long.Parse((string)msg["boss_id"]);
            if (mailId == 0)
                return r;
            Mail m = r.Mails.Find(x => x.Id == mailId && x.ShowIcon == "4" && x.SrcId == bossId && !x.Taken);
            if (m == null)
                return null;
            m.Taken = m.Read = true;
            return FindRole(players, m.From);
        }

        // A mail to the role (none if there is no such role), under its next mail id.
        public static void AddMail(Role to, Mail m)
        {
            if (to == null)
                return;
            m.Id = NextMailId(to);
            m.RecvTime = Players.Now();
            to.Mails.Add(m);
        }

        // The role's next mail id: its mails and its service questions (mails in the client's list) share one sequence.
        public static long NextMailId(Role r)
        {
            long id = 1;
            foreach (Mail x in r.Mails)
                id = Math.Max(id, x.Id + 1);
            foreach (Question q in r.Questions)
                id = Math.Max(id, q.Id + 1);
            return id;
        }

        // ER_CHAT {channel, des_id, chat_msg, des_name}: world (1) goes to every role in the game, family (2) to the
        // speaker's family members in the game (a role in no family: noExist), private (4) to its partner, who must be in
        // the game and not have the speaker on the blacklist (refusals under chatUpdate); the speaker gets the server's
        // copy (eMsgEventID_ChatMessage), the others eMsgEventID_AddFriend.
        static void Chat(Session s, Dictionary<string, object> msg)
        {
            int channel = int.Parse((string)msg["channel"]);
            long desId = long.Parse((string)msg["des_id"]);
            string text = (string)msg["chat_msg"];
            long now = Players.Now();
            List<Session> to = new List<Session>();
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> line;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Role des = null;
                Clan clan = channel == 2 ? FamilyHandlers.ClanOf(s.Server.Players, r.ClanId) : null;
                foreach (Session other in s.Server.Sessions())
                {
                    if (other == s || !other.InGame || other.Account == null)
                        continue;
                    if (channel == 1 || clan != null && clan.Members.Exists(m => m.RoleId == other.Account.Role.Id))
                        to.Add(other);
                    else if (channel != 2 && other.Account.Role.Id == desId)
                    {
                        to.Add(other);
                        des = other.Account.Role;
                    }
                }
                if (channel == 2 && clan == null)
                    result = eMsgResponseType.noExist;
                else if (channel != 1 && channel != 2 && des == null)
                    result = eMsgResponseType.roleOffline;
                else if (des != null && des.Blacklist.Contains(r.Id))
                    result = eMsgResponseType.inOtherBlack;
                else if (channel != 1 && channel != 2 && channel != 4)
                    result = eMsgResponseType.illegalParams;
                if (result == eMsgResponseType.success)
                    r.ChatLog.Add(new ChatLine { Channel = channel, DesId = desId, Time = now, Text = text });
                line = new Dictionary<string, object>
                {
                    { "channel", channel }, { "time", now }, { "chat_msg", text }, { "show_type", r[RolePropertyDef.showType] },
                    { "src_vip", r[RolePropertyDef.vipLevel] }, { "src_level", r[RolePropertyDef.Level] }, { "src_id", r.Id },
                    { "src_name", r.Name }, { "des_id", desId }, { "des_name", des == null ? string.Empty : des.Name },
                    { "union_name", string.Empty }, { "title", 0 }, { "friend_type", 0 },
                };
            }
            Console.WriteLine("game server: chat on channel " + channel + " -> " + (int)result);
            if (result != eMsgResponseType.success)
            {
                s.SendCommon(eMsgRequestType.chatUpdate, result, D());
                return;
            }
            s.Send(eMsgEventID.eMsgEventID_ChatMessage, line);
            foreach (Session other in to)
                other.Send(eMsgEventID.eMsgEventID_AddFriend, line);
        }
    
        const int SearchPage = 10;

        // request_type comes as a number (YouJianUIHandle casts it) or as the enum's name (ShejiaoUIHandle does not).
        static eMsgRequestType RequestType(Dictionary<string, object> msg)
        {
            return (eMsgRequestType)Enum.Parse(typeof(eMsgRequestType), (string)msg["request_type"]);
        }

        // A role as the social lists and card read it.
        static Dictionary<string, object> Card(Role r)
        {
            return new Dictionary<string, object>
            {
                { "id", r.Id }, { "name", r.Name }, { "level", r[RolePropertyDef.Level] }, { "power", r[RolePropertyDef.teamFightCapacity] },
                { "show_type", r[RolePropertyDef.showType] }, { "qq_group", r[RolePropertyDef.qqGroup] }, { "vip", r[RolePropertyDef.vipLevel] },
                { "union", string.Empty }, { "signature", r.Signature },
            };
        }

        public static Role FindRole(Players players, long id)
        {
            foreach (Account a in players.Accounts.Values)
                if (a.Role != null && a.Role.Id == id)
                    return a.Role;
            return null;
        }

        // REQUEST_SOCIAL {request_type, des_id}: add or remove a friend or a blacklisted role. The request's own answer
        // carries plus_info{id}; an add also pushes the role's card on its list (GET_FRIEND_LIST / GET_BLACKLIST).
        static void Relation(Session s, Dictionary<string, object> msg)
        {
            eMsgRequestType request = RequestType(msg);
            long desId = long.Parse((string)msg["des_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> card = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Role des = FindRole(s.Server.Players, desId);
                List<long> list = request == eMsgRequestType.addToFriend || request == eMsgRequestType.moveOutFriend ? r.Friends : r.Blacklist;
                List<long> other = list == r.Friends ? r.Blacklist : r.Friends;
                bool add = request == eMsgRequestType.addToFriend || request == eMsgRequestType.addToBlack;
                if (des == null || des == r)
                    result = eMsgResponseType.noRole;
                else if (add == list.Contains(desId))
                    result = eMsgResponseType.illegalParams;
                else if (add)
                {
                    list.Add(desId);
                    other.Remove(desId);
                    card = Card(des);
                }
                else
                    list.Remove(desId);
            }
            Console.WriteLine("game server: relation " + (int)request + " with " + desId + " -> " + (int)result);
            s.SendCommon(request, result, new Dictionary<string, object> { { "plus_info", new Dictionary<string, object> { { "id", desId } } } });
            if (card != null)
                s.SendCommon(request == eMsgRequestType.addToFriend ? eMsgRequestType.GET_FRIEND_LIST : eMsgRequestType.GET_BLACKLIST,
                    eMsgResponseType.success, new Dictionary<string, object> { { "plus_info", card } });
        }

        // REQUEST_SOCIAL_LIST {request_type}: the whole friend list or blacklist, plus_info{first_send, role_list{n: card}}.
        static void RelationList(Session s, Dictionary<string, object> msg)
        {
            eMsgRequestType request = RequestType(msg);
            Dictionary<string, object> roles = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                foreach (long id in request == eMsgRequestType.GET_FRIEND_LIST ? r.Friends : r.Blacklist)
                {
                    Role des = FindRole(s.Server.Players, id);
                    if (des != null)
                        roles[(roles.Count + 1).ToString()] = Card(des);
                }
            }
            s.SendCommon(request, eMsgResponseType.success, new Dictionary<string, object>
            {
                { "plus_info", new Dictionary<string, object> { { "first_send", "true" }, { "role_list", roles } } },
            });
        }

        // REQUEST_SEARCH_FRIEND {search_index, search_string}: other roles whose name holds the text, ten a page.
        static void Search(Session s, Dictionary<string, object> msg)
        {
            int page = int.Parse((string)msg["search_index"]);
            string text = msg.ContainsKey("search_string") ? (string)msg["search_string"] : string.Empty;
            Dictionary<string, object> found = D();
            lock (s.Server.Players.Lock)
            {
                List<Role> roles = new List<Role>();
                foreach (Account a in s.Server.Players.Accounts.Values)
                    if (a.Role != null && a.Role != s.Account.Role && a.Role.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                        roles.Add(a.Role);
                roles.Sort((a, b) => a.Id.CompareTo(b.Id));
                for (int i = (page - 1) * SearchPage; i >= 0 && i < roles.Count && i < page * SearchPage; i++)
                    found[(found.Count + 1).ToString()] = Card(roles[i]);
            }
            s.SendCommon(eMsgRequestType.FRIEND_SEARCH, eMsgResponseType.success, new Dictionary<string, object> { { "plus_info", found } });
        }

        // REQUEST_MODIFY_QQGROUP {request_type, new_info}: the role's QQ group (digits) or signature; plus_info the new value.
        static void Modify(Session s, Dictionary<string, object> msg)
        {
            eMsgRequestType request = RequestType(msg);
            string info = msg.ContainsKey("new_info") ? (string)msg["new_info"] : string.Empty;
            eMsgResponseType result = eMsgResponseType.success;
            long qq = 0;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (request == eMsgRequestType.modifySignature)
                    r.Signature = info;
                else if (request == eMsgRequestType.modifyQqGroup && long.TryParse(info, out qq) && qq >= 0)
                    r[RolePropertyDef.qqGroup] = qq;
                else
                    result = eMsgResponseType.illegalParams;
            }
            s.SendCommon(request, result, new Dictionary<string, object> { { "plus_info", info } });
        }

        // eAskCompare / REQUEST_GET_ROLE_LAST_LINEUP {role_id}: the role's lineup against the other role's (fight type 3);
        // compareFightResult {fight_data}. The client plays it and reports eAskCompareResult.
        static void Duel(Session s, Dictionary<string, object> msg)
        {
            long desId = long.Parse((string)msg["role_id"]);
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role, des = FindRole(s.Server.Players, desId);
                if (des != null && des != r)
                {
                    r.DuelTarget = desId;
                    int id = FightHandlers.nextFightId++, seed = Random.Shared.Next(1, int.MaxValue);
                    fight = FightHandlers.FightData(r, (int)FightType.compareFight, id, seed, new int[0][], 1);
                    fight["defense_series"] = new Dictionary<string, object>
                    {
                        { "1", new Dictionary<string, object> { { "defense_lineup_data", FightHandlers.FightData(des, 0, id, seed, new int[0][], 1)["attack_lineup"] } } },
                    };
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " duels " + desId + (fight == null ? ", refused" : ""));
            Dictionary<string, object> reply = D();
            if (fight != null)
                reply["fight_data"] = fight;
            s.SendCommon(eMsgRequestType.compareFightResult, fight == null ? eMsgResponseType.noRole : eMsgResponseType.success, reply);
        }

        // eAskCompareResult / PB_COLIMAP_FIGHT_RESULT {role_id, host_win}: the duel handed out ends; the other role gets a fight
        // mail (show_icon "1") telling it. compareMailResult.
        static void DuelResult(Session s, Dictionary<string, object> msg)
        {
            long desId = long.Parse((string)msg["role_id"]);
            bool won = (string)msg["host_win"] == "1";
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role, des = FindRole(s.Server.Players, desId);
                if (des == null || r.DuelTarget != desId)
                    result = eMsgResponseType.illegalParams;
                else
                    AddMail(des, new Mail { SrcId = r.Id, From = r.Id, ShowIcon = "1", Body = r.Name + (won ? " won" : " lost") + " a duel with you." });
                r.DuelTarget = 0;
            }
            Console.WriteLine("game server: duel of " + s.Account.Name + " with " + desId + (won ? " won" : " lost") + " -> " + (int)result);
            s.SendCommon(eMsgRequestType.compareMailResult, result, D());
        }

        // eAskChatReport {channel, des_id, chat_time, chat_msg}: a line the other role said is reported and the role goes on the
        // blacklist (as the client then shows it); roleReportMsg. A line it never said is refused.
        static void Report(Session s, Dictionary<string, object> msg)
        {
            long desId = long.Parse((string)msg["des_id"]);
            string text = (string)msg["chat_msg"];
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role, des = FindRole(s.Server.Players, desId);
                ChatLine line = des == null ? null : des.ChatLog.Find(l => l.Time == long.Parse((string)msg["chat_time"]));
                if (line == null || des == r)
                    result = eMsgResponseType.noExist;
                else
                {
                    r.Reports.Add(line);
                    r.Friends.Remove(desId);
                    if (!r.Blacklist.Contains(desId))
                        r.Blacklist.Add(desId);
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " reports " + desId + ": " + text + " -> " + (int)result);
            s.SendCommon(eMsgRequestType.roleReportMsg, result, D());
        }
    }
}
