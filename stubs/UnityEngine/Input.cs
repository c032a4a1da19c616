// Plain stand-in for Unity's Input and Screen (one pointer = mouse 0 = touch 0, a second touch, keys), which can't be had here.
using System.Collections.Generic;

namespace UnityEngine;

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public struct Touch { public int fingerId; public Vector2 position; public TouchPhase phase; }
public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift, RightControl, LeftControl
}

/// <summary>
/// Screen size is fixed at 1920 by 1080; Unity reports the real window or display size.
/// </summary>
public static class Screen { public static int width => 1920; public static int height => 1080; }

public static class Input
{
    internal static bool down, downEdge, upEdge, moved, secBegan, secMoved, secEnded;
    internal static Vector2 pos, secPos;
    internal static Vector2? second;
    internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

    public static Vector3 mousePosition => pos;
    public static bool GetMouseButton(int button) => button == 0 && down;
    public static bool GetMouseButtonUp(int button) => button == 0 && upEdge;
    public static bool GetKey(KeyCode key) => keys.Contains(key);
    public static int touchCount => Touches().Count;
    public static Touch GetTouch(int index) => Touches()[index];

    static List<Touch> Touches()
    {
        var l = new List<Touch>();
        if (down || upEdge) l.Add(new Touch { fingerId = 0, position = pos, phase = Phase(upEdge, downEdge, moved) });
        if (second != null || secEnded) l.Add(new Touch { fingerId = 1, position = secPos, phase = Phase(secEnded, secBegan, secMoved) });
        return l;
    }
    static TouchPhase Phase(bool end, bool begin, bool move) => end ? TouchPhase.Ended : begin ? TouchPhase.Began : move ? TouchPhase.Moved : TouchPhase.Stationary;
    internal static void EndFrame() { downEdge = upEdge = moved = secBegan = secMoved = secEnded = false; }
    internal static void Clear() { EndFrame(); down = false; second = null; pos = secPos = Vector2.zero; keys.Clear(); }
}
