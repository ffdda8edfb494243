// Stands in for Unity's engine (UnityEngine): Application, Resources, PlayerPrefs, Screen, Input and SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback logCallback;

        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

        public static string dataPath { get { return Path.Combine(Player.DataRoot, "Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                string p = Path.Combine(Player.DataRoot, "Persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// isPlaying is always true in this stub, unlike Unity, where it is false in the editor
        /// outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// This always reports a local-network connection, unlike Unity, which reports the device's
        /// actual reachability, including NotReachable when offline.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        /// <summary>
        /// This only ever gives a desktop player value, unlike Unity, which gives editor values
        /// such as WindowsEditor when running in the editor.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static void LoadLevel(string name) { Player.RequestLevel(name, null); }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            Player.RequestLevel(levelName, op);
            return op;
        }
        public static void Quit() { Player.QuitRequested = true; }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    // Text files under Player.ResourcesRoot load as TextAssets, <path>.prefab as a GameObject tree; any other path is missing art
    // and loads as a blank placeholder.
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// A path with no matching file gives a blank placeholder GameObject in this stub, unlike
        /// Unity, which returns null for a missing resource.
        /// </summary>
        public static Object Load(string path)
        {
            Object o;
            if (cache.TryGetValue(path, out o) && o != null) return o;
            o = LoadText(path);
            string prefab = Path.Combine(Player.ResourcesRoot, path + ".prefab");
            if (o == null && File.Exists(prefab)) o = LoadPrefab(prefab);
            if (o == null) o = Placeholder(path);
            cache[path] = o;
            return o;
        }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(Player.ResourcesRoot, path + ext);
                if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
            }
            return null;
        }

        // A prefab in plain text: one object a line, "name: Component Component #tag @x,y,z (local position) layer=N", children indented under their parent.
        static GameObject LoadPrefab(string file)
        {
            List<KeyValuePair<int, GameObject>> open = new List<KeyValuePair<int, GameObject>>();
            List<KeyValuePair<GameObject, string>> links = new List<KeyValuePair<GameObject, string>>();
            GameObject root = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string item = line.Trim();
                if (item.Length == 0 || item.StartsWith("#")) continue;
                int depth = line.Length - line.TrimStart().Length, colon = item.IndexOf(':');
                GameObject g = new GameObject((colon < 0 ? item : item.Substring(0, colon)).Trim(), false);
                while (open.Count > 0 && open[open.Count - 1].Key >= depth) open.RemoveAt(open.Count - 1);
                if (open.Count > 0) g.tr.SetParent(open[open.Count - 1].Value.tr, false);
                else if (root == null) root = g;
                if (colon >= 0)
                    foreach (string type in item.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        if (type.StartsWith("#")) g.tag = type.Substring(1);
                        else if (type.StartsWith("@")) g.tr.localPosition = ParseVector(type.Substring(1));
                        else if (type.StartsWith("layer=")) g.layer = int.Parse(type.Substring(6));
                        else if (type.Contains("=")) links.Add(new KeyValuePair<GameObject, string>(g, type));
                        else if (g.AddComponent(type) == null) Debug.LogError(file + ": no component " + type);
                open.Add(new KeyValuePair<int, GameObject>(depth, g));
            }
            // "field=Child": a component's field or property (a serialized reference) set to the component of its type on the
            // named child, else on the named ancestor or at a path under it ("TabPages=RootPanel/RightPanel"); "Width=600",
            // "IsVisible=false", "TweenName=a": a component's number, flag or string property set to the value (a control saved
            // hidden: IsVisible=false).
            foreach (KeyValuePair<GameObject, string> link in links)
            {
                string[] parts = link.Value.Split('=');
                foreach (Component c in link.Key.GetComponents<Component>())
                {
                    System.Reflection.FieldInfo f = c.GetType().GetField(parts[0]);
                    System.Reflection.PropertyInfo p = c.GetType().GetProperty(parts[0]);
                    Transform child = link.Key.transform.Find(parts[1]);
                    for (Transform up = link.Key.transform; child == null && up != null; up = up.parent)
                        if (up.name == parts[1]) child = up;
                        else if (parts[1].StartsWith(up.name + "/")) child = up.Find(parts[1].Substring(up.name.Length + 1));
                    if (f != null && child != null) f.SetValue(c, child.gameObject.GetComponent(f.FieldType));
                    else if (p != null && child != null && typeof(Component).IsAssignableFrom(p.PropertyType))
                        p.SetValue(c, child.gameObject.GetComponent(p.PropertyType));
                    else if (p != null && (p.PropertyType == typeof(float) || p.PropertyType == typeof(bool) || p.PropertyType == typeof(string)))
                        p.SetValue(c, Convert.ChangeType(parts[1], p.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return root;
        }

        static Vector3 ParseVector(string xyz)
        {
            float[] v = Array.ConvertAll(xyz.Split(','), n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture));
            return new Vector3(v[0], v[1], v[2]);
        }

        internal static GameObject Placeholder(string path)
        {
            GameObject g = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            g.placeholder = true;
            return g;
        }

        /// <summary>
        /// Only sprites listed in a .sprites file and text files load here, and any other type
        /// gives an empty array, unlike Unity, which loads every asset of the requested type at the
        /// path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            // A sliced texture's sprites, named one a line in <path>.sprites (the slicing its .meta holds); the art stays blank.
            string sheet = Path.Combine(Player.ResourcesRoot, path + ".sprites");
            if (typeof(T) == typeof(Sprite) && File.Exists(sheet))
            {
                foreach (string line in File.ReadAllLines(sheet))
                    if (line.Trim().Length > 0) list.Add((T)(Object)new Sprite { name = line.Trim() });
                return list.ToArray();
            }
            string dir = Path.Combine(Player.ResourcesRoot, path);
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return list.ToArray();
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
                if (Array.IndexOf(textExtensions, Path.GetExtension(f)) >= 0)
                    list.Add((T)Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)));
            return list.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(cache))
                if (ReferenceEquals(p.Value, assetToUnload)) cache.Remove(p.Key);
        }

        /// <summary>
        /// This returns an already finished operation and unloads nothing, unlike Unity, which
        /// frees unreferenced assets in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get { using (StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd(); }
        }
        public override string ToString() { return text; }
    }

    // Kept in persistentDataPath/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || f != file)
                {
                    file = f;
                    values = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value) { Values[key] = value; Save(); }
        static string Get(string key, char kind)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static int GetInt(string key) { string v = Get(key, 'i'); return v == null ? 0 : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) { string v = Get(key, 'f'); return v == null ? 0f : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return Get(key, 's') ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void Save()
        {
            Dictionary<string, string> v = Values;
            File.WriteAllText(file, JsonSerializer.Serialize(v));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 in this stub, unlike Unity, which reports the actual
        /// screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class Input
    {
        /// <summary>
        /// Mouse input does nothing here: the position is always zero and GetMouseButtonDown is
        /// false for any button, unlike Unity, which reads the real mouse.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        static Touch[] tap = new Touch[0];
        static int tapFrame = -1;
        public static Touch[] touches { get { return Time.frameCount == tapFrame ? tap : new Touch[0]; } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
        static KeyCode pressed;
        static int pressedFrame = -1;
        // Host hook: the key is down during the next frame only.
        public static void PressKey(KeyCode key) { pressed = key; pressedFrame = Time.frameCount + 1; }
        public static bool GetKeyDown(KeyCode key) { return key == pressed && Time.frameCount == pressedFrame; }
        // Host hook: a finger lifts at the screen point during the next frame only.
        public static void Tap(Vector2 position) { tap = new[] { new Touch { position = position, phase = TouchPhase.Ended } }; tapFrame = Time.frameCount + 1; }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public float deltaTime { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum DeviceOrientation { Unknown = 0 }

    public class TouchScreenKeyboard
    {
        /// <summary>
        /// This is always false, unlike Unity, where it shows whether the on-screen keyboard is
        /// open.
        /// </summary>
        public static bool visible { get { return false; } }
    }

    public enum TouchScreenKeyboardType { NumberPad = 4, NamePhonePad = 6 }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values in this stub, unlike Unity, which reports the running device's
        /// model, name, identifier, type, operating system and memory.
        /// </summary>
        public static string deviceModel { get { return "StandIn"; } }
        public static string deviceName { get { return "StandIn"; } }
        public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return "StandIn OS"; } }
        public static int systemMemorySize { get { return 2048; } }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Desktop = 3 }

    public static class Profiler
    {
        public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
    }
}
