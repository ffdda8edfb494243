/*
 * Log object passed with power changes to record why they happened. A shared static list holds
 * reusable entries, and GetChangeLog hands one out or builds a new one.
 */
using System.Collections.Generic;


namespace NordeRen.Scripts.FightHandler
{
    public class ChangeLog
    {
        public ChangeLog(ModifyReason reason, HeroController source, SkillData skill, bool isDepose)
        {
            Reason = reason;
            Source = source;
            Skill = skill;
            IsDepose = isDepose;
        }

        public static List<ChangeLog> changeLogList = new List<ChangeLog>();

        /// <summary>
        /// Scans the shared list and returns the first entry whose IsDepose is false, after
        /// clearing it. Reused entries therefore come back with Reason None and a null Source and
        /// Skill, whatever arguments were passed. When no such entry exists, it builds a new log
        /// from the arguments and does not add it to the list.
        /// </summary>
        public static ChangeLog GetChangeLog(ModifyReason reason, HeroController source = null, SkillData skill = null)
        {
            for (int i = 0; i < changeLogList.Count; i++)
            {
                if (!changeLogList[i].IsDepose)
                {
                    changeLogList[i].Reason = ModifyReason.None;
                    changeLogList[i].Skill = null;
                    changeLogList[i].Source = null;
                    changeLogList[i].IsDepose = false;
                    return changeLogList[i];
                }
            }

            ChangeLog log = new ChangeLog(reason, source, skill, false);
            return log;
        }

        public ModifyReason Reason { get; set; }
        public HeroController Source { get; set; }
        public SkillData Skill { get; set; }
        public bool IsDepose { get; set; }
    }
}
