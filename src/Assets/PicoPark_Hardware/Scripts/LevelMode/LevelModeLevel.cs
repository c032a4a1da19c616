/*
 * Sets up one level-mode button. Init turns the lock and done marks on or off and loads the
 * thumbnail sprite from Resources. Only an unlocked button gets a click handler. That handler
 * records the level in ParkGlobalManager, leaves create mode and loads LevelModeScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 关卡模式的一个关卡按钮（运行时挂到章节的关卡按钮上）
/// </summary>
public class LevelModeLevel : MonoBehaviour
{
    string m_level;

    public void InitMyLevel(string level, string thumb, bool isLock, bool isDone)
    {
        m_level = level;
        transform.Find("lock").gameObject.SetActive(isLock);
        transform.Find("done").gameObject.SetActive(isDone);
        transform.Find("thumb").GetComponent<Image>().sprite = Resources.Load<Sprite>(thumb);

        // A locked level gets no listener, so clicking it does nothing.
        if (!isLock) GetComponent<Button>().onClick.AddListener(OpenLevel);
    }

    void OpenLevel()
    {
        ParkGlobalManager.Instance.levelName = m_level;
        ParkGlobalManager.Instance.isCreateMode = false;
        // The level being played is tracked as an empty GameObject named after the level and kept
        // across scene loads; LevelModeControl builds its done key from this name.
        ParkGlobalManager.Instance.currLevel = new GameObject(m_level);
        DontDestroyOnLoad(ParkGlobalManager.Instance.currLevel);
        SceneManager.LoadScene("LevelModeScene");
    }
}
