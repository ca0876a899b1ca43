// Stand-in for the Unity engine (the host, not rebuilt here): the frame loop, scene loading,
// coroutines and Invoke, time, input, logging, saved settings and the small maths helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator enumerator;
        public double wakeAt;
        public int frame;
        public bool done;
    }

    /// <summary>The host's side: it registers scenes, loads them and steps frames.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by exactly 0.02 s times timeScale. In Unity, deltaTime follows
        /// the real frame duration and varies.
        /// </summary>
        public const float Step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(string name, LoadSceneMode mode)> loads = new List<(string, LoadSceneMode)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool building;
        static int frame;

        public static bool quit;
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Unloads everything and starts time again, as a new run of the game.</summary>
        public static void Reset()
        {
            Unload();
            routines.Clear();
            invokes.Clear();
            loads.Clear();
            Input.Clear();
            Time.now = 0;
            Time.timeScale = 1f;
            quit = false;
        }

        static void Unload()
        {
            foreach (var g in objects.ToArray())
            {
                if (g.activeInHierarchy) g.components.ForEach(Deactivate);
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
        }

        internal static void QueueLoad(string name, LoadSceneMode mode) => loads.Add((name, mode));

        /// <summary>Builds the scene with no calls, then runs Awake and OnEnable for all of it.</summary>
        public static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) Unload();
            int first = objects.Count;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (var g in objects.Skip(first).Where(g => g.activeInHierarchy).ToArray())
                foreach (var c in g.components.ToArray()) Activate(c);
            SceneManager.Loaded(new Scene(name), mode);
        }

        public static void Frame()
        {
            frame++;
            Input.NextFrame();
            var due = loads.ToArray();
            loads.Clear();
            foreach (var (name, mode) in due) Load(name, mode);
            foreach (var b in Scripts()) if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in Scripts()) if (b.started && Runs(b)) Send(b, "Update");
            foreach (var i in invokes.Where(i => Time.now >= i.at).ToArray())
            {
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }
            foreach (var r in routines.ToArray()) if (!r.done && r.frame != frame && Time.now >= r.wakeAt) Advance(r);
            routines.RemoveAll(r => r.done);
            foreach (var c in ActiveComponents().ToArray()) c.Step();
            Time.now += Time.deltaTime;
        }

        // The components of every object that is active in the hierarchy.
        internal static IEnumerable<Component> ActiveComponents() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components);
        static MonoBehaviour[] Scripts() => ActiveComponents().OfType<MonoBehaviour>().ToArray();
        static bool Runs(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            var r = new Routine { owner = owner, enumerator = enumerator };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            r.frame = frame;
            bool more = false;
            try { more = r.enumerator.MoveNext(); }
            catch (Exception e) { Console.WriteLine(e); }
            r.done = !more;
            // Only WaitForSeconds delays a coroutine here. Any other yielded value, a nested
            // coroutine included, resumes it on the next frame, whereas Unity waits for a yielded
            // coroutine to finish.
            r.wakeAt = more && r.enumerator.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
        }

        internal static void Activate(Component c)
        {
            if (!c.awake) { c.awake = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
        }

        // Deactivating an object disables its behaviours and ends its scripts' coroutines.
        internal static void Deactivate(Component c)
        {
            if (c.awake && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            routines.ForEach(r => r.done |= r.owner == c);
        }

        internal static void Send(Component c, string method, params object[] args)
        {
            if (c is Behaviour) Call(c, method, args);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Calls a method by name, private ones included; an exception is printed, as the engine logs it.</summary>
        internal static object Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = Ancestry(target.GetType())
                    .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m?.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); return null; }
        }

        static IEnumerable<Type> Ancestry(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t;
        }
    }

    public static class Time
    {
        internal static double now;
        public static float timeScale = 1f;
        public static float time => (float)now;
        public static float deltaTime => Engine.Step * timeScale;
        public static float unscaledDeltaTime => Engine.Step;
    }

    /// <summary>
    /// Only None and Escape exist, unlike Unity's full key list, so any other key name fails to
    /// parse.
    /// </summary>
    public enum KeyCode { None, Escape }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // The host holds an axis until it is changed; a pressed key is down in the next frame only.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void Press(KeyCode key) => pressed.Add(key);

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Clear()
        {
            axes.Clear();
            pressed.Clear();
            down.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    /// <summary>Saved settings, kept as key=value lines in a text file.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, float> values;

        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }

        static Dictionary<string, float> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Every SetFloat rewrites the whole file at once, and only floats are kept. Unity also
        /// stores ints and strings, and writes to disk on Save or on quitting.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // Both ends can be drawn.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * random.Next((1 << 24) + 1) / (1 << 24);
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static int Max(int a, int b) => Math.Max(a, b);
    }
}
