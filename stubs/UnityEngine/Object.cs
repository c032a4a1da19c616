// Plain stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour), which can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public interface IEngineCloneable { object CloneFor(Func<Object, Object> remap); }
[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
public sealed class HideInInspector : Attribute { }
public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

public class Object
{
    static int lastId;
    internal readonly int id = ++lastId;
    internal bool destroyed;
    public virtual string name { get; set; } = "";
    internal static bool Dead(Object o) => (object)o == null || o.destroyed;
    public static implicit operator bool(Object o) => !Dead(o);
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    /// <summary>
    /// Compares references only, so a destroyed object's Equals(null) is false here, whereas
    /// Unity's Equals uses the same destroyed-counts-as-null rule as its == operator.
    /// </summary>
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => id;
    public override string ToString() => name + " (" + GetType().FullName + ")";
    public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent);
    public static void Destroy(Object obj) { if (!Dead(obj)) Engine.QueueDestroy(obj); }
    public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject.ddol = true;
    public static T FindObjectOfType<T>() where T : Object => Engine.comps.OfType<T>().FirstOrDefault(c => c is Component k && !k.destroyed && k.go.activeInHierarchy);
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new();
    internal bool asset = Engine.assetMode, ddol, active = true;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }
    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        if (!asset) Engine.objs.Add(this);
        transform = (Transform)Add(typeof(Transform));
        foreach (var t in components) AddComponent(t);
    }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) { if (active != value && (active = value) && activeInHierarchy) Engine.Activated(transform); }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        var c = Add(type);
        if (!asset && Engine.building == 0 && activeInHierarchy) Engine.Wake(c);
        return c;
    }
    internal Component Add(Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        comps.Add(c);
        if (!asset) Engine.comps.Add(c);
        return c;
    }
    public T GetComponent<T>() => comps.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => comps.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        if (!includeInactive && !activeInHierarchy) return new T[0];
        return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }
    public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public string tag { get => go.tag; set => go.tag = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type type) => go.GetComponent(type);
    public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    internal bool en = true;
    public bool enabled { get => en; set { if (en != value && (en = value)) Engine.Enabled(this); } }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Inv { mb = this, name = methodName, due = Engine.now + time, frame = Engine.frame });
    public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.mb == this && i.name == methodName);
    public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.mb == this && i.name == methodName);
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new();
    internal bool done, eof;
    internal int frame;
    internal double time;
    internal Coroutine sub;
}
