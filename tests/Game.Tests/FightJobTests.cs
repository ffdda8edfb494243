extern alias server;

using System;
using System.Collections.Generic;
using System.Linq;
using NordeRen.Scripts.FightHandler;
using Xunit;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;
using Stand = server::GameServer;

namespace Game.Tests
{
    // From the program's start: boot, log in, the city gate, a tollgate, its fight from the server stand-in's
    // fight data played on the fight screen, its result screens and the offline check; the rules need the program in this
    // process (FightRun).
    [Collection("FightStatics")]
    public class FightJobTests : PlayerRun
    {
        public FightJobTests() : base("fighter")
        {
        }

        // A returning player at this level and VIP level, its hero with the three specials at level 1, changed by setup.
        void Player(int level, int vip, Action<Stand.Role> setup = null)
        {
            Stand.Players players = GameRun.ReturningPlayer(state, "fighter", "pw1234", "Fighter", level);
            Stand.Role role = players.Accounts["fighter"].Role;
            role[Prop.vipLevel] = vip;
            int[] specials = { 41101, 41102, 41303 };
            for (int i = 0; i < 3; i++)
            {
                role.Corteges[0][Hero.bigAttackSkillId + 2 * i] = specials[i];
                role.Corteges[0][Hero.bigAttackSkillLevel + 2 * i] = 1;
            }
            if (setup != null) setup(role);
            players.Save(state);
        }

        // Boot, log in, the city gate (on map 1 when another map is open), a tollgate (the nth of map 1) and its Fight button.
        string[] Fight(int nth, string script, bool otherMap = false)
        {
            return Shown(Play("click chengmen/chengmen\nwait 1s\n" + (otherMap ? "click \"MainLevel(Clone)\" 1\nwait 1\n" : "") + "click \"SubLevel(Clone)\" " + nth + "\nwait 2\nclick Fight\nwait 5s\n" + script));
        }

        // A tollgate fight played on the fight screen: auto on, triple speed, the first special tapped now and then (a tap
        // without the power for it is dropped); auto goes on to the second wave without a tap, and at triple speed the fight is won
        // in the half minute given (it takes a minute and a half at double); its result reaches the server with the special's use.
        [Fact]
        public void PlayAFightWithSkillsAutoAndSpeed()
        {
            Player(20, 2);

            string[] shown = Fight(1, "click AutoFight\nclick SpeedSprite\nclick SpeedSprite\n" + string.Concat(Enumerable.Repeat("wait 3s\nclick \"SkillBtn1/Sprite\"\n", 6)) +
                "wait 10s\nshow\nlog");

            Assert.Contains("dengji_box/exp_add <dfLabel> \"+60\"", shown[1]);
            Assert.Matches("\n0/[0/]*\\|\\d+/", shown[1]);
            Assert.Contains("call fightend callback: Win", shown[1]);
            Stand.Role role = Saved();
            Assert.Equal(1, role.Tollgates[1011].FightCount);
            Assert.True(role.Tollgates[1011].IsPassed);
            Assert.Equal(0, role.FightId);
        }

        // A win's rewards and level-up: exp, silver and level on the end screen, then the level-up screen, then back to
        // the tollgates. A lost fight (map 2's boss, at triple speed) shows the loss screen's advice and its tap caption, and gives
        // nothing.
        [Fact]
        public void AWinLevelsUpAndALossAdvises()
        {
            Player(5, 2, r =>
            {
                r.Corteges[0][Hero.curExp] = 450;
                r.Tollgates[1021] = new Stand.TollgateState { MapId = 1, IsPassed = true, FightCount = 1 };
                r.Maps[2] = new Stand.MapState();
                r.Tollgates[2012] = new Stand.TollgateState { MapId = 2 };
            });

            string[] shown = Fight(1, "click Skip\nwait 3s\nshow\nclick continue_panel\nwait 3s\nshow\nclick ContinuePanel\nwait 3s\nshow\n" +
                "click \"MainLevel(Clone)\" 2\nwait 1\nclick \"SubLevel(Clone)\" 2\nwait 2\nclick Fight\nwait 4s\nclick SpeedSprite\nclick SpeedSprite\nwait 16s\nshow\n" +
                "click \"Sliced Sprite 1/continue_panel\"\nwait 3s\nshow", true);

            Assert.Contains("dengji_box/exp_add <dfLabel> \"+60\"", shown[1]);
            Assert.Contains("dengji_box/lv_value <dfLabel> \"5\"", shown[1]);
            Assert.Contains("Reward/Reward_value <dfLabel> \"+200\"", shown[1]);
            Assert.Contains("player_level/Left_lv_value <dfLabel> \"5\"", shown[2]);
            Assert.Contains("player_level/Right_lv_value <dfLabel> \"6\"", shown[2]);
            Assert.Contains("SubLevel(Clone)/Labels/TollgateName <dfLabel> \"Village Gate\"", shown[3]);
            Assert.Contains("FightEndFail(Clone)/Sliced Sprite 1/advice_tip_1 <dfLabel> \"Recruit\"", shown[4]);
            Assert.Contains("advice_content_1 <dfLabel> \"A stronger hero may join you.\"", shown[4]);
            Assert.Contains("FightEndFail(Clone)/click_to_continue <dfLabel> \"" + Str("click_to_continue") + "\"", shown[4]);
            Assert.DoesNotContain("advice_tip_1", shown[5]);
            Stand.Role role = Saved();
            Assert.Equal(6, role[Prop.Level]);
            Assert.Equal(10, role.Corteges[0][Hero.curExp]);
            Assert.Equal(600, role.Corteges[0][Hero.nextExp]);
            Assert.Equal(50200, role[Prop.silverCoin]);
            Assert.InRange(role[Prop.strength], 54, 55); // and a refill point, if the server clock passed a 360 s boundary
            Assert.False(role.Tollgates[2012].IsPassed);
            Assert.Equal(0, role.Tollgates[2012].FightCount);
        }

        // Skipping a tollgate not yet passed calculates the fight offline (FightProcess.QuickFight) to its end: the
        // result and damage the offline run gives are what the end screen and the server get.
        [Fact]
        public void SkipChecksTheFightOffline()
        {
            Player(20, 2, r =>
            {
                r.Tollgates[1011].IsPassed = true;
                r.Tollgates[1011].FightCount = 1;
                r.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
            });

            string[] shown = Fight(2, "show\nclick Skip\nwait 3s\nshow\nlog");

            Assert.Contains("RootPanel/Skip <dfButton>", shown[1]);
            Assert.Contains("dengji_box/exp_add <dfLabel> \"+120\"", shown[2]);
            Assert.Matches("all fight done: Win\\s+CallFightEnd\\s+[1-9]\\d*\\s", shown[2]);
            Assert.Contains("fight at tollgate 1021 won", shown[2]);
            Assert.True(Saved().Tollgates[1021].IsPassed);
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

        // The random scene of a fight with none of its own can be any of FightHandle.sceneDef, the last too.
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
        // level; the tollgate's waves, or its captain alone at the tollgate's level. The pause panel shows only from Pause to
        // Continue.
        [Fact]
        public void TheServersFightHasTheRolesHeroAndTheTollgatesWaves()
        {
            using (FightRun run = new FightRun(r => { }))
            {
                List<Dictionary<string, object>> received = new List<Dictionary<string, object>>();
                MsgHandler.MsgEventHandler keep = m => received.Add(m);
                MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);
                run.Attack(1, 1021);
                run.Until(() => received.Count == 1);
                run.Until(() => run.Fight != null && run.Fight.IsProcessOn);
                Assert.False(run.Shows("PausePanel"));
                run.Click("Pause");
                Assert.True(run.Shows("PausePanel"));
                run.Click("Continue", "PausePanel");
                Assert.False(run.Shows("PausePanel"));
                run.Click("Pause");
                run.Click("Giveup");
                run.Attack(2, 2012);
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
                r.Tollgates[1021] = new server::GameServer.TollgateState { MapId = 1, FightCount = 10 };
            }))
            {
                run.Attack(1, 1011);
                run.Until(() => run.ShowsText("Not enough strength."));
                run.Attack(1, 1021);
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

        // Replays: a fight as the server sent it, calculated offline (FightHandle.CalculateFightResult), gives the same result
        // every time, and its replay on the fight screen, watched to its end without a tap, deals the damage the offline run did.
        [Fact]
        public void AFightAsReceivedChecksTheSameOfflineAndItsReplayEndsTheSame()
        {
            using (FightRun run = new FightRun(r => r[Prop.vipLevel] = 2))
            {
                Dictionary<string, object> received = null;
                MsgHandler.MsgEventHandler keep = m => received = m;
                MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);
                run.Attack(1, 1021);
                run.Until(() => run.Fight != null && run.Fight.IsProcessOn);
                MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_FightData, keep);
                run.Click("Skip");
                run.Until(() => run.Shows("exp_add"));

                List<HeroData> mine = new List<HeroData>();
                List<List<HeroData>> waves = new List<List<HeroData>>();
                FightHandle.GetFightList(received, ref mine, ref waves, true);
                FightController offline = new FightController();
                Assert.Equal(FightResult.Win, FightHandle.CalculateFightResult(offline, mine, waves, FightHandle.fightSeed));
                int damage = 0;
                offline.AllMyList.ForEach(h => damage += h.DealDamage);
                Assert.Equal(FightResult.Win, FightHandle.CalculateFightResult(received));

                int shown = -1;
                FightProcess first = run.Fight;
                GameData.RecvFightData(received);
                FightHandle.endCallback = (result, id, total, series, c) => shown = result == (int)FightResult.Win ? total : -2;
                run.Until(() => run.Fight != null && run.Fight != first && run.Fight.IsProcessOn);
                if (((dfButton)run.Control("AutoFight")).BackgroundSprite == "auto_fight3")
                    run.Click("AutoFight");
                run.Until(() => run.Text("Label", "FightRound") == "1/2" && run.Fight.CurrentFightScene.GoNext.activeSelf, 3600);
                run.Click("RootPanel");
                run.Until(() => shown != -1, 3600);
                Assert.Equal(damage, shown);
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
