// Stands in for Unity's engine (UnityEngine): WWW/WWWForm over HttpClient (file paths read from disk), AssetBundle, AndroidJavaObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly Task task;
        byte[] data;
        string err;

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.Data, null, "application/x-www-form-urlencoded") { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, headers, "application/x-www-form-urlencoded") { }
        WWW(string url, byte[] postData, Hashtable headers, string contentType)
        {
            this.url = url;
            task = Task.Run(() => Fetch(postData, headers, contentType));
        }

        async Task Fetch(byte[] postData, Hashtable headers, string contentType)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    data = await File.ReadAllBytesAsync(uri != null ? uri.LocalPath : url).ConfigureAwait(false);
                    return;
                }
                using (HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                    if (headers != null)
                        foreach (DictionaryEntry h in headers)
                        {
                            string key = h.Key.ToString(), value = h.Value == null ? "" : h.Value.ToString();
                            if (req.Content != null && key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                                req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(value);
                            else req.Headers.TryAddWithoutValidation(key, value);
                        }
                    using (HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false))
                    {
                        data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { err = e.Message; }
        }

        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Unity reports a growing fraction while a download runs; this stub reports 0 until the
        /// task has completed and 1 afterwards.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
        public string text
        {
            get { using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return r.ReadToEnd(); }
        }
        public AssetBundle assetBundle
        {
            // The downloaded bytes are never read: any fetch without an error gives an empty
            // bundle named after the URL's file name, whereas Unity builds the bundle from the
            // downloaded data.
            get { return isDone && err == null ? new AssetBundle(Path.GetFileNameWithoutExtension(url)) : null; }
        }
        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) { fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value ?? "")); }
        internal byte[] Data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }

    // A bundle holds no art here: its assets load as blank placeholders, like missing Resources.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal AssetBundle(string name) { this.name = name; }

        public static AssetBundle CreateFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle(Path.GetFileNameWithoutExtension(path)) : null;
        }
        public Object mainAsset { get { return Load(name); } }
        public Object Load(string name)
        {
            Object o;
            if (!loaded.TryGetValue(name, out o)) loaded[name] = o = Resources.Placeholder(name);
            return o;
        }
        public Object[] LoadAll() { return new Object[] { mainAsset }; }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) Object.DestroyImmediate(o);
            loaded.Clear();
        }
    }

    // No Java VM here: calls do nothing unless a plugin stand-in takes them; a Java object result is an inert stand-in,
    // other results are default.
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal AndroidJavaObject(string className) { this.className = className; }

        // Stand-ins of native plugins answer the calls on objects of their class (by class name).
        public static readonly Dictionary<string, Action<string, object[]>> Plugins = new Dictionary<string, Action<string, object[]>>();

        public void Call(string methodName, params object[] args)
        {
            Action<string, object[]> plugin;
            if (Plugins.TryGetValue(className, out plugin)) plugin(methodName, args);
        }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(methodName); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Result<FieldType>(fieldName); }
        public void Dispose() { }

        T Result<T>(string member)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
