/*
 * Stand-in for the Unity engine (UnityEngine), so that the game's scripts run on .NET. Not Unity.
 * It keeps Unity's rules that the scripts rely on: GameObjects in a tree found by name, Awake when a
 * component first becomes active in the hierarchy, Start on the next frame before the first Update,
 * Invoke and coroutines by name on a simulated clock, Instantiate/Destroy. Nothing is rendered.
 * Player (not a Unity type) runs the frames: the example and the tests drive it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop and the simulated clock. Each frame advances the clock by StepSeconds, then
    /// finishes web requests, runs due scheduled calls (Invoke, answers of the Android side), Start,
    /// Update, coroutines and per-frame updaters (tweens).
    /// </summary>
    public static class Player
    {
        public const float StepSeconds = 0.05f;
        public static double Time { get; private set; }
        public static bool IsQuit { get; internal set; }

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Func<bool>> Updaters = new List<Func<bool>>();
        internal static readonly List<Func<bool>> PendingWork = new List<Func<bool>>();
        static readonly List<Scheduled> mScheduled = new List<Scheduled>();
        static readonly List<CoroutineState> mCoroutines = new List<CoroutineState>();
        static long mOrder;

        class Scheduled
        {
            public double Due;
            public long Order;
            public object Owner;
            public string Name;
            public Action Action;
        }

        internal class CoroutineState
        {
            public MonoBehaviour Owner;
            public Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public double WaitUntil;
            public AsyncOperation WaitOp;
        }

        /// <summary>Forgets the whole scene and every pending call, as a new start of the player.</summary>
        public static void Reset()
        {
            Roots.Clear();
            Updaters.Clear();
            PendingWork.Clear();
            mScheduled.Clear();
            mCoroutines.Clear();
            PlayerPrefs.Clear();
            Time = 0;
            IsQuit = false;
        }

        /// <summary>Runs the action after the given seconds of simulated time, on a later frame.</summary>
        public static void Schedule(float seconds, Action action, object owner = null, string name = null)
        {
            mScheduled.Add(new Scheduled { Due = Time + seconds, Order = mOrder++, Owner = owner, Name = name, Action = action });
        }

        internal static void Cancel(object owner, string name)
        {
            mScheduled.RemoveAll(s => s.Owner == owner && (name == null || s.Name == name));
        }

        /// <summary>Runs frames until the given seconds of simulated time have passed.</summary>
        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / StepSeconds - 1e-6);
            for (int i = 0; i < Math.Max(frames, 1) && !IsQuit; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames while a web request is on its way or a call is due at once (an answer of the
        /// Android side), so that what a click sets off has landed; at most 200 frames.
        /// </summary>
        public static void Settle()
        {
            Frame();
            for (int i = 0; i < 200 && !IsQuit && (PendingWork.Count > 0 || mScheduled.Any(s => s.Due <= Time + StepSeconds + 1e-6)
                || AllActive().Any(go => go.Components.OfType<MonoBehaviour>().Any(b => b.mAwoken && !b.mStarted))); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time += StepSeconds;

            // Web requests take no simulated time: each finishes on the frame after it was sent.
            foreach (var work in PendingWork.ToArray())
            {
                bool done = true;
                Guard(() => done = work());
                if (done) PendingWork.Remove(work);
            }

            foreach (var s in mScheduled.Where(s => s.Due <= Time + 1e-6).OrderBy(s => s.Due).ThenBy(s => s.Order).ToList())
            {
                if (!mScheduled.Remove(s)) continue;
                Guard(s.Action);
            }

            var behaviours = AllActive().SelectMany(go => go.Components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in behaviours.Where(b => b.mAwoken && !b.mStarted))
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                mb.mStarted = true;
                SendMessageTo(mb, "Start", null);
            }
            foreach (var mb in behaviours.Where(b => b.mStarted && b.gameObject.activeInHierarchy))
            {
                SendMessageTo(mb, "Update", null);
            }

            foreach (var co in mCoroutines.ToArray())
            {
                if (!mCoroutines.Contains(co) || (co.WaitOp != null ? !co.WaitOp.isDone : co.WaitUntil > Time + 1e-6)) continue;
                Guard(() =>
                {
                    try
                    {
                        Step(co);
                    }
                    catch
                    {
                        mCoroutines.Remove(co);
                        throw;
                    }
                });
            }

            foreach (var updater in Updaters.ToArray())
            {
                bool running = false;
                Guard(() => running = updater());
                if (!running) Updaters.Remove(updater);
            }
        }

        internal static IEnumerable<GameObject> AllActive()
        {
            foreach (var root in Roots.ToArray())
            {
                foreach (var go in root.Subtree(true)) yield return go;
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (var obj in go.Subtree(true).ToList())
            {
                foreach (var mb in obj.Components.OfType<MonoBehaviour>().ToList())
                {
                    Awake(mb);
                }
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.mAwoken || !mb.gameObject.activeInHierarchy) return;
            mb.mAwoken = true;
            SendMessageTo(mb, "Awake", null);
        }

        internal static void Deactivated(GameObject go)
        {
            var objects = new HashSet<GameObject>(go.Subtree(false));
            mCoroutines.RemoveAll(c => objects.Contains(c.Owner.gameObject) && (!c.Owner.gameObject.activeInHierarchy || c.Owner.gameObject.mDestroyed));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new CoroutineState { Owner = owner };
            co.Stack.Push(routine);
            mCoroutines.Add(co);
            Step(co);
            // Unity returns a handle that another coroutine can yield to wait for this one; this
            // empty Coroutine, if yielded, makes Step wait only until the next frame.
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            mCoroutines.RemoveAll(c => c.Owner == owner);
        }

        static void Step(CoroutineState co)
        {
            co.WaitOp = null;
            co.WaitUntil = Time;
            while (co.Stack.Count > 0)
            {
                var top = co.Stack.Peek();
                if (!top.MoveNext())
                {
                    co.Stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait) co.WaitUntil = Time + wait.Seconds;
                else if (current is AsyncOperation op) co.WaitOp = op;
                else co.WaitUntil = Time + StepSeconds / 2;
                return;
            }
            mCoroutines.Remove(co);
        }

        internal static bool SendMessageTo(Component target, string method, object arg)
        {
            var key = (target.GetType(), method);
            if (!mMethods.TryGetValue(key, out var m))
            {
                for (var type = target.GetType(); m == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                }
                mMethods[key] = m;
            }
            if (m == null) return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Failed(e.InnerException);
            }
            return true;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Failed(e);
            }
        }

        // An exception that a script threw: Unity logs it and carries on with the next frame.
        static void Failed(Exception e)
        {
            Debug.LogError(e.ToString());
        }

        static readonly Dictionary<(Type, string), MethodInfo> mMethods = new Dictionary<(Type, string), MethodInfo>();
    }

    /// <summary>
    /// Unity overloads == so that a destroyed object compares equal to null; this stub has no such
    /// operator, so a destroyed object stays non-null and only mDestroyed marks it.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool mDestroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = go.CloneInto(map);
            clone.name = go.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            }
            clone.transform.SetParent(parent);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (value is Events.UnityEvent e) f.SetValue(c, e.CloneFor(map));
                    else if (value is Object[] arr)
                    {
                        var copy = (Object[])arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy[i] != null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        /// <summary>
        /// Unity destroys the object after the current Update loop and sends OnDestroy; here a
        /// GameObject is detached, marked and its coroutines dropped at once, and no OnDestroy is
        /// sent.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.SetParent(null);
                Player.Roots.Remove(go);
                foreach (var o in go.Subtree(false)) o.mDestroyed = true;
                Player.Deactivated(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.Components.Remove(c);
            }
            obj.mDestroyed = true;
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        bool mActiveSelf = true;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new Transform { gameObject = this };
            Components.Add(t);
            transform = t;
            if (inScene) Player.Roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            if (!was && activeInHierarchy) Player.Activated(this);
            else if (was && !activeInHierarchy) Player.Deactivated(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            Components.Add(c);
            if (c is MonoBehaviour mb) Player.Awake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            // Unlike Unity, a name containing '/' is not read as a path: it is compared whole with
            // each active object's name.
            return Player.AllActive().FirstOrDefault(go => go.name == name);
        }

        /// <summary>Calls the method of that name on every script of this object, as Unity does.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in Components.ToList()) found |= Player.SendMessageTo(c, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        internal IEnumerable<GameObject> Subtree(bool activeOnly)
        {
            if (activeOnly && !mActiveSelf) yield break;
            yield return this;
            foreach (var child in transform.Children.ToList())
            {
                foreach (var go in child.gameObject.Subtree(activeOnly)) yield return go;
            }
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name, false) { mActiveSelf = mActiveSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.position = transform.position;
            clone.transform.localPosition = transform.localPosition;
            foreach (var c in Components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private ones included, so reference-type
                // fields such as lists stay shared with the original unless Remap replaces them;
                // Unity copies only serialized fields, through serialization.
                var copy = (Component)c.ShallowCopy();
                copy.gameObject = clone;
                if (copy is MonoBehaviour mb) mb.mAwoken = mb.mStarted = false;
                clone.Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in transform.Children)
            {
                child.gameObject.CloneInto(map).transform.SetParent(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        /// <summary>
        /// Unity keeps position and localPosition in step through the parent; here they are two
        /// separate fields, and SetParent changes neither.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        public int childCount => Children.Count;

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            if (parent != null) parent.Children.Remove(this);
            else Player.Roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.Children.Add(this);
            else if (!gameObject.mDestroyed) Player.Roots.Add(gameObject);
            if (!was && gameObject.activeInHierarchy) Player.Activated(gameObject);
            else if (was && !gameObject.activeInHierarchy) Player.Deactivated(gameObject);
        }

        /// <summary>Walks a path of child names ("a/b"), hidden children too.</summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                cur = cur.Children.FirstOrDefault(c => c.gameObject.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToList().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;

        /// <summary>Calls the method by name after the seconds, even if the object was hidden meanwhile.</summary>
        public void Invoke(string methodName, float time)
        {
            Player.Schedule(time, () => Player.SendMessageTo(this, methodName, null), this, methodName);
        }

        public void CancelInvoke(string methodName)
        {
            Player.Cancel(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Player.StopCoroutines(this);
        }
    }

    public sealed class Coroutine
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> mCompleted;
        public bool isDone { get; private set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else mCompleted += value;
            }
            remove { mCompleted -= value; }
        }

        internal void Finish()
        {
            isDone = true;
            mCompleted?.Invoke(this);
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            var hex = htmlString?.TrimStart('#');
            // Unity also accepts three- and four-digit hex and colour names such as red; here only
            // six or eight hex digits after an optional # parse.
            if (hex == null || (hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xff;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f);
            return true;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot are ignored: the sprite carries none of them.
            return new Sprite();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }

    public static class Application
    {
        /// <summary>The game's version: the version its assembly (Game) is built with.</summary>
        public static string version
        {
            get
            {
                var game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");
                // Unity reads the version from the player settings; here it is the Game assembly's
                // version in three parts, or 1.0.0 when no such assembly is loaded.
                return game?.GetName().Version?.ToString(3) ?? "1.0.0";
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Player.IsQuit = true;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened, unlike Unity; the URL is only printed.
            Console.WriteLine("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory only, unlike Unity's saved prefs, and Player.Reset clears them.
        /// </summary>
        static readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public static void SetString(string key, string value) => mValues[key] = value;
        public static void SetInt(string key, int value) => mValues[key] = value;
        public static string GetString(string key, string defaultValue = "") => mValues.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => mValues.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        internal static void Clear() => mValues.Clear();
    }

    public static class Random
    {
        static readonly System.Random mRandom = new System.Random();

        /// <summary>An int from min up to, not including, max.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : mRandom.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Unity's float Range can return max itself; NextDouble stays below 1, so here max is
            // never returned.
            return min + (float)mRandom.NextDouble() * (max - min);
        }

        [Obsolete("Use Random.Range")]
        public static int RandomRange(int min, int max)
        {
            return Range(min, max);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("[audio] play " + clip.name + (loop ? " (loop)" : ""));
        }

        /// <summary>
        /// Unity stops the playing clip; Stop does nothing here, and Play only prints.
        /// </summary>
        public void Stop()
        {
        }
    }

    /// <summary>Loads from the game's Resources folder; null where there is no such file, as Unity does.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only AudioClip loads: any other type gives null here even when the file exists,
            // where Unity would load it.
            if (file == null || typeof(T) != typeof(AudioClip)) return null;
            return new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = WavLength(file) } as T;
        }

        // Length of a PCM wav file: the data chunk's size over the byte rate in the header.
        static float WavLength(string file)
        {
            var bytes = File.ReadAllBytes(file);
            int byteRate = BitConverter.ToInt32(bytes, 28);
            for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
            {
                if (bytes[i] == 'd' && bytes[i + 1] == 'a' && bytes[i + 2] == 't' && bytes[i + 3] == 'a')
                {
                    return BitConverter.ToInt32(bytes, i + 4) / (float)byteRate;
                }
            }
            return 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only so that the scripts' using compiles: they load no scene.</summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Only so that the scripts' using compiles: they rename no field.</summary>
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
