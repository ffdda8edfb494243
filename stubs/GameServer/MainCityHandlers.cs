// The main city and main UI, as MainUIHandle, PlayerInfoUIHandle, ShowTypeUIHandle, CommonInputUIHandle,
// ServiceUIHandle, QuestionDataQuery and EventInformer read them: task dots, avatars (show types), coupons,
// customer-service questions and player id, what's on now.
using System.Collections.Generic;

namespace GameServer
{
    public partial class Role
    {
        // Avatars the role owns, in the order the list shows them; the one in use is the showType property.
        public List<int> ShowTypes = new List<int>();
        // Codes handed to this role, and what each gives; a code is taken once.
        public Dictionary<string, CouponPrize> Coupons = new Dictionary<string, CouponPrize>();
        public List<string> UsedCoupons = new List<string>();
        public List<Question> Questions = new List<Question>();
        // Task lines 0..24 (main quest), daily tasks by id (status 2: done, prize not taken), weekly prize tiers 1..4.
        public Dictionary<int, TaskLine> TaskLines = new Dictionary<int, TaskLine>();
        public Dictionary<int, TaskLine> DailyTasks = new Dictionary<int, TaskLine>();
        public Dictionary<int, int> WeeklyPrizes = new Dictionary<int, int>();
        public int Activeness;
        // What's on now: meals taken today (1 noon, 2 evening; the day they were taken); central-plains silver waiting and
        // barbarian bosses alive come from ZhuLuHandlers and ManyiHandlers.
        public List<int> Feeds = new List<int>();
        public long FeedDay;
    }

    public class CouponPrize
    {
        public long Silver, Gold;
    }

    public class Question
    {
        public long Id, CreateAt;
        // The player's asks in order; the service's replies (a service agent's answers, written into the state file).
        public List<string> Asks = new List<string>();
        public List<QuestionReply> Replies = new List<QuestionReply>();
    }

    // A reply to the ask at index Ask; UserPoint: the player's rating (1-5), 0 until rated.
    public class QuestionReply
    {
        public int Id, Ask, UserPoint;
        public string Content = string.Empty;
    }

    public class TaskLine
    {
        public int CurStep = 1, Status;
        public bool IsDone;
    }

    public static class MainCityHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.MeriHotDotRequest] = TaskList;
            server.Events[eMsgEventID.ShowTypeReq] = ShowTypeList;
            server.Events[eMsgEventID.ChangeShowTypeSetReq] = ChangeShowType;
            server.Events[eMsgEventID.eMsgEventID_ExChange_Code] = Coupon;
            server.Events[eMsgEventID.eMsgEventID_SubmitPlayerId] = SubmitPlayerId;
            server.Events[eMsgEventID.eMR_ProblemQuery] = QuestionList;
            server.Events[eMsgEventID.eMR_ProblemSubmit] = SubmitQuestion;
            server.Events[eMsgEventID.eMR_ProblemReply] = ReplyQuestion;
            server.Events[eMsgEventID.MsgEventID_UpdateFeedBackPoint] = RateReply;
            server.Events[eMsgEventID.eActivityInformReq] = ActivityStatus;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        // request type 56 (dailyTask): task_system_data "0".."24" ("0": no task on that line), daily "1".."22" (1: not done), weekly, activeness.
        static void TaskList(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> lines = D(), daily = D(), weekly = D(), reply;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                for (int i = 0; i <= 24; i++)
                {
                    TaskLine t;
                    lines[i.ToString()] = r.TaskLines.TryGetValue(i, out t)
                        ? (object)new Dictionary<string, object> { { "cur_step", t.CurStep }, { "is_done", t.IsDone ? 1 : 0 } } : 0;
                }
                for (int i = 1; i <= 22; i++)
                {
                    TaskLine d;
                    if (!r.DailyTasks.TryGetValue(i, out d)) d = new TaskLine { Status = 1, CurStep = 0 };
                    daily[i.ToString()] = new Dictionary<string, object> { { "status", d.Status }, { "cur_step", d.CurStep } };
                }
                for (int i = 1; i <= 4; i++)
                    weekly[i.ToString()] = TaskHandlers.WeeklyStatus(r, i);
                reply = new Dictionary<string, object> { { "task_system_data", lines }, { "daily", daily }, { "weekly", weekly }, { "activeness", r.Activeness } };
            }
            s.SendCommon(eMsgRequestType.MeriHotDot, eMsgResponseType.success, reply);
        }

        // The owned avatars, keyed "1".."n", pushed as ShowTypeEvent; then the request's own (empty) answer.
        static void ShowTypeList(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> list = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                for (int i = 0; i < r.ShowTypes.Count; i++)
                {
                    list[(i + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "order", i + 1 }, { "show_type", r.ShowTypes[i] }, { "in_use", r.ShowTypes[i] == r[RolePropertyDef.showType] },
                    };
                }
            }
            s.Send(eMsgEventID.ShowTypeEvent, new Dictionary<string, object> { { "show_type_list", list } });
        }

        // Only an owned avatar can be put on.
        static void ChangeShowType(Session s, Dictionary<string, object> msg)
        {
            int showType = int.Parse((string)msg["show_type"]);
            bool owned;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                owned = r.ShowTypes.Contains(showType);
                if (owned)
                    r[RolePropertyDef.showType] = showType;
            }
            if (!owned)
            {
                s.SendCommon(eMsgRequestType.eCS_ChangeShowType, eMsgResponseType.noExist, D());
                return;
            }
            s.SendRoleAttributes(s.Account.Role, RolePropertyDef.showType);
            s.SendCommon(eMsgRequestType.eCS_ChangeShowType, eMsgResponseType.success, new Dictionary<string, object> { { "show_type", showType } });
        }

        // A code the role was given and has not used: its silver and gold are added.
        static void Coupon(Session s, Dictionary<string, object> msg)
        {
            string code = (string)msg["sn"];
            eMsgResponseType result = eMsgResponseType.success;
            CouponPrize prize;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (!r.Coupons.TryGetValue(code, out prize))
                {
                    result = eMsgResponseType.noExist;
                }
                else if (r.UsedCoupons.Contains(code))
                {
                    result = eMsgResponseType.hasBeingUsed;
                }
                else
                {
                    r.UsedCoupons.Add(code);
                    r[RolePropertyDef.silverCoin] += prize.Silver;
                    r[RolePropertyDef.goldCoin] += prize.Gold;
                }
            }
            if (result != eMsgResponseType.success)
            {
                s.SendCommon(eMsgRequestType.eCS_PickupCoupon, result, D());
                return;
            }
            Dictionary<string, object> attach = D();
            if (prize.Silver > 0)
                attach[(attach.Count + 1).ToString()] = Attach(ObjectType.silverCoin, prize.Silver);
            if (prize.Gold > 0)
                attach[(attach.Count + 1).ToString()] = Attach(ObjectType.goldCoin, prize.Gold);
            s.SendRoleAttributes(s.Account.Role, RolePropertyDef.silverCoin, RolePropertyDef.goldCoin);
            s.SendCommon(eMsgRequestType.eCS_PickupCoupon, eMsgResponseType.success, new Dictionary<string, object> { { "attach_list", attach } });
        }

        static Dictionary<string, object> Attach(ObjectType type, long count)
        {
            return new Dictionary<string, object> { { "object_type", (int)type }, { "attach_type", 0 }, { "attach_level", 0 }, { "attach_count", count } };
        }

        // The role's id in the old game (ccbRoleId): bound once.
        static void SubmitPlayerId(Session s, Dictionary<string, object> msg)
        {
            long id;
            eMsgResponseType result = eMsgResponseType.success;
            if (!long.TryParse((string)msg["player_id"], out id) || id <= 0)
                result = eMsgResponseType.illegalParams;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (result == eMsgResponseType.success && r[RolePropertyDef.ccbRoleId] != 0)
                    result = eMsgResponseType.bindOtherRole;
                else if (result == eMsgResponseType.success)
                    r[RolePropertyDef.ccbRoleId] = id;
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(s.Account.Role, RolePropertyDef.ccbRoleId);
            s.SendCommon(eMsgRequestType.SubmitPlayerIdCenter, result, D());
        }

        // problem_list: {problem{id, create_at}, detail{"1": {ask, replies{"1": {id, user_point, content}}}, ...}} per question.
        static void QuestionList(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> list = D();
            lock (s.Server.Players.Lock)
            {
                foreach (Question q in s.Account.Role.Questions)
                {
                    Dictionary<string, object> detail = D();
                    foreach (string ask in q.Asks)
                    {
                        Dictionary<string, object> replies = D();
                        foreach (QuestionReply a in q.Replies.FindAll(x => x.Ask == detail.Count))
                            replies[(replies.Count + 1).ToString()] = new Dictionary<string, object> { { "id", a.Id }, { "user_point", a.UserPoint }, { "content", a.Content } };
                        detail[(detail.Count + 1).ToString()] = new Dictionary<string, object> { { "ask", ask }, { "replies", replies } };
                    }
                    list[(list.Count + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "problem", new Dictionary<string, object> { { "id", q.Id }, { "create_at", q.CreateAt } } }, { "detail", detail },
                    };
                }
            }
            s.SendCommon(eMsgRequestType.eMR_ProblemQuery, eMsgResponseType.success, new Dictionary<string, object> { { "problem_list", list } });
        }

        // The same text asked twice in a row is a duplicate.
        static void SubmitQuestion(Session s, Dictionary<string, object> msg)
        {
            string content = (string)msg["content"];
            eMsgResponseType result = eMsgResponseType.submit_question_success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Question last = r.Questions.Count > 0 ? r.Questions[r.Questions.Count - 1] : null;
                if (last != null && last.Asks[0] == content)
                    result = eMsgResponseType.submit_question_duplicate;
                else
                {
                    Question q = new Question { Id = SocialHandlers.NextMailId(r), CreateAt = Players.Now() };
                    q.Asks.Add(content);
                    r.Questions.Add(q);
                }
            }
            s.SendCommon(eMsgRequestType.eMR_ProblemSubmit, result, D());
        }

        static void ReplyQuestion(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["p_id"]);
            string content = (string)msg["content"];
            eMsgResponseType result = eMsgResponseType.reply_question_success;
            lock (s.Server.Players.Lock)
            {
                Question q = s.Account.Role.Questions.Find(x => x.Id == id);
                if (q == null)
                    result = eMsgResponseType.reply_question_system_error;
                else if (q.Asks[q.Asks.Count - 1] == content)
                    result = eMsgResponseType.reply_question_duplicate;
                else
                    q.Asks.Add(content);
            }
            s.SendCommon(eMsgRequestType.eMR_ProblemReply, result, D());
        }

        // MsgEventID_UpdateFeedBackPoint {p_id, reply_id, user_point}: a reply not yet rated keeps its rating (1-5).
        static void RateReply(Session s, Dictionary<string, object> msg)
        {
            int point = int.Parse((string)msg["user_point"]);
            eMsgResponseType result = eMsgResponseType.illegalParams;
            lock (s.Server.Players.Lock)
            {
                Question q = s.Account.Role.Questions.Find(x => x.Id.ToString() == (string)msg["p_id"]);
                QuestionReply a = q == null ? null : q.Replies.Find(x => x.Id.ToString() == (string)msg["reply_id"] && x.UserPoint == 0);
                if (a != null && point >= 1 && point <= 5)
                {
                    a.UserPoint = point;
                    result = eMsgResponseType.success;
                }
            }
            s.SendCommon(eMsgRequestType.Req_SendFeedBack, result, D());
        }

        static void ActivityStatus(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> bosses = D();
            bool silver;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                silver = ZhuLuHandlers.SilverReady(r);
                foreach (int boss in ManyiHandlers.AliveBosses(s.Server.Players))
                    bosses[boss.ToString()] = 1;
            }
            s.SendCommon(eMsgRequestType.eActivityEvent_CurActivityMsgRequest, eMsgResponseType.success, new Dictionary<string, object>
            {
                { "zhulu_can_take_silver", silver ? 1 : 0 }, { "manyi_alive_boss", bosses },
            });
        }
    }
}
