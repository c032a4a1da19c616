// Plain stand-in for Unity's Camera, Debug, PlayerPrefs, Application, Resources and render/sound assets, which can't be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5;
    public static Camera main => Engine.comps.OfType<Camera>().FirstOrDefault(k => !k.destroyed && k.en && k.tag == "MainCamera" && k.go.activeInHierarchy);
    public float aspect => (float)Screen.width / Screen.height;
    /// <summary>
    /// Rays are always built as for an orthographic camera, whatever the orthographic flag says,
    /// while Unity casts perspective rays from the camera position when it is false.
    /// </summary>
    public Ray ScreenPointToRay(Vector3 pos)
    {
        var t = transform;
        var side = t.right * ((pos.x / Screen.width * 2 - 1) * orthographicSize * aspect) + t.up * ((pos.y / Screen.height * 2 - 1) * orthographicSize);
        return new Ray(t.position + side, t.forward);
    }
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        var t = transform;
        var d = position - t.position;
        float z = Vector3.Dot(d, t.forward), h = orthographicSize;
        return new Vector3((Vector3.Dot(d, t.right) / (h * aspect) + 1) / 2 * Screen.width, (Vector3.Dot(d, t.up) / h + 1) / 2 * Screen.height, z);
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
    public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
}

public static class Application
{
    static string data;
    public static string persistentDataPath { get => data ??= Path.GetFullPath("PicoParkData"); set => data = value; }
    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static void Quit() => Engine.QuitRequested = true;
}

// Kept as escaped key=value lines in PlayerPrefs.txt, written on every change, reread when persistentDataPath changes.
public static class PlayerPrefs
{
    static Dictionary<string, string> d;
    static string from;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
    static Dictionary<string, string> D
    {
        get
        {
            if (from == FilePath) return d;
            from = FilePath;
            return d = (File.Exists(from) ? File.ReadAllLines(from) : new string[0]).Select(l => l.Split('='))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
        }
    }
    public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key), out var i) ? i : defaultValue;
    public static void SetInt(string key, int value) => SetString(key, value.ToString());
    public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) ? v : defaultValue;
    /// <summary>
    /// Each call writes the whole file at once, whereas Unity keeps changes in memory until Save or
    /// quitting.
    /// </summary>
    public static void SetString(string key, string value) { D[key] = value; Save(); }
    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, D.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
    }
}

public static class Resources
{
    public static Object Load(string path) => Engine.assets.GetValueOrDefault(path);
    /// <summary>
    /// A missing path asked for as a Sprite gives a new empty Sprite named after the last path
    /// segment, where Unity's Load returns null.
    /// </summary>
    public static T Load<T>(string path) where T : Object => Load(path) switch
    {
        T t => t,
        GameObject g when typeof(Component).IsAssignableFrom(typeof(T)) => g.GetComponent<T>(),
        null when typeof(T) == typeof(Sprite) => new Sprite { name = path.Split('/').Last() } as T,
        _ => null
    };
}

public class Texture : Object { }
public class Sprite : Object { }
public class AudioClip : Object { }
public class Material : Object
{
    readonly Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material[] materials = new Material[1];
    public Material material { get => materials.FirstOrDefault(); set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; } }
}
public class MeshRenderer : Renderer { }
public class LineRenderer : Renderer
{
    Vector3[] points = new Vector3[2];
    public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
    public void SetPosition(int index, Vector3 position)
    {
        if (index >= points.Length) positionCount = index + 1;
        points[index] = position;
    }
}

public class Animator : Behaviour { public void Play(string stateName) => Console.WriteLine("Animator.Play " + stateName); }
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public void Play() => Console.WriteLine("AudioSource.Play " + clip?.name);
}
