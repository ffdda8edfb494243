// Stands in for Unity's engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour and the Transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objName = "";
        internal bool destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objName; }
            set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else objName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null) return (object)y == null || y.destroyed;
            if ((object)y == null) return x.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return exists != null; }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal virtual Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

        public static void Destroy(Object obj) { Player.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { Player.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject;
            if (g == null && target is Component) g = ((Component)target).go;
            if (g != null) g.Root().keep = true;
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject g in Player.LiveObjects())
            {
                if (type.IsInstanceOfType(g)) return g;
                foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly Transform tr;
        internal bool selfActive = true, live, rooted, keep, placeholder;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            if (inScene) { Player.AddRoot(this); Player.Refresh(this); }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (tr.par == null || tr.par.go.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Player.Refresh(this);
        }

        internal GameObject Root()
        {
            Transform t = tr;
            while (t.par != null) t = t.par;
            return t.go;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(Player.FindType(className)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: can't add " + componentType);
                return null;
            }
            if (componentType == typeof(Transform)) return tr;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.type != null && Find(req.type) == null) AddComponent(req.type);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            comps.Add(c);
            if (live) Player.Wake(c);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Inside a placeholder (missing art) a missing component is added blank, as a saved one loads: public arrays empty.
        public Component GetComponent(Type type)
        {
            Component c = Find(type);
            // Outside a placeholder a missing component gives null, as in Unity. Adding one on
            // lookup, as done below, is something Unity's GetComponent never does.
            if (c == null && placeholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                c = AddComponent(type);
                foreach (System.Reflection.FieldInfo f in type.GetFields())
                    if (f.FieldType.IsArray && f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
            return c;
        }
        public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in comps) if (c is T) list.Add((T)c);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list) where T : Component
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.comps) if (c is T) list.Add((T)c);
            foreach (Transform k in g.tr.kids) Collect(k.go, includeInactive, list);
        }

        public static GameObject Find(string name) { return Player.FindObject(name); }
        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined just matches nothing and gives null in this stub, unlike
            // Unity, which throws for an undefined tag.
            foreach (GameObject g in Player.LiveObjects()) if (g.tag == tag) return g;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            // An undefined tag gives an empty array here, where Unity throws.
            foreach (GameObject g in Player.LiveObjects()) if (g.tag == tag) list.Add(g);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.tr; } }
        public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
        public Camera camera { get { return go.GetComponent<Camera>(); } }
        public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
        public GUIText guiText { get { return go.GetComponent<GUIText>(); } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

        // Calls the named method on every MonoBehaviour of this GameObject, as Unity does.
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in go.comps.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (Player.Call(mb, methodName)) found = true;
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true, enableSent, started;
        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || go == null || !go.live || !awoken) return;
                if (value) Player.Wake(mb); else Player.Sleep(mb, false);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartNamed(methodName, Player.CallForResult(this, methodName)); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartNamed(methodName, Player.CallForResult(this, methodName, value)); }
        Coroutine StartNamed(string methodName, object result)
        {
            IEnumerator routine = result as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Player.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(this, routine, null); }
        public void StopCoroutine(string methodName) { Player.StopCoroutines(this, null, methodName); }
        public void StopAllCoroutines() { Player.StopCoroutines(this, null, null); }

        public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Player.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Player.IsInvoking(this, methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();
        Vector3 lpos;
        Quaternion lrot = Quaternion.identity;
        Vector3 lscale = Vector3.one;

        internal void CopyLocal(Transform from) { lpos = from.lpos; lrot = from.lrot; lscale = from.lscale; }

        public Transform parent { get { return par; } set { SetParent(value, true); } }

        // Keeps the world position, rotation and scale, as setting Unity's parent does.
        internal void SetParent(Transform p, bool keepWorld)
        {
            if (ReferenceEquals(p, par)) return;
            for (Transform t = p; t != null; t = t.par) if (ReferenceEquals(t, this)) return;
            Vector3 wp = position, ws = LossyScale;
            Quaternion wr = rotation;
            if (par != null) par.kids.Remove(this); else Player.RemoveRoot(go);
            par = p;
            if (p != null) p.kids.Add(this); else Player.AddRoot(go);
            if (keepWorld)
            {
                position = wp;
                rotation = wr;
                lscale = p == null ? ws : Vector3.Unscale(ws, p.LossyScale);
            }
            Player.Refresh(go);
        }

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }
        internal Vector3 LossyScale { get { return par == null ? lscale : Vector3.Scale(par.LossyScale, lscale); } }

        public Vector3 position
        {
            get { return par == null ? lpos : par.position + Quaternion.Rotate(par.rotation, Vector3.Scale(par.LossyScale, lpos)); }
            set { lpos = par == null ? value : Vector3.Unscale(Quaternion.Rotate(par.rotation.Inverse(), value - par.position), par.LossyScale); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lrot : Quaternion.Mul(par.rotation, lrot); }
            set { lrot = par == null ? value : Quaternion.Mul(par.rotation.Inverse(), value); }
        }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public Transform Find(string name) { return Walk(name, true); }
        public Transform FindChild(string name) { return Walk(name, true); }

        // "a/b" walks down the children; in a placeholder's tree a missing child is made blank.
        internal Transform Walk(string path, bool create)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform k in cur.kids) if (k.go.name == part) { next = k; break; }
                if (next == null)
                {
                    if (!create || !cur.go.placeholder) return null;
                    GameObject g = new GameObject(part, false);
                    g.placeholder = true;
                    g.tr.SetParent(cur, false);
                    next = g.tr;
                }
                cur = next;
            }
            return cur;
        }

        public Vector3 TransformPoint(Vector3 p) { return position + Quaternion.Rotate(rotation, Vector3.Scale(LossyScale, p)); }
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Quaternion inv = rotation.Inverse();
                Vector3 s = LossyScale;
                Vector3 x = Vector3.Unscale(Quaternion.Rotate(inv, new Vector3(1f, 0f, 0f)), s), y = Vector3.Unscale(Quaternion.Rotate(inv, Vector3.up), s);
                Vector3 z = Vector3.Unscale(Quaternion.Rotate(inv, Vector3.forward), s), t = Vector3.Unscale(Quaternion.Rotate(inv, -position), s);
                return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = t.x, m13 = t.y, m23 = t.z };
            }
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d);
        }
        public void Rotate(Vector3 eulerAngles) { lrot = Quaternion.Mul(lrot, Quaternion.Euler(eulerAngles)); }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped here. Unity keeps it as the attribute's menuItem and lists the
        /// method under that name in the editor's context menu.
        /// </summary>
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute { }
}
