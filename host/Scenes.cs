// The scenes the game loads, as the Unity scene files held them: root objects, tags and components.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

static class Scenes
{
    // MainCity's buildings and their titles, found by path under City (MainView.Start).
    static readonly string[] city =
    {
        "zhucheng_bingying/bingying", "zhucheng_bingying/spriteTitle/spriteTitle",
        "zhucheng_jianzu 1/zhucheng_richanghuodong/richanghuodong", "zhucheng_jianzu 1/zhucheng_richanghuodong/spriteTitle/spriteTitle",
        "shangcheng/shangcheng", "shangcheng/shangcheng/spriteTitle/spriteTitle", "jiuguan/jiuguan", "jiuguan/spriteTitle/spriteTitle",
        "jiuguan/spriteTitle/spriteTitle/ChouJiangTip/3DText",
        "zhucheng_chengmen/chengmen/chengmen", "pijingzhanji/pijingzhanji", "pijingzhanji/spriteTitle/spriteTitle",
        "zhucheng_diaoxiang/zhuchengdiaoxiang", "zhucheng_diaoxiang/spriteTitle/spriteTitle",
    };

    static List<GameObject> made;
    // The build's platform (PlatformType; --platform N).
    public static int Platform = (int)PlatformType.Test;

    // Player.SceneLoader: builds the scene's objects inactive, then wakes them in order, as a scene load does.
    public static void Load(string scene)
    {
        made = new List<GameObject>();
        Debug.Log("host: load scene " + scene);
        switch (scene)
        {
            case "boot":
                Obj("GameSetting", null, typeof(GameSetting), typeof(ErrorCollect));
                // The build's platform on the scene object (default Test: the game's own login screen, no SDK); it lives for the
                // whole run, as the platform flag the SDK reports to VersionController.Instance must.
                GameObject version = Obj("VersionController", null, typeof(VersionController));
                version.GetComponent<VersionController>().PlatformNO = Platform;
                Object.DontDestroyOnLoad(version);
                GameObject boot = Obj("VersionManager", null);
                GameObject ui = UiRoot(boot.transform);
                ui.SetActive(false);
                VersionManager vm = boot.AddComponent<VersionManager>();
                vm.camera = ui.transform.Find("Camera").GetComponent<Camera>();
                vm.loadingTip = Child(ui, "LoadingTip").AddComponent<dfLabel>();
                vm.LoadBar = Child(ui, "LoadBar").AddComponent<dfSprite>();
                break;
            case "Loading":
                Obj("LoadManager", null, typeof(LoadManager));
                break;
            case "Login":
                UiRoot(null);
                Object.DontDestroyOnLoad(Obj("GameController", "GameController", typeof(GameController), typeof(GameData), typeof(Tutorial), typeof(HashIDs)));
                Obj("LoginManager", null, typeof(LoginManager));
                ReportPlatform();
                break;
            case "FirstScene":
                UiRoot(null);
                MainCamera();
                Battlefield();
                Obj("SelectRole", "SelectRole");
                Obj("FirstScene", "FirstScene", typeof(FirstSceneProxy));
                break;
            case "MainCity":
                UiRoot(null);
                MainCamera();
                // The camera the tutorial's intro animates, and the titles it hides while that plays.
                Obj("MainCityCamera", "MainCityCamera", typeof(Camera), typeof(Animator));
                // The sphere the city turns on, which the hero-rank step's animation turns to the statue.
                Obj("MainCitySphere", "MainCitySphere", typeof(Animator));
                GameObject main = Obj("MainManager", null, typeof(MainManager));
                Child(main, "City").tag = "City";
                foreach (string title in new[] { "ShangDianTitle", "HeroTitle", "RiChangTitle", "ShiLianTitle", "QiuXianTitle" })
                    Child(main, "City/" + title).tag = "hideDuringAnimation";
                // Buildings and titles are meshes (MainView reads their materials), the recruit tip a 3D text; buildings take taps.
                foreach (string path in city)
                {
                    GameObject o = Child(main, "City/" + path);
                    o.AddComponent<MeshRenderer>();
                    if (path.EndsWith("3DText")) o.AddComponent<TextMesh>();
                    else if (!path.Contains("spriteTitle")) o.AddComponent<BoxCollider>();
                }
                break;
            case "juntuan":
                // The family's hall: its buildings (FamilyHomeUI.buildingList) take taps, titles carry the tips.
                UiRoot(null);
                MainCamera();
                Obj("FamilyScene", null, typeof(FamilyScene));
                GameObject family = Obj("Family", "Family");
                Child(family, "Camera").AddComponent<Camera>();
                foreach (string path in new[] { "shangcheng", "FuBen_Building/fuben-piao/fuben", "MoBai_Building/mobai", "dating", "4006/Model/body", "PVP_Billboard/pvp-piao/pvp" })
                    Child(family, path).AddComponent<MeshRenderer>();
                foreach (string title in new[] { "FamilyTitle_0", "FamilyTitle_1", "FamilyTitle_3" })
                    Child(family, title);
                break;
            default:
                // A fight scene (qiuling, changcheng, ... or a tollgate's sceneName).
                UiRoot(null);
                MainCamera();
                Battlefield();
                Obj("FightController", "FightController", typeof(FightProcessProxy));
                break;
        }
        foreach (GameObject g in made) g.SetActive(true);
    }

    // The device's native side reports the build's platform once its SDK is up (a message to ThirdParty.onGetFlag).
    static bool platformReported;
    static void ReportPlatform()
    {
        GameObject tp = GameObject.Find("ThirdParty");
        if (platformReported || tp == null) return;
        platformReported = true;
        typeof(ThirdPartyAPI).GetMethod("onGetFlag", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(tp.GetComponent<ThirdPartyAPI>(), new object[] { VersionController.Instance.PlatformNO.ToString() });
    }

    static GameObject Obj(string name, string tag, params Type[] components)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        if (tag != null) g.tag = tag;
        foreach (Type c in components) g.AddComponent(c);
        made.Add(g);
        return g;
    }

    // Makes (or walks) a path of plain children under g.
    static GameObject Child(GameObject g, string path)
    {
        Transform t = g.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = null;
            for (int i = 0; i < t.childCount && next == null; i++) if (t.GetChild(i).name == part) next = t.GetChild(i);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.parent = t;
            }
            t = next;
        }
        return t.gameObject;
    }

    // The df GUI root every screen is added to, with its camera.
    static GameObject UiRoot(Transform parent)
    {
        GameObject ui = parent == null ? Obj("UI Root", null) : Child(parent.gameObject, "UI Root");
        ui.AddComponent<dfGUIManager>();
        ui.AddComponent<dfLanguageManager>();
        Child(ui, "Camera").AddComponent<Camera>();
        return ui;
    }

    static void MainCamera() { Obj("Main Camera", "MainCamera").AddComponent<Camera>(); }

    static void Battlefield() { Child(Obj("Battlefield", "Battlefield"), "CameraCarrier"); }

    // The visible controls under every root object, as "root/path <type> "text" [state]".
    public static List<string> Shown()
    {
        List<string> lines = new List<string>();
        foreach (GameObject root in Player.RootObjects())
            foreach (string l in dfGUIManager.ListVisibleControls(root)) lines.Add(root.name + "/" + l);
        return lines;
    }

    // A control by path ("Login(Clone)/LoginButton", from any object down) or by name; visible ones first.
    // nth > 0: the nth visible control of that name or path (a list's rows share one name).
    public static dfControl FindControl(string target, int nth = 0)
    {
        if (target.Contains("/") && nth == 0)
        {
            GameObject g = GameObject.Find(target);
            return g == null ? null : g.GetComponent<dfControl>();
        }
        List<dfControl> found = new List<dfControl>();
        foreach (GameObject root in Player.RootObjects()) Collect(root.transform, target.Substring(target.LastIndexOf('/') + 1), found);
        // A path's nth: the nth visible control whose own path ends with it.
        found.RemoveAll(c => !("/" + Path(c.transform)).EndsWith("/" + target));
        if (nth > 0)
        {
            found.RemoveAll(c => !c.IsVisibleInHierarchy);
            return nth <= found.Count ? found[nth - 1] : null;
        }
        dfControl any = found.Count > 0 ? found[0] : null;
        foreach (dfControl c in found) if (c.IsVisibleInHierarchy) return c;
        return any;
    }

    // A touch where the newest camera that shows the object's box collider (its ray hits that collider first) shows it,
    // raised on the newest GUI's first shown control (if any), as the GUI hands a touch on no control to the screen under it,
    // and as the touch Input reports (screens that cast their own rays).
    public static bool Tap(GameObject model)
    {
        BoxCollider box = model.GetComponents<BoxCollider>().Length > 0 ? model.GetComponents<BoxCollider>()[0] : null;
        dfControl panel = null;
        foreach (dfGUIManager m in dfGUIManager.ActiveManagers)
            foreach (dfControl c in m.GetComponentsInChildren<dfControl>(false))
                if (c.Parent == null && c.IsVisibleInHierarchy) { panel = c; break; }
        GameObject[] roots = Player.RootObjects();
        for (int i = roots.Length - 1; box != null && i >= 0; i--)
            foreach (Camera cam in roots[i].GetComponentsInChildren<Camera>(false))
            {
                Vector3 p = cam.WorldToScreenPoint(box.transform.TransformPoint(box.center));
                RaycastHit hit;
                if (!cam.enabled || p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height
                    || !Physics.Raycast(cam.ScreenPointToRay(p), out hit) || hit.transform != model.transform) continue;
                if (panel != null)
                {
                    dfMouseEventArgs args = new dfMouseEventArgs(panel) { Position = new Vector2(p.x, p.y) };
                    panel.RaiseMouseDown(args);
                    panel.RaiseMouseUp(args);
                    panel.RaiseClick(args);
                }
                Input.Tap(new Vector2(p.x, p.y));
                return true;
            }
        return false;
    }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

    static void Collect(Transform t, string name, List<dfControl> found)
    {
        if (!t.gameObject.activeInHierarchy) return;
        dfControl c = t.name == name ? t.GetComponent<dfControl>() : null;
        if (c != null) found.Add(c);
        for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), name, found);
    }
}
