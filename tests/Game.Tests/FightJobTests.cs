extern alias server;

using System;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;
using UnityEngine;
using Xunit;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

namespace Game.Tests
{
    // Jobs 74-76 through the program's own classes as the host runs them (FightRun): a tollgate fight from the server
    // stand-in's fight data, played on the fight screen, its result screens, the offline check and a replay.
    [Collection("FightStatics")]
    public class FightJobTests
    {
        // The point effect FightUIHandle.UpdateUseSkillTip puts on a skill button once the main hero has the power for it.
        static bool SkillReady(FightRun run)
        {
            Transform button = run.Control("SkillBtn1").transform;
            for (int i = 0; i < button.childCount; i++)
                if (button.GetChild(i).name.StartsWith("UI_Point_1X") && button.GetChild(i).gameObject.activeSelf)
                    return true;
            return false;
        }

        // The auto button's sprite tells whether auto is on (FightUIHandle.SetAutoFightStatus); the setting outlives a fight.
        static void Auto(FightRun run, bool on)
        {
            if ((((dfButton)run.Control("AutoFight")).BackgroundSprite == "auto_fight3") != on)
                run.Click("AutoFight");
            Assert.Equal(on ? "auto_fight3" : "auto_fight1", ((dfButton)run.Control("AutoFight")).BackgroundSprite);
        }

        static void Attack(FightRun run, int tollgate)
        {
            run.Attack(1, tollgate);
            run.Until(() => run.Fight != null && run.Fight.IsProcessOn);
        }

        // Job 74: skills, auto and speed on the fight screen; the result reaches the server. A tollgate above the player's
        // level is refused with the code's tip.
        [Fact]
        public void PlayAFightWithSkillsAutoAndSpeed()
        {
            using (FightRun run = new FightRun(r => r[Prop.vipLevel] = 1))
            {
                run.Attack(1, 1014);
                run.Until(() => run.ShowsText("Your level is too low for this tollgate."));
                Assert.Null(run.Fight);

                Attack(run, 1012);
                Assert.Equal("1/2", run.Text("Label", "FightRound"));
                Assert.False(run.Shows("Skip"));
                Auto(run, true);
                run.Click("SpeedSprite");
                Assert.Equal(2f, Time.timeScale);
                Assert.Equal("power2", ((dfSprite)run.Control("Num", "SpeedSprite")).SpriteName);
                run.Until(() => SkillReady(run));
                run.Click("Sprite", "SkillBtn1");
                // Auto goes on to the second wave without a tap.
                run.Until(() => run.Text("Label", "FightRound") == "2/2");
                run.Until(() => run.Shows("exp_add"), 3600);

                Assert.Matches("call fightend callback: Win", run.Log);
                Assert.Matches(@"\n0/\|\d+/\n", run.Log);
                server::GameServer.TollgateState state = run.Role.Tollgates[1012];
                Assert.Equal(1, state.FightCount);
                Assert.True(state.IsPassed);
                Assert.Equal(0, run.Role.FightId);
            }
        }

        // Job 75: a win's rewards and level-up: exp, silver and level on the end screen, then the level-up screen, then back.
        // A lost fight shows the loss screen's advice and gives nothing.
        [Fact]
        public void AWinLevelsUpAndALossAdvises()
        {
            using (FightRun run = new FightRun(r => r.Corteges[0][Hero.curExp] = 450))
            {
                Attack(run, 1011);
                Auto(run, true);
                run.Until(() => run.Shows("exp_add"), 3600);
                Assert.Equal("+60", run.Text("exp_add"));
                Assert.Equal("+200", run.Text("Reward_value"));
                Assert.Equal("5", run.Text("lv_value"));
                run.Until(() => run.Shows("continue_panel"));
                run.Click("continue_panel");
                run.Until(() => run.Text("Right_lv_value") == "6");
                run.Until(() => run.Shows("ContinuePanel"));
                Assert.Equal("5", run.Text("Left_lv_value"));
                Assert.Equal("6", run.Text("Right_lv_value"));
                run.Click("ContinuePanel");
                run.Until(() => !run.Shows("FirstScreen"));
                Assert.Equal(6, run.Role[Prop.Level]);
                Assert.Equal(10, run.Role.Corteges[0][Hero.curExp]);
                Assert.Equal(600, run.Role.Corteges[0][Hero.nextExp]);
                Assert.Equal(50200, run.Role[Prop.silverCoin]);
                Assert.Equal(54, run.Role[Prop.strength]);

                Attack(run, 1013);
                run.Until(() => !string.IsNullOrEmpty(run.Text("advice_tip_1")), 3600);
                Assert.Contains("fight at tollgate 1013 lost", run.Log);
                Assert.False(string.IsNullOrEmpty(run.Text("advice_content_1")));
                run.Click("continue_panel", "Sliced Sprite 1");
                run.Until(() => !run.Shows("advice_tip_1"));
                Assert.Equal(50200, run.Role[Prop.silverCoin]);
                Assert.Equal(54, run.Role[Prop.strength]);
                Assert.False(run.Role.Tollgates.ContainsKey(1013));
            }
        }

        // Job 76: skipping calculates the fight offline (FightProcess.QuickFight); FightHandle.CalculateFightResult on the
        // fight data as received gives the same result and damage, every time; a replay of it plays out the same.
        [Fact]
        public void SkipChecksOfflineAndAReplayEndsTheSame()
        {
            using (FightRun run = new FightRun(r => r[Prop.vipLevel] = 2))
            {
                Dictionary<string, object> received = null;
                MsgHandler.MsgEventHandler keep = m => received = m;
                MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);
                Attack(run, 1012);
                MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);
                run.Click("Skip");
                run.Until(() => run.Shows("exp_add"));
                Assert.Contains("fight at tollgate 1012 won", run.Log);

                List<HeroData> mine = new List<HeroData>();
                List<List<HeroData>> waves = new List<List<HeroData>>();
                FightHandle.GetFightList(received, ref mine, ref waves, true);
                FightController offline = new FightController();
                Assert.Equal(FightResult.Win, FightHandle.CalculateFightResult(offline, mine, waves, FightHandle.fightSeed));
                int damage = 0;
                offline.AllMyList.ForEach(h => damage += h.DealDamage);
                Assert.Equal(FightResult.Win, FightHandle.CalculateFightResult(received));

                // The replay: the stored fight handed to the fight screen again, watched to its end without a tap.
                int shown = -1;
                FightProcess first = run.Fight;
                GameData.RecvFightData(received);
                FightHandle.endCallback = (result, id, total, series, c) => shown = result == (int)FightResult.Win ? total : -2;
                run.Until(() => run.Fight != null && run.Fight != first && run.Fight.IsProcessOn);
                Auto(run, false);
                run.Until(() => run.Text("Label", "FightRound") == "1/2" && run.Fight.CurrentFightScene.GoNext.activeSelf, 3600);
                run.Click("RootPanel");
                run.Until(() => shown != -1, 3600);
                Assert.Equal(damage, shown);
            }
        }

        // The fight's rules and error paths.

        // A whole fight through the program's own IFightConfig (FightConfigHelper: skill_value, skill_effect_config and
        // skill{id} XML under Resources/Config), run by FightHandle's offline loop: the same seed plays out the same.
        [Fact]
        public void AWholeFightThroughFightConfigHelperReplaysTheSameFromItsSeed()
        {
            ReadConfigFromResources();
            Dictionary<string, object> msg = FightData(1234,
                new[] { Fighter(1, 110012000, 1, 900, 120, 1001, 0, new[] { 41101, 41102, 41303 }), Fighter(2, 120010001, 2, 600, 100, 10002, 21001) },
                new[] { Fighter(11, 300010001, 0, 300, 60, 1001), Fighter(12, 300010001, 0, 300, 60, 1001) },
                new[] { Fighter(13, 300010002, 0, 800, 80, 1001) });
            List<string> outcomes = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                List<HeroData> mine = new List<HeroData>();
                List<List<HeroData>> waves = new List<List<HeroData>>();
                FightHandle.GetFightList(msg, ref mine, ref waves);
                FightController c = new FightController();
                FightResult result = FightHandle.CalculateFightResult(c, mine, waves, 1234);
                outcomes.Add(result + ":" + string.Join(",", c.AllMyList.ConvertAll(h => h.CurrentHP + "/" + h.DealDamage)));
            }
            Assert.StartsWith("Win:", outcomes[0]);
            Assert.Equal(outcomes[0], outcomes[1]);
            Assert.Equal(6f, FightConfigHelper.Instance.GetSkillConfig(41101).cdTime);
            Assert.Equal(new List<string> { "Effect/Skill/41101" }, FightConfigHelper.Instance.GetSkillEffectConfig(41101));
            Assert.Null(FightConfigHelper.Instance.GetSkillEffectConfig(1001));
        }

        // jobs.md §7 item 19: the random scene of a fight with none of its own can be any of FightHandle.sceneDef, the last too.
        [Fact]
        public void AFightWithoutItsOwnSceneCanGetEverySceneListed()
        {
            ReadConfigFromResources();
            Action<string> loader = UnityEngine.Player.SceneLoader;
            UnityEngine.Player.SceneLoader = name => { };
            HashSet<string> picked = new HashSet<string>();
            try
            {
                UnityEngine.Random.seed = 7;
                Dictionary<string, object> msg = FightData(1, new[] { Fighter(1, 110012000, 1, 900, 120, 1001) }, new[] { Fighter(11, 300010001, 0, 300, 60, 1001) });
                msg["fight_type"] = "0";
                for (int i = 0; i < 100; i++)
                {
                    FightHandle.GetFightData(msg);
                    picked.Add(Globe.loadName);
                }
            }
            finally
            {
                UnityEngine.Player.RunFrame(1f / 30);
                UnityEngine.Object.Destroy(ResourceLoader.Instance.gameObject);
                UnityEngine.Player.RunFrame(1f / 30);
                UnityEngine.Player.SceneLoader = loader;
            }
            Assert.Equal(new HashSet<string>(FightHandle.sceneDef), picked);
        }

        // The server's fight for a tollgate: the role's hero first, with the specials in its slots and its values grown by
        // level; the tollgate's waves, or its captain alone at the tollgate's level.
        [Fact]
        public void TheServersFightHasTheRolesHeroAndTheTollgatesWaves()
        {
            using (FightRun run = new FightRun(r => { }))
            {
                List<Dictionary<string, object>> received = new List<Dictionary<string, object>>();
                MsgHandler.MsgEventHandler keep = m => received.Add(m);
                MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);
                run.Attack(1, 1012);
                run.Until(() => received.Count == 1);
                run.Until(() => run.Fight != null && run.Fight.IsProcessOn);
                run.Click("Pause");
                run.Click("Giveup");
                run.Attack(1, 1013);
                run.Until(() => received.Count == 2);
                MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);

                Dictionary<string, object> lineup = received[0]["attack_lineup"].ToMsg();
                Dictionary<string, object> hero = lineup["1"].ToMsg();
                Assert.Single(lineup);
                Assert.Equal("1", hero["equip_order"]);
                Assert.Equal("41101", hero["big_attack_skill_id"]);
                Assert.Equal("41303", hero["big_all_skill_id"]);
                CortegeConfig config = CortegeProperty.GetCortegeConfig(hero["type_id"].ToInt());
                Assert.Equal((config.baseMaxHp + config.deltaMaxHp * 4).ToString(), hero["max_hp"]);
                Dictionary<string, object> waves = received[0]["defense_series"].ToMsg();
                Assert.Equal(2, waves.Count);
                Assert.Equal(2, waves["1"].ToMsg()["defense_lineup_data"].ToMsg().Count);
                Assert.Equal(1, waves["2"].ToMsg()["defense_lineup_data"].ToMsg().Count);
                Dictionary<string, object> captain = received[1]["defense_series"].ToMsg()["1"].ToMsg()["defense_lineup_data"].ToMsg()["1"].ToMsg();
                Assert.Equal("300010003", captain["type_id"]);
                Assert.Equal("1", captain["level"]);
                Assert.NotEqual(received[0]["fight_id"], received[1]["fight_id"]);
                Assert.Equal(received[1]["fight_id"].ToInt(), run.Role.FightId);
            }
        }

        // Refusals: too little strength and no attacks left get attackTollgate's tips; a result for a fight the server did
        // not hand out gets its tip, and changes nothing.
        [Fact]
        public void RefusedAttacksAndAResultNotHandedOutGiveNothing()
        {
            using (FightRun run = new FightRun(r =>
            {
                r[Prop.strength] = 5;
                r.Maps[1] = new server::GameServer.MapState();
                r.Tollgates[1012] = new server::GameServer.TollgateState { MapId = 1, FightCount = 10 };
            }))
            {
                run.Attack(1, 1011);
                run.Until(() => run.ShowsText("Not enough strength."));
                run.Attack(1, 1012);
                run.Until(() => run.ShowsText("No attacks left at this tollgate today."));
                Network.SendCommonMsg(eMsgEventID.MSGEVENT_BATTLE, new Dictionary<string, object>
                {
                    { "tollgate_id", 1011 }, { "fight_id", 99 }, { "skill_series", "|" }, { "is_win", true },
                });
                run.Until(() => run.ShowsText("That fight was not yours to report."));
                Assert.Null(run.Fight);
                Assert.Equal(5, run.Role[Prop.strength]);
                Assert.Equal(50000, run.Role[Prop.silverCoin]);
                Assert.Equal(0, run.Role.Corteges[0][Hero.curExp]);
                Assert.False(run.Role.Tollgates[1011].IsPassed);
                Assert.Equal(0, run.Role.Tollgates[1011].FightCount);
            }
        }

        // A hero as the server's fight_data lays it out (FightHandle.ConvertToHeraData's keys).
        static Dictionary<string, object> Fighter(long id, int typeId, int order, long hp, int attack, int normalSkill, int awakeSkill = 0, int[] sp = null)
        {
            sp = sp ?? new int[3];
            Dictionary<string, object> h = new Dictionary<string, object>
            {
                { "id", id.ToString() }, { "type_id", typeId.ToString() }, { "level", "5" }, { "equip_order", order.ToString() },
                { "max_hp", hp.ToString() }, { "cur_hp", hp.ToString() }, { "physical_attack", attack.ToString() }, { "magic_attack", "0" },
                { "physical_defence", "10" }, { "magic_defence", "10" }, { "move_speed", "60" }, { "attack_speed", "50" },
                { "damage_scope", "150" }, { "cycle_skill_order", "1" }, { "normal_skill_id", normalSkill.ToString() },
                { "awake_skill_id", awakeSkill.ToString() }, { "awake_skill_level", "1" },
                { "big_attack_skill_id", sp[0].ToString() }, { "big_defence_skill_id", sp[1].ToString() }, { "big_all_skill_id", sp[2].ToString() },
                { "big_attack_skill_level", "1" }, { "big_defence_skill_level", "1" }, { "big_all_skill_level", "1" },
                { "auto_reply", "20" }, { "attack_reply", "50" }, { "cur_energy", "0" }, { "open_talent", "" },
            };
            foreach (string k in new[] { "absolute_damage", "absolute_defence", "veracity", "duck", "veracity_rate", "duck_rate", "erupt_value",
                "against_erupt_value", "erupt_rate", "against_erupt_rate", "erupt_damage", "erupt_tenacity", "cure_effect", "cure_effect_rate",
                "talent_skill_id", "talent_skill_level", "talisman_absolute_damage_rate", "talisman_absolute_defence_rate",
                "big_attack_plus_skill_level", "big_defence_plus_skill_level", "big_all_plus_skill_level", "pvp_auto_skill_id",
                "pvp_auto_skill_level", "pvp_auto_skill_type" })
                h[k] = "0";
            return h;
        }

        static Dictionary<string, object> Keyed(params Dictionary<string, object>[] items)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i < items.Length; i++)
                d[(i + 1).ToString()] = items[i];
            return d;
        }

        static Dictionary<string, object> FightData(int seed, params Dictionary<string, object>[][] sides)
        {
            Dictionary<string, object> series = new Dictionary<string, object>();
            for (int i = 1; i < sides.Length; i++)
                series[i.ToString()] = new Dictionary<string, object> { { "defense_lineup_data", Keyed(sides[i]) } };
            return new Dictionary<string, object>
            {
                { "fight_id", "7" }, { "fight_type", "1" }, { "fight_seed", seed.ToString() },
                { "attack_lineup", Keyed(sides[0]) }, { "defense_series", series },
            };
        }

        static void ReadConfigFromResources()
        {
            UnityEngine.Player.ResourcesRoot = System.IO.Path.Combine(GameRun.Repo, "Resources");
            if (ResourceManager._sVersionControllIndex == null)
                ResourceManager._sVersionControllIndex = new VersionControllIndex { FileMD5Map = new Dictionary<string, string>() };
            FightConfigHelper.ClearAllConfig();
        }
    }
}
