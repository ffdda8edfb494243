// The imperial exam, as ExamUIHandle reads it: the day's subjects (gsQueryExamSubject), the answers scored (gsSubmitExamResult),
// the week's rounds, titles and top three. Held Monday (round 1) to Friday (round 5), 12:00 to 14:00 by the server's clock
// (its machine's local time, the zone in which ExamUIHandle reads the hour).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public partial class Players
    {
        // Seconds the server's clock runs ahead of the machine's (Now), read from the --state file at start-up.
        public long ClockOffset;
        public static long Offset;
        public List<ExamSubject> ExamSubjects = new List<ExamSubject>();
    }

    public partial class Role
    {
        // The week the rounds count for, round -> {score, seconds}, the highest title (round passed), the last submit;
        // the subjects asked and the confusion the submit's signature is made with.
        public long ExamWeek, ExamSubmit;
        public int ExamTitle;
        public Dictionary<int, int[]> ExamRounds = new Dictionary<int, int[]>();
        public List<int> ExamAsked = new List<int>();
        public string ExamConfusion = string.Empty;
    }

    // A subject, its answers (1-based on the wire) and the right one's number.
    public class ExamSubject
    {
        public int Id, Right;
        public string Text = string.Empty;
        public List<string> Answers = new List<string>();
    }

    static class ExamHandlers
    {
        // Subjects asked a round, points a right answer, silver a point; a round is passed with 60% right.
        const int Asked = 5, Points = 10, Silver = 1000;
        static readonly Random Dice = new Random();

        public static void Register(Server server)
        {
            Players.Offset = server.Players.ClockOffset;
            server.Events[eMsgEventID.gsQueryExamSubject] = Query;
            server.Events[eMsgEventID.gsSubmitExamResult] = Submit;
        }

        // The round on now's day (0 outside the hours), the week (from Monday) now falls in; a new week clears the rounds.
        static eMsgResponseType Check(Role r, out int round, out long week)
        {
            DateTime t = DateTimeOffset.FromUnixTimeSeconds(Players.Now()).LocalDateTime;
            int day = (int)t.DayOfWeek, second = (int)t.TimeOfDay.TotalSeconds;
            round = day >= 1 && day <= 5 && second >= 12 * 3600 && second <= 14 * 3600 ? day : 0;
            week = (t.Date - new DateTime(1970, 1, 5)).Days / 7;
            if (r.ExamWeek != week)
            {
                r.ExamWeek = week;
                r.ExamRounds.Clear();
            }
            return round == 0 ? eMsgResponseType.wrongTime : r.ExamRounds.ContainsKey(round) ? eMsgResponseType.hasBeingUsed : eMsgResponseType.success;
        }

        static void Query(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            eMsgResponseType result;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                int round;
                long week;
                result = Check(r, out round, out week);
                if (result == eMsgResponseType.success && players.ExamSubjects.Count == 0) result = eMsgResponseType.serverDataError;
                if (result == eMsgResponseType.success)
                {
                    List<ExamSubject> asked = players.ExamSubjects.OrderBy(x => Dice.Next()).Take(Asked).ToList();
                    Dictionary<string, object> subjects = new Dictionary<string, object>();
                    foreach (ExamSubject e in asked)
                    {
                        Dictionary<string, object> answers = new Dictionary<string, object>();
                        foreach (string a in e.Answers)
                            answers[(answers.Count + 1).ToString()] = new Dictionary<string, object> { { "answer", a } };
                        subjects[(subjects.Count + 1).ToString()] = new Dictionary<string, object> { { "id", e.Id }, { "subject", e.Text }, { "answer_list", answers } };
                    }
                    r.ExamAsked = asked.Select(x => x.Id).ToList();
                    r.ExamConfusion = Dice.Next().ToString("x8");
                    reply["confusion"] = r.ExamConfusion;
                    reply["subject_list"] = subjects;
                }
                reply["exam_data"] = Data(r);
                reply["history_list"] = Top(players, week);
            }
            s.SendCommon(eMsgRequestType.queryExamSubject, result, reply);
        }

        // exam_time, signature (MD5 of "exam_time&confusion"), exam_result{n: {id, index}}: each asked subject scores once.
        static void Submit(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            eMsgResponseType result;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                int round;
                long week;
                string time = (string)msg["exam_time"];
                result = Check(r, out round, out week);
                if (result == eMsgResponseType.success && r.ExamAsked.Count == 0) result = eMsgResponseType.noPrecondition;
                else if (result == eMsgResponseType.success && (string)msg["signature"] != Md5(time + "&" + r.ExamConfusion)) result = eMsgResponseType.illegalParams;
                if (result == eMsgResponseType.success)
                {
                    int right = 0, asked = r.ExamAsked.Count, seconds = Math.Max(0, int.Parse(time));
                    foreach (object o in ((Dictionary<string, object>)msg["exam_result"]).Values)
                    {
                        Dictionary<string, object> a = (Dictionary<string, object>)o;
                        ExamSubject e = players.ExamSubjects.Find(x => x.Id.ToString() == (string)a["id"]);
                        if (e != null && r.ExamAsked.Remove(e.Id) && e.Right.ToString() == (string)a["index"]) right++;
                    }
                    bool passed = right * 10 >= asked * 6;
                    r.ExamAsked.Clear();
                    r.ExamRounds[round] = new[] { right * Points, seconds };
                    r.ExamSubmit = Players.Now();
                    if (passed) r.ExamTitle = Math.Max(r.ExamTitle, round);
                    r[RolePropertyDef.silverCoin] += right * Points * Silver;
                    props.Add(RolePropertyDef.silverCoin);
                    reply["exam_result"] = new Dictionary<string, object>
                    {
                        { "exam_index", week }, { "round_index", round }, { "total_score", r.ExamRounds.Values.Sum(x => x[0]) },
                        { "total_time", r.ExamRounds.Values.Sum(x => x[1]) }, { "cur_count", right }, { "cur_score", right * Points },
                        { "prize_count", right * Points * Silver }, { "passed", passed },
                    };
                }
                reply["exam_data"] = Data(r);
            }
            ActivityHandlers.Push(s, props, new List<BagItem>());
            s.SendCommon(eMsgRequestType.submitExamResult, result, reply);
        }

        static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        // exam_data{exam_result{round: {cur_score, cur_time}}, max_title, submit_time}.
        static Dictionary<string, object> Data(Role r)
        {
            Dictionary<string, object> rounds = new Dictionary<string, object>();
            foreach (KeyValuePair<int, int[]> p in r.ExamRounds)
                rounds[p.Key.ToString()] = new Dictionary<string, object> { { "cur_score", p.Value[0] }, { "cur_time", p.Value[1] } };
            Dictionary<string, object> data = new Dictionary<string, object> { { "exam_result", rounds }, { "max_title", r.ExamTitle } };
            if (r.ExamSubmit > 0) data["submit_time"] = r.ExamSubmit;
            return data;
        }

        // history_list{1: {index, top_list{1..3: {show_type, name, score, time}}}}: the week's best totals, the faster first.
        static Dictionary<string, object> Top(Players players, long week)
        {
            Dictionary<string, object> top = new Dictionary<string, object>();
            IEnumerable<Role> ranked = players.Accounts.Values.Select(a => a.Role)
                .Where(x => x != null && x.ExamWeek == week && x.ExamRounds.Count > 0)
                .OrderByDescending(x => x.ExamRounds.Values.Sum(v => v[0])).ThenBy(x => x.ExamRounds.Values.Sum(v => v[1])).Take(3);
            foreach (Role x in ranked)
            {
                top[(top.Count + 1).ToString()] = new Dictionary<string, object>
                {
                    { "show_type", x[RolePropertyDef.showType] }, { "name", x.Name },
                    { "score", x.ExamRounds.Values.Sum(v => v[0]) }, { "time", x.ExamRounds.Values.Sum(v => v[1]) },
                };
            }
            Dictionary<string, object> history = new Dictionary<string, object>();
            if (top.Count > 0) history["1"] = new Dictionary<string, object> { { "index", week }, { "top_list", top } };
            return history;
        }
    }
}
