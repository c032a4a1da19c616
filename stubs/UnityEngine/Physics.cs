// Plain stand-in for Unity's physics (colliders as boxes: raycasts in their own space, triggers and push-apart on world bounds; a simple Rigidbody), which can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public abstract class Collider : Component
{
    public bool enabled = true, isTrigger;
    internal abstract (Vector3 center, Vector3 size) Box { get; }
    internal bool Live => enabled && !destroyed && !go.asset && go.activeInHierarchy;
    public Bounds bounds
    {
        get
        {
            Vector3 min = Vector3.one * float.MaxValue, max = -min;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(Box.center + Vector3.Scale(Box.size / 2, new Vector3(i & 1, i >> 1 & 1, i >> 2 & 1) * 2 - Vector3.one));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) / 2, max - min);
        }
    }
}
public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    internal override (Vector3, Vector3) Box => (center, size);
}
public class SphereCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    /// <summary>
    /// The sphere is handled as the cube around it, so rays and overlaps near the cube's corners
    /// hit where Unity's sphere would not.
    /// </summary>
    internal override (Vector3, Vector3) Box => (center, Vector3.one * 2 * radius);
}
public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f, height = 2;
    public int direction = 1;
    /// <summary>
    /// The capsule is a box, 2·radius wide and at least that long along direction, with no rounded
    /// ends as in Unity.
    /// </summary>
    internal override (Vector3, Vector3) Box { get { var s = Vector3.one * 2 * radius; s[direction] = Math.Max(height, 2 * radius); return (center, s); } }
}

public enum RigidbodyConstraints { None, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
public class Rigidbody : Component
{
    public RigidbodyConstraints constraints;
    [NonSerialized] internal Vector3 force;
    /// <summary>
    /// The sum is used once by the next Step, which moves the body by force × deltaTime and then
    /// clears it; there is no mass, velocity or gravity as in Unity's Rigidbody.
    /// </summary>
    public void AddForce(Vector3 f) => force += f;
    internal bool Free(int axis) => ((int)constraints & 2 << axis) == 0;
    internal Collider Solid => go.GetComponents<Collider>().FirstOrDefault(c => c.Live && !c.isTrigger);
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;
    public Transform transform => collider != null ? collider.transform : null;
}

public static class Physics
{
    internal static Dictionary<long, (Collider, Collider)> pairs = new();

    /// <summary>
    /// The default mask of -1 also takes in layer 2, which Unity's default DefaultRaycastLayers
    /// leaves out.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        hitInfo = RaycastAll(ray, maxDistance, layerMask).FirstOrDefault();
        return hitInfo.collider != null;
    }
    public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        var hits = new List<RaycastHit>();
        foreach (var c in Engine.comps.OfType<Collider>().Where(c => c.Live && (layerMask & 1 << c.go.layer) != 0))
        {
            // The ray in the collider's own space, against its own box; the map is affine, so t stays the world distance.
            Vector3 origin = c.transform.InverseTransformPoint(ray.origin), dir = c.transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Bounds b = new Bounds(c.Box.center, c.Box.size);
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                float o = origin[k], d = dir[k], lo = (b.min[k] - o) / d, hi = (b.max[k] - o) / d;
                if (Math.Abs(d) < 1e-9f) { if (o < b.min[k] || o > b.max[k]) t1 = float.NegativeInfinity; continue; }
                t0 = Math.Max(t0, Math.Min(lo, hi)); t1 = Math.Min(t1, Math.Max(lo, hi));
            }
            if (t0 <= t1 && t0 >= 0 && t0 <= maxDistance) hits.Add(new RaycastHit { point = ray.GetPoint(t0), distance = t0, collider = c });
        }
        return hits.OrderBy(h => h.distance).ToArray();
    }

    // Forces move bodies for one frame (no gravity), overlapping bodies are pushed apart, then trigger enter/exit are sent.
    internal static void Step()
    {
        var bodies = Engine.comps.OfType<Rigidbody>().Where(r => !r.destroyed && r.go.activeInHierarchy).ToArray();
        foreach (var r in bodies)
        {
            var d = r.force * Time.deltaTime;
            r.force = Vector3.zero;
            for (int k = 0; k < 3; k++) if (!r.Free(k)) d[k] = 0;
            if (d != Vector3.zero) r.transform.position += d;
        }
        for (int i = 0; i < bodies.Length; i++)
            for (int j = i + 1; j < bodies.Length; j++) Separate(bodies[i], bodies[j]);
        var cols = Engine.comps.OfType<Collider>().Where(c => c.Live).ToArray();
        var now = new Dictionary<long, (Collider, Collider)>();
        foreach (var a in cols.Where(c => c.go.GetComponent<Rigidbody>() != null))
            foreach (var b in cols)
                if (b.go != a.go && (a.isTrigger || b.isTrigger) && a.bounds.Intersects(b.bounds))
                    now[Math.Min(a.id, b.id) * (long)int.MaxValue + Math.Max(a.id, b.id)] = (a, b);
        // Only enter and exit are sent; unlike Unity, no OnTriggerStay goes out while a pair keeps
        // overlapping.
        foreach (var p in pairs.Where(p => !now.ContainsKey(p.Key) && !p.Value.Item1.destroyed && !p.Value.Item2.destroyed)) Tell("OnTriggerExit", p.Value);
        foreach (var p in now.Where(p => !pairs.ContainsKey(p.Key))) Tell("OnTriggerEnter", p.Value);
        pairs = now;
    }
    static void Tell(string msg, (Collider a, Collider b) p)
    {
        Engine.SendAll(p.a.go, msg, p.b);
        Engine.SendAll(p.b.go, msg, p.a);
    }
    /// <summary>
    /// Overlap is pushed out along one world axis of the bounding boxes, not by the shapes' real
    /// contact as in Unity.
    /// </summary>
    static void Separate(Rigidbody ra, Rigidbody rb)
    {
        Collider ca = ra.Solid, cb = rb.Solid;
        if (ca == null || cb == null || !ca.bounds.Intersects(cb.bounds)) return;
        Bounds A = ca.bounds, B = cb.bounds;
        int axis = -1;
        float pen = float.MaxValue;
        for (int k = 0; k < 3; k++)
        {
            float p = Math.Min(A.max[k] - B.min[k], B.max[k] - A.min[k]);
            if ((ra.Free(k) || rb.Free(k)) && p < pen) { pen = p; axis = k; }
        }
        if (axis < 0) return;
        if (A.center[axis] > B.center[axis]) pen = -pen;
        if (ra.Free(axis) && rb.Free(axis)) pen /= 2;
        Vector3 d = Vector3.zero;
        d[axis] = pen;
        if (ra.Free(axis)) ra.transform.position -= d;
        if (rb.Free(axis)) rb.transform.position += d;
    }
}
