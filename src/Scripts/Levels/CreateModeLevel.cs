/*
 * One park entry in the create-mode list. Init names the GameObject and its label after the park
 * and shows it. Clicking the entry opens the park in CreateModeScene in create mode. The delete
 * button hands this entry to the scene's LevelManager as deleteLevel. DeleteLevel removes the park
 * file and then the entry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;

/// <summary>
/// 创造模式列表里的一个乐园
/// </summary>
public class CreateModeLevel : MonoBehaviour
{
    [LabelText("乐园名字")]
    public Text levelNameText;
    [LabelText("删除按钮")]
    public Button deleteBtn;

    public void InitCreatLevel(string levelName)
    {
        name = levelName;
        levelNameText.text = levelName;
        gameObject.SetActive(true);

        GetComponent<Button>().onClick.AddListener(() =>
        {
            // Reads the GameObject's name, which Init set to the park name.
            ParkGlobalManager.Instance.levelName = name;
            ParkGlobalManager.Instance.isCreateMode = true;
            SceneManager.LoadScene("CreateModeScene");
        });
        deleteBtn.onClick.AddListener(() =>
        {
            LevelManager levelManager = FindObjectOfType<LevelManager>();
            levelManager.deleteLevel = this;
            levelManager.DeleteCreatLevel();
        });
    }

    public IEnumerator DeleteLevel()
    {
        // The nested coroutine runs to its end first, so the entry is destroyed only after the
        // file is gone.
        yield return ParkGlobalManager.Instance.configManager.DeleteCreateLevel(name);
        Destroy(gameObject);
    }
}
