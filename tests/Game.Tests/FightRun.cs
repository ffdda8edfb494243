extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NordeRen.UI.Tollgate;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Stand = server::GameServer;

namespace Game.Tests
{
    // The program as the host runs it, in this process: the Unity stand-in's player loop with the scenes a tollgate fight
    // goes through (Login's GameController, Loading, MainCity, the fight scene, as host/Scenes.cs builds them), the game's
    // own login and network layer against the server stand-in on 127.0.0.1 (FIGHTRUN_LOG=FILE keeps the game's log), for the
    // fight rules tests; Attack plays the tollgate screen's part as TollgateUIHandle.FightClickEventHandler and FightEndCallBack do.
    sealed class FightRun : IDisposable
    {
        public readonly Stand.Server Server;
        // One data folder for the process: the game keeps its paths in statics (PathHelper) from the first run.
        static readonly string data = GameRun.TempPath("fight");
        readonly StringWriter log = new StringWriter();
        // The game's and the server's threads write the log through it (it locks itself); the log is read under that lock.
        readonly TextWriter writer;
        readonly TextWriter console = Console.Out, errors = Console.Error;
        List<GameObject> made;

        public FightRun(Action<Stand.Role> setup)
        {
            string state = Path.Combine(data, "state.json");
            Directory.CreateDirectory(data);
            Stand.Players players = GameRun.ReturningPlayer(state, "fighter", "secret1", "Fighter", level: 5);
            Stand.Role role = players.Accounts["fighter"].Role;
            // Past the extra tutorials too (Tutorial's extras 1-12, the first defeat's among them).
            for (int i = 1; i <= 12; i++)
                role.Activities.Add(i);
            // The three specials of the role's own hero, at level 1.
            int[] specials = { 41101, 41102, 41303 };
            for (int i = 0; i < 3; i++)
            {
                role.Corteges[0][server::cortegePropertyDef.bigAttackSkillId + 2 * i] = specials[i];
                role.Corteges[0][server::cortegePropertyDef.bigAttackSkillLevel + 2 * i] = 1;
            }
            setup(role);
            players.Save(state);
            Server = new Stand.Server(state);
            Server.Start(0);

            writer = TextWriter.Synchronized(log);
            Console.SetOut(writer);
            Console.SetError(writer);
            Player.DataRoot = data;
            Player.ResourcesRoot = Path.Combine(GameRun.Repo, "Resources");
            Player.SceneLoader = Load;
            Directory.CreateDirectory(Application.persistentDataPath);
            ResourceManager._sVersionControllIndex = new VersionControllIndex { FileMD5Map = new Dictionary<string, string>() };
            InitGameProxy.InitGameProxyImpl();
            CsvConfigManager.ClearAllConfig();
            JSONConfigManager.ClearConfigCache();
            GameData.ClearData();
            Load("Login");
            // What the login screen does with the server picked: LoginSetting.init, then LoginAction.LoginGame (an internal class).
            LoginSetting.init();
            LoginAction("LoginGame", new LoginData
            {
                UserName = "fighter", PassWordMD5 = CommonUtil.StringToMD5("secret1"), LoginAction = LoginData.LoginType.AccountLogin,
                LoginServer = new ServerInfo { ID = 1, Name = "127.0.0.1", IP = "127.0.0.1", Port = Server.Port, Notice = new ServerNoticeInfo() },
            });
            try
            {
                Until(() => Application.loadedLevelName == "MainCity" && GameData.roleCortege != null);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            LoginAction("UnRegistLoginAction");
            Network.Disconnect();
            Network.ResetLoginStatus();
            Server.Stop();
            foreach (GameObject g in Player.RootObjects())
                Object.Destroy(g);
            Player.RunFrame(1f / 30);
            Console.SetOut(console);
            Console.SetError(errors);
            if (Environment.GetEnvironmentVariable("FIGHTRUN_LOG") != null) File.AppendAllText(Environment.GetEnvironmentVariable("FIGHTRUN_LOG"), Log);
            Directory.Delete(data, true);
        }

        static void LoginAction(string method, params object[] args)
        {
            typeof(GameData).Assembly.GetType("LoginAction").GetMethod(method).Invoke(null, args);
        }

        public Stand.Role Role
        {
            get { return Server.Players.Get("fighter").Role; }
        }

        public string Log
        {
            get { lock (writer) return log.ToString(); }
        }

        // Frames at the game's 30 per second until done (at most a minute of game time).
        public void Until(Func<bool> done, int frames = 1800)
        {
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < frames, "not reached in " + frames + " frames:\n" + Tail());
                Player.RunFrame(1f / 30);
                Thread.Sleep(i % 10 == 0 ? 1 : 0);
            }
        }

        string Tail()
        {
            string l = Log;
            return l.Length > 4000 ? l.Substring(l.Length - 4000) : l;
        }

        // TollgateUIHandle.FightClickEventHandler: the statics the fight reads, the attack request, the end callback.
        public void Attack(int map, int tollgate)
        {
            TollgateUIHandle.currentTollgateTag = new TollgateTag(LevelControlType.MainLevel, map, 0);
            TollgateUIHandle.requestTollgateID = tollgate;
            Network.SendCommonMsg(eMsgEventID.MSGEVENT_TOLLGATE, new Dictionary<string, object> { { "tollgate_id", tollgate } });
            FightHandle.endCallback = (result, fightID, totalDamage, skillSeries, controller) =>
                Network.SendCommonMsg(eMsgEventID.MSGEVENT_BATTLE, new Dictionary<string, object>
                {
                    { "tollgate_id", tollgate }, { "fight_id", fightID }, { "skill_series", skillSeries }, { "is_win", result == 1 },
                });
        }

        // A control by name (under parent, when given), visible ones first, as the host's click finds it.
        public dfControl Control(string name, string parent = null)
        {
            dfControl any = null;
            foreach (GameObject root in Player.RootObjects())
                foreach (dfControl c in root.GetComponentsInChildren<dfControl>(true))
                    if (c.name == name && (parent == null || c.transform.parent.name == parent) && c.gameObject.activeInHierarchy)
                    {
                        if (c.IsVisibleInHierarchy)
                            return c;
                        any = any ?? c;
                    }
            return any;
        }

        public bool Shows(string name, string parent = null)
        {
            dfControl c = Control(name, parent);
            return c != null && c.IsVisibleInHierarchy;
        }

        // A visible label showing text (a tip, a hint).
        public bool ShowsText(string text)
        {
            foreach (GameObject root in Player.RootObjects())
                foreach (dfLabel l in root.GetComponentsInChildren<dfLabel>(false))
                    if (l.Text == text && l.IsVisibleInHierarchy)
                        return true;
            return false;
        }

        public string Text(string name, string parent = null)
        {
            dfControl c = Control(name, parent);
            return c is dfLabel ? ((dfLabel)c).Text : null;
        }

        public void Click(string name, string parent = null)
        {
            dfControl c = Control(name, parent);
            Assert.True(c != null && c.SimulateClick(), name + " can't be clicked");
        }

        public FightProcess Fight
        {
            get
            {
                GameObject g = GameObject.FindWithTag("FightController");
                return g == null ? null : g.GetComponent<FightProcess>();
            }
        }

        // host/Scenes.cs's scenes for the ones a tollgate fight passes; MainCity without its main UI (another area's screens).
        void Load(string scene)
        {
            made = new List<GameObject>();
            switch (scene)
            {
                case "Loading":
                    Obj("LoadManager", null, typeof(LoadManager));
                    break;
                case "Login":
                    // The boot scene's GameSetting (lives on), then the login scene's GameController.
                    Obj("GameSetting", null, typeof(GameSetting));
                    UiRoot();
                    Object.DontDestroyOnLoad(Obj("GameController", "GameController", typeof(GameController), typeof(GameData), typeof(Tutorial), typeof(HashIDs)));
                    break;
                case "MainCity":
                    UiRoot();
                    Obj("Main Camera", "MainCamera", typeof(Camera));
                    break;
                default:
                    UiRoot();
                    Obj("Main Camera", "MainCamera", typeof(Camera));
                    new GameObject("CameraCarrier").transform.parent = Obj("Battlefield", "Battlefield").transform;
                    Obj("FightController", "FightController", typeof(FightProcessProxy));
                    break;
            }
            foreach (GameObject g in made)
                g.SetActive(true);
        }

        GameObject Obj(string name, string tag, params Type[] components)
        {
            GameObject g = new GameObject(name);
            g.SetActive(false);
            if (tag != null)
                g.tag = tag;
            foreach (Type c in components)
                g.AddComponent(c);
            made.Add(g);
            return g;
        }

        void UiRoot()
        {
            GameObject ui = Obj("UI Root", null, typeof(dfGUIManager));
            new GameObject("Camera").AddComponent<Camera>().transform.parent = ui.transform;
        }
    }
}
