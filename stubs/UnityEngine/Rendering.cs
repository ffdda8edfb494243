// Stands in for Unity's engine (UnityEngine): rendering, audio, animation, particle, physics and GUI types that keep their values and draw or play nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats;
        public Bounds bounds { get; internal set; }
        public Material[] materials
        {
            // Unity's getter hands out instantiated copies of the materials. This stub returns its
            // own array, and makes one new Material when it holds none.
            get { if (mats == null || mats.Length == 0) mats = new[] { new Material() }; return mats; }
            set { mats = value; }
        }
        public Material material { get { return materials[0]; } set { mats = new[] { value }; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; internal set; }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }

        internal override Object ShallowCopy()
        {
            Material m = (Material)base.ShallowCopy();
            m.props = new Dictionary<string, object>(props);
            return m;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { object t; return props.TryGetValue("_MainTex", out t) ? (Texture)t : null; } set { props["_MainTex"] = value; } }
        public Color GetColor(string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }
        public float GetFloat(string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? (float)v : 0f; }
        public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
        public void SetInt(string propertyName, int value) { props[propertyName] = (float)value; }
        public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
        public void SetVector(string propertyName, Vector4 vector) { props[propertyName] = vector; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a Shader here, made on first request and reused after, while Unity's
            // Shader.Find returns null for a shader it doesn't know.
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored and ReadPixels and Apply do nothing, where Unity's texture
        /// holds pixels copied from the active render target.
        /// </summary>
        public Texture2D(int width, int height) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Vector3[] vertices
        {
            // The stored array itself is returned, so edits to it change the mesh without going
            // through the setter. Unity's getter returns a copy.
            get { return verts; }
            set
            {
                verts = value ?? new Vector3[0];
                if (verts.Length == 0) { bounds = new Bounds(); return; }
                Vector3 lo = verts[0], hi = verts[0];
                foreach (Vector3 v in verts)
                {
                    lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                    hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
                }
                bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get { return m ?? (m = new Mesh()); } set { m = value; } }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float fieldOfView { get; set; } = 60f;
        public bool isOrthoGraphic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }

        // The first enabled camera on a live object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Player.LiveObjects())
                {
                    if (g.tag != "MainCamera") continue;
                    Camera c = g.Find(typeof(Camera)) as Camera;
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = pixelWidth / pixelHeight;
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
            Transform t = transform;
            if (isOrthoGraphic)
            {
                Vector3 origin = t.position + Quaternion.Rotate(t.rotation, new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f));
                return new Ray(origin, Quaternion.Rotate(t.rotation, Vector3.forward));
            }
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(t.position, Quaternion.Rotate(t.rotation, new Vector3(nx * tan * aspect, ny * tan, 1f)));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float aspect = pixelWidth / pixelHeight;
            Vector3 p = Quaternion.Rotate(transform.rotation.Inverse(), position - transform.position);
            float hx, hy;
            if (isOrthoGraphic) { hy = orthographicSize; hx = hy * aspect; }
            else
            {
                float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                hy = p.z * tan; hx = hy * aspect;
            }
            return new Vector3((p.x / hx + 1f) * 0.5f * pixelWidth, (p.y / hy + 1f) * 0.5f * pixelHeight, p.z);
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
    }

    public class LightmapSettings : Object
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> parameters = new Dictionary<int, bool>();
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(int id) { parameters[id] = false; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void Rebind() { parameters.Clear(); }
        /// <summary>
        /// The result is always a blank info whose nameHash is 0, for any layer. Unity reports the
        /// state that layer is actually in.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash { get; internal set; }
    }

    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public class Animation : Behaviour, IEnumerable
    {
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Nothing is ever played and the result is always false, and enumerating yields no states.
        /// Unity's Play starts the default clip, and its Animation enumerates its AnimationStates.
        /// </summary>
        public bool Play() { return false; }
        public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
    }

    public enum WrapMode { Default = 0, Once = 1 }

    public class AnimationCurve
    {
        // A curve with no keys, the only kind the code can make, evaluates to 0.
        public float Evaluate(float time) { return 0f; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only the flag changes. It stays true until Stop, where Unity's isPlaying turns false on
        /// its own once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool loop { get; set; } = true;
        /// <summary>
        /// Play and Pause do nothing here, and AddForce below ignores its force, unlike Unity,
        /// where these drive the particles and the body's motion.
        /// </summary>
        public void Play() { }
        public void Pause() { }
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }
        public void AddForce(Vector3 force) { }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // The ray's distance to the box (turned and scaled with its transform), by the slab test in the box's own space.
        internal bool Hit(Ray ray, out float distance)
        {
            Transform t = transform;
            Quaternion inv = t.rotation.Inverse();
            Vector3 o = Vector3.Unscale(Quaternion.Rotate(inv, ray.origin - t.position), t.LossyScale) - center;
            Vector3 d = Vector3.Unscale(Quaternion.Rotate(inv, ray.direction), t.LossyScale);
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0f) { if (Math.Abs(os[i]) > hs[i]) far = -1f; continue; }
                float a = (-hs[i] - os[i]) / ds[i], b = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near <= far;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public static class Physics
    {
        // The nearest enabled box collider of a live object on the ray.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue, d;
            foreach (GameObject g in Player.LiveObjects())
            {
                // Only the first BoxCollider of each object is tested, so sphere colliders are
                // never hit. Unity's raycast tests every enabled collider.
                BoxCollider box = g.GetComponent<BoxCollider>();
                if (box != null && box.enabled && box.Hit(ray, out d) && d < best) { best = d; hitInfo = new RaycastHit(g.transform); }
            }
            return best < float.MaxValue;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        Material mat;
        public string text { get; set; }
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class RectOffset
    {
        public int left { get; set; }
    }
}
