// Plain stand-in for Unity's Instantiate (serialized-field cloning with reference remapping), which can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

static class Cloner
{
    static readonly Assembly stubs = typeof(Object).Assembly;
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static T Clone<T>(T original, Transform parent) where T : Object
    {
        var src = original as GameObject ?? (original as Component)?.gameObject;
        // Objects that are neither a GameObject nor a Component come back uncopied; Unity's
        // Instantiate returns a new copy of them.
        if (src == null) return original;
        var map = new Dictionary<Object, Object>();
        var made = new List<(Component s, Component d)>();
        GameObject root;
        Engine.building++;
        try
        {
            root = Make(src, map, made);
            foreach (var (s, d) in made) if (d is not Transform) Fields(d.GetType(), s, d, map, 0);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            else { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
        }
        finally { Engine.building--; }
        // Awake and OnEnable run before this returns only when no scene or prefab is being built;
        // during a build they are left for later, whereas Unity runs them inside Instantiate.
        if (Engine.building == 0 && !root.asset) Engine.WakeAll(made.Select(p => p.d));
        return (T)map[original];
    }

    static GameObject Make(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> made)
    {
        var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
        Transform st = src.transform, t = g.transform;
        map[src] = g; map[st] = t; made.Add((st, t));
        t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
        foreach (var c in src.comps.Where(c => c is not Transform && !c.destroyed))
        {
            var n = g.Add(c.GetType());
            if (c is Behaviour b) ((Behaviour)n).en = b.en;
            map[c] = n; made.Add((c, n));
        }
        foreach (var ch in st.children) Make(ch.gameObject, map, made).transform.SetParent(t, false);
        return g;
    }

    // Stand-in types copy all their fields; game types only public or [SerializeField] ones, as Unity serializes them.
    static void Fields(Type type, object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            foreach (var f in t.GetFields(All))
                if (!f.IsDefined(typeof(NonSerializedAttribute)) && Ser(f.FieldType)
                    && (t.Assembly == stubs || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
                    f.SetValue(dst, Copy(f.GetValue(src), map, depth));
    }

    static bool Ser(Type t) =>
        t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(IEngineCloneable).IsAssignableFrom(t)
        || t.IsArray && t.GetArrayRank() == 1 && Ser(t.GetElementType())
        || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Ser(t.GetGenericArguments()[0])
        || t.IsValueType && t.Assembly == stubs
        || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.ContainsGenericParameters;

    static object Copy(object v, Dictionary<Object, Object> map, int depth)
    {
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        if (v is IEngineCloneable ec) return ec.CloneFor(x => x is object && map.TryGetValue(x, out var r) ? r : x);
        var t = v?.GetType();
        // A null field stays null here; Unity's serializer keeps no null for custom serializable
        // classes and gives the clone a fresh default instance.
        if (v == null || v is string || t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == stubs) return v;
        if (depth > 10) return null;
        if (v is Array a)
        {
            var n = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
            return n;
        }
        if (v is IList l)
        {
            var n = (IList)Activator.CreateInstance(t);
            foreach (var e in l) n.Add(Copy(e, map, depth + 1));
            return n;
        }
        var c = t.IsValueType || t.GetConstructor(All & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        Fields(t, v, c, map, depth + 1);
        return c;
    }
}
