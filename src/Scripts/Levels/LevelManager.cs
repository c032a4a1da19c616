/*
 * Runs the level-select scene. Start shows the privacy consent first. The Init coroutine then
 * deletes the temporarySave level, fills the level-mode chapters from config and clones one
 * create-mode entry per saved park. PrepareScroll turns chapter widths into normalized start
 * positions. Dragging (OnScrollRect) and the chapter buttons (SetChapter) both read these
 * positions and keep the title strip and the arrow buttons in step. The delete dialog acts on
 * deleteLevel, which must be set before DeleteCreatLevel is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    [Header("关卡模式")]
    public LevelModeChapter[] chapters;
    [Sirenix.OdinInspector.LabelText("关卡模式关卡物体")]
    public GameObject LevelModeItemObj;
    [Header("创造模式")]
    [Sirenix.OdinInspector.LabelText("创造模式关卡物体")]
    public GameObject CreateModeItemObj;

    [Sirenix.OdinInspector.LabelText("删除关卡弹窗")]
    public Transform deleteLevelPanel;
    [HideInInspector]
    public CreateModeLevel deleteLevel;
    [Sirenix.OdinInspector.LabelText("新建创造模式名字")]
    public Text addCreateLevelName;

    [Sirenix.OdinInspector.LabelText("删除关卡按钮（弹窗）")]
    public Button deleteCreatLevelBtn;
    [Sirenix.OdinInspector.LabelText("删除关卡mask")]
    public Button deleteCreatLevelMask;
    [Sirenix.OdinInspector.LabelText("关闭删除弹窗按钮")]
    public Button backDeleteCreatLevelBtn;
    [Sirenix.OdinInspector.LabelText("删除关卡标题")]
    public Text deleteCreatLevelTitle;
    [Sirenix.OdinInspector.LabelText("要删除的关卡名称")]
    public Text deleteCreatLevelName;

    [Sirenix.OdinInspector.LabelText("设置按钮")]
    public Button settingBtn;

    /// <summary>
    /// Number of level-mode entries read by InitLevelModeLevel; UnlockAll loops up to it.
    /// </summary>
    int levelNum;

    //滚动视图
    public ScrollRect scrollRect;
    public ScrollRect titleScroll;
    public Transform canvas;
    /// <summary>
    /// Normalized horizontal start of each chapter, in ascending order, filled by PrepareScroll.
    /// </summary>
    float[] chaptersTransLerp;
    /// <summary>
    /// Index of the chapter currently in view; used as an index into chaptersTransLerp.
    /// </summary>
    int currChapterLerp;
    public Button lastChapterBtn;
    public Button nextChapterBtn;
    /// <summary>
    /// True while a button-started scroll tween runs, so OnScrollRect ignores the scroll events it
    /// causes.
    /// </summary>
    bool isBtnChangeChapter;

    public Transform privacyPanel;
    public Transform firstPrivacyButtons;
    public Button OkBtn;
    public Button showPanel;
    public Scrollbar scrollbar;

    /// <summary>
    /// 新建乐园（创造模式新建关卡）
    /// </summary>
    public void AddPark()
    {
        // An empty name falls back to "MyPark".
        if (addCreateLevelName.text == "")
        {
            addCreateLevelName.text = "MyPark";
        }
        string fileName = ParkGlobalManager.Instance.configManager.SaveLevel(false, addCreateLevelName.text, new List<string>(), null, 0);
        // The returned file name goes into the global levelName, together with the create-mode
        // flag, before the scene switch.
        ParkGlobalManager.Instance.levelName = fileName;
        ParkGlobalManager.Instance.isCreateMode = true;
        SceneManager.LoadScene("CreateModeScene");
    }

    /// <summary>
    /// 初始化关卡模式列表
    /// </summary>
    public void InitLevelModeLevel()
    {
        // Stays false up to and including the first unfinished level; every entry after that one
        // is passed true.
        bool unlockNextLevel = false;
        List<string[]> levelsInfo = ParkGlobalManager.Instance.configManager.ReadLevelModeLevelInfo();
        levelNum = levelsInfo.Count;
        for (int i = 0; i < levelsInfo.Count; i++)
        {
            // Index 2 of the entry keys the done flag; a missing key reads as 0, meaning not done.
            // Index 0 picks the chapter.
            bool isDone = PlayerPrefs.GetInt("levelModeLevelDone" + levelsInfo[i][2]) == 0 ? false : true;
            chapters[int.Parse(levelsInfo[i][0])].AddLevels(levelsInfo[i], unlockNextLevel, isDone);
            if (!isDone)
            {
                unlockNextLevel = true;
            }
            // Chapters are initialised only after the last entry is added, so with an empty list
            // InitLevels is never called.
            if (i == levelsInfo.Count - 1)
            {
                for (int j = 0; j < chapters.Length; j++)
                {
                    chapters[j].InitLevels();
                }
            }
        }
        //滚动视图
        PrepareScroll();
    }

    /// <summary>
    /// 初始化创造模式列表
    /// </summary>
    public void InitCreateModeLevel()
    {
        List<string> levelsName = ParkGlobalManager.Instance.configManager.ReadCreateLevelInfo();

        for (int i = 0; i < levelsName.Count; i++)
        {
            // Clones the template next to itself under the same parent; the template stays in the
            // scene.
            GameObject createModeLevel = Instantiate(CreateModeItemObj, CreateModeItemObj.transform.parent);
            //加载创造模式关卡
            createModeLevel.transform.GetComponent<CreateModeLevel>().InitCreatLevel(levelsName[i]);
        }
    }

    void Start()
    {
        CheckPrivacy();
        StartCoroutine(Init());
    }
    /// <summary>
    /// 初始化关卡内容
    /// </summary>
    /// <returns></returns>
    IEnumerator Init()
    {
        // The deletion finishes before ReadCreateLevelInfo runs, so the create-mode list is read
        // after temporarySave is gone.
        yield return StartCoroutine(ParkGlobalManager.Instance.configManager.DeleteCreateLevel("temporarySave"));
        //初始化关卡模式
        InitLevelModeLevel();

        //初始化创造模式
        InitCreateModeLevel();

        settingBtn.onClick.AddListener(() => { ParkGlobalManager.Instance.bLEController.OpenBleSetting(); });
    }

    /// <summary>
    /// 删除创造模式关卡
    /// </summary>
    public void DeleteCreatLevel()
    {
        // Throws if deleteLevel is null, because its name is read straight away.
        deleteLevelPanel.gameObject.SetActive(true);
        deleteCreatLevelMask.gameObject.SetActive(true);

        deleteCreatLevelTitle.text = "Delete“" + deleteLevel.name + "”？";
        deleteCreatLevelName.text = deleteLevel.name;

        // Old listeners are cleared so that reopening the dialog does not stack handlers for a
        // previous level.
        deleteCreatLevelBtn.onClick.RemoveAllListeners();
        deleteCreatLevelMask.onClick.RemoveAllListeners();
        backDeleteCreatLevelBtn.onClick.RemoveAllListeners();

        // Confirm runs the level's DeleteLevel coroutine on this manager; cancel and the mask only
        // clear deleteLevel and hide the dialog.
        deleteCreatLevelBtn.onClick.AddListener(() => { StartCoroutine(deleteLevel.DeleteLevel()); deleteLevelPanel.gameObject.SetActive(false); deleteCreatLevelMask.gameObject.SetActive(false); });
        backDeleteCreatLevelBtn.onClick.AddListener(() => { deleteLevel = null; deleteLevelPanel.gameObject.SetActive(false); deleteCreatLevelMask.gameObject.SetActive(false); });
        deleteCreatLevelMask.onClick.AddListener(() => { deleteLevel = null; deleteLevelPanel.gameObject.SetActive(false); deleteCreatLevelMask.gameObject.SetActive(false); });
    }

    /// <summary>
    /// 解锁（已通关）所有关卡
    /// </summary>
    public void UnlockAll()
    {
        for (int i = 0; i < levelNum; i++)
        {
            PlayerPrefs.SetInt("levelModeLevelDone" + i, 1);
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void OnScrollRect(Vector2 value)
    {
        if (isBtnChangeChapter)
        {
            return;
        }
        // Because the starts are ascending, this keeps the last chapter whose start is at or below
        // value.x.
        for (int i = 0; i < chaptersTransLerp.Length; i++)
        {
            if (value.x >= chaptersTransLerp[i])
            {
                currChapterLerp = i;
            }
        }
        // The title strip moves to index/(count-1); with 3 chapters, index 1 gives 0.5.
        titleScroll.DOHorizontalNormalizedPos((float)currChapterLerp / (chaptersTransLerp.Length - 1), 0.2f);

        // The arrows are disabled at the first and last chapter, which keeps SetChapter inside the
        // array.
        lastChapterBtn.enabled = (currChapterLerp != 0);
        nextChapterBtn.enabled = (currChapterLerp != chaptersTransLerp.Length - 1);
    }

    public void PrepareScroll()
    {
        float canvasWidth = canvas.GetComponent<RectTransform>().rect.width;
        float scrollRectWidth = scrollRect.transform.GetComponent<RectTransform>().rect.width;

        float currTrans = 0;

        chaptersTransLerp = new float[chapters.Length];

        for (int i = 0; i < chapters.Length; i++)
        {
            float currChapterWidth = chapters[i].transform.GetComponent<RectTransform>().rect.width;

            //计算每一章节距离进度条左端的百分比
            chaptersTransLerp[i] = Mathf.InverseLerp(0, scrollRectWidth, currTrans);
            // Each chapter adds its own width plus a gap of one sixth of the canvas width. For
            // example, with a canvas of 1080, a scroll view of 3000 and chapters 1000 wide, the
            // starts are 0, 1180/3000 ≈ 0.393 and 2360/3000 ≈ 0.787. InverseLerp clamps anything
            // past 3000 to 1.
            currTrans += currChapterWidth + (0.16666667f * canvasWidth);
            Debug.Log(i + ":" + chaptersTransLerp[i]);
        }

        //让章节名称与章节一一对应
        Vector2 deltaSize = new Vector2(canvasWidth, 0);
        for (int i = 0; i < titleScroll.transform.childCount; i++)
        {
            // Every title child gets a sizeDelta of (canvas width, 0), so the title pages match
            // the index/(count-1) positions.
            titleScroll.transform.GetChild(i).GetComponent<RectTransform>().sizeDelta = deltaSize;
        }
        titleScroll.DOHorizontalNormalizedPos(0, 0.05f);

        lastChapterBtn.enabled = (currChapterLerp != 0);
        nextChapterBtn.enabled = (currChapterLerp != chaptersTransLerp.Length - 1);
    }

    public void SetChapter(int value)
    {
        isBtnChangeChapter = true;
        // value is an offset such as +1 or -1; the index is not range-checked here.
        currChapterLerp += value;

        lastChapterBtn.enabled = false;
        nextChapterBtn.enabled = false;

        titleScroll.DOHorizontalNormalizedPos((float)currChapterLerp / (chaptersTransLerp.Length - 1), 0.2f);
        // The 0.002 offset lands the view just past the chapter's start, so the >= test in
        // OnScrollRect still picks this chapter. The buttons and the guard are restored only when
        // the tween completes.
        scrollRect.DOHorizontalNormalizedPos(chaptersTransLerp[currChapterLerp] + 0.002f, 0.2f).OnComplete(() =>
        {
            isBtnChangeChapter = false;
            lastChapterBtn.enabled = (currChapterLerp != 0);
            nextChapterBtn.enabled = (currChapterLerp != chaptersTransLerp.Length - 1);
        });
    }

    private void CheckPrivacy()
    {
        // A "privacy" value of 0 means consent has not been given yet; the panel's "Yes" and "No"
        // children are used only in that case.
        if (PlayerPrefs.GetInt("privacy", 0) == 0)
        {
            firstPrivacyButtons.gameObject.SetActive(true);
            privacyPanel.gameObject.SetActive(true);
            Button exitBtn = firstPrivacyButtons.Find("No").GetComponent<Button>();
            Button agreeBtn = firstPrivacyButtons.Find("Yes").GetComponent<Button>();
            scrollbar.value = 1;
            exitBtn.onClick.AddListener(() =>
            {
                privacyPanel.gameObject.SetActive(false);
                // Declining closes the panel and quits.
                Application.Quit();
            });
            agreeBtn.onClick.AddListener(() =>
            {
                PlayerPrefs.SetInt("privacy", 1);
                privacyPanel.gameObject.SetActive(false);
                firstPrivacyButtons.gameObject.SetActive(false);
                // After agreeing, the call runs again and takes the else branch, so later views
                // use the single OK button.
                CheckPrivacy();
            });
        }
        else
        {
            OkBtn.gameObject.SetActive(true);
            OkBtn.onClick.AddListener(() =>
            {
                privacyPanel.gameObject.SetActive(false);
            });
        }

        showPanel.onClick.AddListener(() =>
        {
            scrollbar.value = 1;
            privacyPanel.gameObject.SetActive(true);
        });
    }
}
