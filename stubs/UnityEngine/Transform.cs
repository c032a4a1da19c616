// Plain stand-in for Unity's Transform (hierarchy and TRS), which can't be had here.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    Transform par;
    internal readonly List<Transform> children = new();

    public Transform parent { get => par; set => SetParent(value); }
    public Transform root => par == null ? this : par.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        if (ReferenceEquals(p, par)) return;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        par?.children.Remove(this);
        (par = p)?.children.Add(this);
        if (!worldPositionStays) return;
        position = wp;
        rotation = wr;
        ls = p == null ? ws : Div(ws, p.lossyScale);
    }
    public Transform Find(string path)
    {
        var t = this;
        foreach (var n in path.Split('/')) if ((t = t.children.Find(c => c.name == n)) == null) break;
        return t;
    }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
    public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
    public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    /// <summary>
    /// Multiplies scales axis by axis and ignores rotation, so under a rotated parent with uneven
    /// scale it can differ from Unity's lossyScale.
    /// </summary>
    public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public void Rotate(Vector3 eulers) => lr *= Quaternion.Euler(eulers);
    public void Rotate(Vector3 axis, float angle) => lr *= Quaternion.AngleAxis(angle, axis);
    public Vector3 TransformPoint(Vector3 p)
    {
        var v = lp + lr * Vector3.Scale(ls, p);
        return par == null ? v : par.TransformPoint(v);
    }
    public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp), ls);
    static Vector3 Div(Vector3 a, Vector3 b) => new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
}
