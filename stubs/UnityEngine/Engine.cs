// Plain stand-in for Unity's player loop, scenes, messages and coroutines, which can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    internal class Inv { public MonoBehaviour mb; public string name; public double due; public int frame; }
    internal static readonly List<GameObject> objs = new();
    internal static readonly List<Component> comps = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Inv> invokes = new();
    static readonly List<Object> doomed = new();
    static readonly Dictionary<string, Action> scenes = new();
    internal static readonly Dictionary<string, Object> assets = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    internal static int building, frame, eofFrame = 1;
    internal static bool assetMode;
    internal static double now;
    internal static string pendingScene, activeScene = "";
    internal static event Action TweenUpdate, ResetHook;

    public static void RegisterScene(string name, Action build) => scenes[name] = build;
    public static void RegisterAsset(string path, Object asset)
    {
        if (asset.name == "") asset.name = path.Substring(path.LastIndexOf('/') + 1);
        assets[path] = asset;
    }
    public static GameObject Prefab(string path, Func<GameObject> build)
    {
        assetMode = true; building++;
        try { return (GameObject)(assets[path] = build()); }
        finally { building--; assetMode = false; }
    }
    public static bool QuitRequested { get; internal set; }
    public static IEnumerable<GameObject> Roots => objs.Where(g => !g.destroyed && g.transform.parent == null).ToArray();
    public static GameObject Find(string path)
    {
        var p = path.Split('/', 2);
        foreach (var r in Roots)
            if (r.name == p[0] && (p.Length == 1 ? r.transform : r.transform.Find(p[1])) is Transform t) return t.gameObject;
        return null;
    }
    public static void PointerDown(Vector2 screen) { Input.pos = screen; if (!Input.down) Input.down = Input.downEdge = true; }
    public static void PointerMove(Vector2 screen) { Input.moved |= Input.pos != screen; Input.pos = screen; }
    public static void PointerUp() { Input.upEdge |= Input.down; Input.down = false; }
    public static void SecondTouch(Vector2? screen)
    {
        Input.secEnded |= screen == null && Input.second != null;
        Input.secBegan |= screen != null && Input.second == null;
        Input.secMoved |= screen != null && Input.second != null && Input.second != screen;
        Input.second = screen;
        Input.secPos = screen ?? Input.secPos;
    }
    public static void SetKey(KeyCode key, bool down)
    {
        if (down) Input.keys.Add(key); else Input.keys.Remove(key);
    }

    public static void Reset()
    {
        foreach (var g in objs.ToArray()) if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
        objs.Clear(); comps.Clear(); doomed.Clear(); invokes.Clear(); coroutines.Clear(); Physics.pairs.Clear(); Input.Clear();
        pendingScene = null; activeScene = ""; frame = 0; now = 0; eofFrame = 1; QuitRequested = false;
        ResetHook?.Invoke();
    }

    public static void Step(int frames = 1)
    {
        for (int n = 0; n < frames; n++)
        {
            frame++; now = frame / 60.0; eofFrame = frame;
            foreach (var m in Behaviours()) if (m.awoken && !m.started && Live(m)) { m.started = true; Send(m, "Start"); }
            Message("Update");
            foreach (var i in invokes.ToArray())
            {
                if (Object.Dead(i.mb)) invokes.Remove(i);
                else if (i.due <= now + 1e-6 && frame > i.frame && invokes.Remove(i))
                    if (Method(i.mb.GetType(), i.name) == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                    else Send(i.mb, i.name);
            }
            Resume(false);
            TweenUpdate?.Invoke();
            // Physics steps once per frame, after Update, Invoke, coroutines and tweens; Unity
            // runs its physics with FixedUpdate before Update, on a fixed timestep that can give
            // zero or several steps per frame.
            Physics.Step();
            Message("LateUpdate");
            eofFrame = frame + 1;
            Resume(true);
            while (doomed.Count > 0) { var d = doomed.ToArray(); doomed.Clear(); foreach (var o in d) DestroyNow(o); }
            Compact();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
            Input.EndFrame();
        }
    }
    static void Compact() { objs.RemoveAll(g => g.destroyed); comps.RemoveAll(c => c.destroyed); }
    static MonoBehaviour[] Behaviours() => comps.OfType<MonoBehaviour>().ToArray();
    static bool Live(MonoBehaviour m) => !m.destroyed && m.en && m.go.activeInHierarchy;
    static void Message(string msg) { foreach (var m in Behaviours()) if (m.started && Live(m)) Send(m, msg); }

    internal static MethodInfo Method(Type type, string name)
    {
        if (methods.TryGetValue((type, name), out var mi)) return mi;
        for (var t = type; t != null && mi == null; t = t.BaseType)
            mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1);
        return methods[(type, name)] = mi;
    }
    internal static void Send(MonoBehaviour m, string name, object arg = null)
    {
        var mi = Method(m.GetType(), name);
        try { mi?.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }
    internal static void SendAll(GameObject g, string name, object arg)
    {
        foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, name, arg);
    }

    internal static void Wake(Component c)
    {
        if (c is not MonoBehaviour m || m.awoken) return;
        m.awoken = true;
        Send(m, "Awake");
        if (Live(m)) Send(m, "OnEnable");
    }
    internal static void WakeAll(IEnumerable<Component> list)
    {
        foreach (var c in list.ToArray()) if (!c.destroyed && !c.go.asset && c.go.activeInHierarchy) Wake(c);
    }
    internal static void Activated(Transform t)
    {
        if (t.gameObject.asset || building > 0) return;
        foreach (var c in t.gameObject.comps.ToArray())
            if (c is MonoBehaviour m && !m.awoken) Wake(m);
            else if (c is MonoBehaviour e && Live(e)) Send(e, "OnEnable");
        foreach (var ch in t.children.ToArray()) if (ch.gameObject.active) Activated(ch);
    }
    internal static void Enabled(Behaviour b)
    {
        if (b is MonoBehaviour m && m.awoken && building == 0 && Live(m)) Send(m, "OnEnable");
    }

    internal static void QueueDestroy(Object o)
    {
        if (!(o is GameObject g ? g.asset : o is Component c && c.go.asset) && !doomed.Contains(o)) doomed.Add(o);
    }
    static void DestroyNow(Object o)
    {
        if (o.destroyed || o is Transform) return;
        var all = o is GameObject g ? g.GetComponentsInChildren<Component>(true) : new[] { (Component)o };
        // Only OnDestroy is sent; Unity first sends OnDisable to enabled components on active
        // objects that are being destroyed.
        foreach (var c in all) if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, "OnDestroy");
        if (o is Component k) k.go.comps.Remove(k);
        else ((GameObject)o).transform.parent?.children.Remove(((GameObject)o).transform);
        foreach (var c in all) { c.destroyed = true; c.go.destroyed |= o is GameObject; }
    }

    static void LoadScene(string name)
    {
        if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
        foreach (var g in objs.ToArray()) if (!g.destroyed && g.transform.parent == null && !g.ddol) DestroyNow(g);
        Compact();
        activeScene = name;
        building++;
        try { build(); } finally { building--; }
        WakeAll(comps);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        var c = new Coroutine { owner = owner };
        c.stack.Push(routine);
        coroutines.Add(c);
        Run(c);
        return c;
    }
    static void Run(Coroutine c)
    {
        while (c.stack.Count > 0)
        {
            var e = c.stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; c.stack.Clear(); }
            if (c.done) return;
            if (!more) { c.stack.TryPop(out _); continue; }
            var y = e.Current;
            c.frame = frame + 1; c.time = 0; c.eof = y is WaitForEndOfFrame; c.sub = y as Coroutine;
            if (y is IEnumerator n) { c.stack.Push(n); continue; }
            if (c.sub is { done: true }) continue;
            if (y is WaitForSeconds w) c.time = now + w.s;
            if (c.eof) c.frame = eofFrame;
            return;
        }
        c.done = true;
        foreach (var p in coroutines.ToArray()) if (p.sub == c && !p.done && !p.owner.destroyed) Run(p);
    }
    static void Resume(bool eof)
    {
        foreach (var c in coroutines.ToArray())
            if (c.done) continue;
            else if (c.owner.destroyed || !c.owner.go.activeInHierarchy) c.done = true;
            else if (c.eof == eof && frame >= c.frame && now >= c.time - 1e-6 && (c.sub == null || c.sub.done)) Run(c);
        coroutines.RemoveAll(c => c.done);
    }
}

public static class Time
{
    /// <summary>
    /// Every frame lasts exactly 1/60 s, and Time.time is the frame count divided by 60, however
    /// much real time has passed; Unity measures both from real frame time scaled by timeScale.
    /// </summary>
    public static float deltaTime => 1f / 60;
    public static float time => (float)Engine.now;
}
