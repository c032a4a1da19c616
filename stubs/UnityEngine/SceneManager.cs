// Plain stand-in for Unity's SceneManager, which can't be had here.
namespace UnityEngine.SceneManagement;

public struct Scene { public string name { get; internal set; } }
public static class SceneManager
{
    public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
}
