/*
 * Controls the park edit/run scene through a static Instance. Awake sets the instance and the UI
 * scaling. Start collects sibling managers, builds the board and loads the level. Items register
 * callbacks in three lists, and StartRunMode calls them in order: constants, then hardware, then
 * rigidbody constraints. That happens after it saves temporarySave and switches the panels.
 * StopRunMode reloads the scene. The item-info UI passes a per-model menu to a callback only in
 * create mode, and LimitExceeded shows its popup at most once per manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;

public class ParkGameManager : MonoBehaviour
{
    public static ParkGameManager Instance;

    [HideInInspector]
    public List<Action> constantCall = new List<Action>();
    [HideInInspector]
    public List<Action> hardWareItemCall = new List<Action>();
    [HideInInspector]
    public List<Action> rigidbodyConstraintsCall = new List<Action>();

    [Sirenix.OdinInspector.LabelText("编辑模式")]
    public Transform editorStatePanel;
    [Sirenix.OdinInspector.LabelText("运行模式")]
    public Transform playStatePanel;

    [Sirenix.OdinInspector.LabelText("运行按钮")]
    public Button runBtn;
    [Sirenix.OdinInspector.LabelText("停止按钮")]
    public Button stopBtn;

    [Sirenix.OdinInspector.LabelText("关卡名")]
    public Text levelName;

    [Sirenix.OdinInspector.LabelText("关闭线Mask")]
    public Button closeLineMaskBtn;

    [HideInInspector]
    public HardwareManager hardwareManager;
    [HideInInspector]
    public BoardManager boardManager;
    [HideInInspector]
    public InputManager inputManager;
    [HideInInspector]
    public LevelModeControl levelModeControl;
    [HideInInspector]
    public CoroutineManager coroutineManager;

    [Sirenix.OdinInspector.LabelText("飘字")]
    public Text floatTips;

    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("物体信息UI")]
    public Transform ItemInfoCanvas;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("物体名称")]
    public Text ItemInfoName;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("物体描述")]
    public Text ItemInfoContent;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("音符选单")]
    public Transform noteMenu;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("常数选单")]
    public Transform constantMenu;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("结算模块选单")]
    public Transform settleCounterMenu;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("车方向选单")]
    public Transform carMenu;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("延时器选单")]
    public Transform delayerMenu;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("Mask")]
    public Button closeMenuMaskBtn;

    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("飘字提示")]
    public GameObject levelModeDisableTips;

    [Sirenix.OdinInspector.LabelText("不可连接点的材质")]
    public Material cantWireMat;

    public Camera UICamera;
    public Canvas UICanvas;

    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("数值非法弹窗")]
    public GameObject LimitExceededTipsObj;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("数值非法弹窗文字")]
    public Text LimitExceededTipsText;
    [Sirenix.OdinInspector.BoxGroup("物体信息UI相关")]
    [Sirenix.OdinInspector.LabelText("数值非法弹窗按钮")]
    public Button LimitExceededTipsBtn;
    /// <summary>
    /// Set by the first LimitExceeded call and not cleared in this class; the scene reload in
    /// StopRunMode gives a fresh manager.
    /// </summary>
    private bool isShowLimitExceededTips;

    /// <summary>
    /// Set true by StartRunMode before the event broadcast and the callbacks.
    /// </summary>
    public bool runMode = false;

    /// <summary>
    /// 添加全局常数回调方法
    /// </summary>
    /// <param name="action"></param>
    public void AddConstantCall(System.Action action)
    {
        // Delegates with the same method and target compare equal, so registering one handler
        // twice has no effect.
        if (constantCall.Contains(action))
        {
            return;
        }
        constantCall.Add(action);
    }

    /// <summary>
    /// 添加集合方块硬件逻辑回调
    /// </summary>
    /// <param name="action"></param>
    public void AddHardWareItemCall(System.Action action)
    {
        if (hardWareItemCall.Contains(action))
        {
            return;
        }
        hardWareItemCall.Add(action);
    }

    /// <summary>
    /// 添加隔板与投石机的回调
    /// </summary>
    /// <param name="action"></param>
    public void AddRigidbodyConstraintsCall(System.Action action)
    {
        if (rigidbodyConstraintsCall.Contains(action))
        {
            return;
        }
        rigidbodyConstraintsCall.Add(action);
    }

    private void Awake()
    {
        // A destroyed manager compares equal to null under Unity's operator, so after a scene
        // reload the new manager takes over.
        if (Instance == null)
        {
            Instance = this;
        }

        CanvasScaler UIScaler = UICanvas.GetComponent<CanvasScaler>();
        float phoneScale = (float)Screen.height / Screen.width;

        // Screens taller than 16:9 match height (1), others match width (0). For example,
        // 2340/1080 ≈ 2.17 matches height, while 1920/1080 equals 16/9 and matches width.
        UIScaler.matchWidthOrHeight = phoneScale > 16f / 9 ? 1 : 0;
    }

    void Start()
    {
        hardwareManager = transform.GetComponent<HardwareManager>();
        boardManager = transform.GetComponent<BoardManager>();
        inputManager = transform.GetComponent<InputManager>();
        coroutineManager = transform.GetComponent<CoroutineManager>();
        // LevelModeControl is optional here and stays null when the component is absent.
        transform.TryGetComponent<LevelModeControl>(out levelModeControl);

        // The temporarySave level shows a single space as its title; SaveLevel later saves under
        // whatever this text holds.
        levelName.text = ParkGlobalManager.Instance.levelName == "temporarySave" ? " " : ParkGlobalManager.Instance.levelName;

        // The board is initialised before the LoadLevel coroutine starts.
        boardManager.InitBoard();
        StartCoroutine(boardManager.LoadLevel());
    }

    /// <summary>
    /// 开启运行模式
    /// </summary>
    public void StartRunMode()
    {
        // Without a BLE connection the settings open and the scene stays in edit mode.
        if (!ParkGlobalManager.Instance.BleConnect)
        {
            ParkGlobalManager.Instance.bLEController.OpenBleSetting();
            return;
        }
        Instance.stopBtn.enabled = false;
        // The stop button stays disabled until the temporarySave coroutine calls back, so a stop
        // cannot reload the scene before the snapshot exists.
        StartCoroutine(boardManager.SaveLevel(true, "temporarySave", () => { stopBtn.enabled = true; }));
        runMode = true;
        EventCenter.Broadcast(EventType.StartRunMode);
        editorStatePanel.gameObject.SetActive(false);
        playStatePanel.gameObject.SetActive(true);

        // Null entries are skipped; the three lists run in this fixed order.
        for (int i = 0; i < constantCall.Count; i++)
        {
            constantCall[i]?.Invoke();
        }
        for (int i = 0; i < hardWareItemCall.Count; i++)
        {
            hardWareItemCall[i]?.Invoke();
        }

        for (int i = 0; i < rigidbodyConstraintsCall.Count; i++)
        {
            rigidbodyConstraintsCall[i]?.Invoke();
        }


        // Tiles are hidden only after all callbacks have run.
        boardManager.tileParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 停止运行：重新加载场景，地图从temporarySave恢复
    /// </summary>
    public void StopRunMode()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// 用标题的名字存档
    /// </summary>
    public void SaveLevel()
    {
        StartCoroutine(boardManager.SaveLevel(true, levelName.text));
    }

    /// <summary>
    /// 返回到选关页面
    /// </summary>
    public void Back()
    {
        if (ParkGlobalManager.Instance.currLevel != null)
        {
            // The current level object is destroyed before leaving, and the name is cleared.
            Destroy(ParkGlobalManager.Instance.currLevel);
        }

        ParkGlobalManager.Instance.levelName = "";
        SceneManager.LoadScene("SelectLevel");
    }

    /// <summary>
    /// 开启物品信息UI
    /// </summary>
    /// <param name="infoName"></param>
    /// <param name="infoContent"></param>
    public void OpenItemInfoUI(string infoName, string infoContent) {
        ItemInfoName.text = infoName;
        ItemInfoContent.text = infoContent;
        ItemInfoCanvas.gameObject.SetActive(true);
    }

    /// <summary>
    /// A call with only two strings binds to the overload above, so the menu lookup runs only when
    /// a model name or callback is given. Unknown names, including the default "", open only the
    /// info text.
    /// </summary>
    public void OpenItemInfoUI(string infoName, string infoContent, string modelName = "", CallBack<Transform> callBack = null)
    {
        OpenItemInfoUI(infoName, infoContent);

        if (ParkGlobalManager.Instance.isCreateMode)
        {
            switch (modelName)
            {
                case "note":
                    callBack?.Invoke(noteMenu);
                    break;
                case "constant":
                    callBack?.Invoke(constantMenu);
                    break;
                case "settleCounter":
                    callBack?.Invoke(settleCounterMenu);
                    break;
                case "car":
                    callBack?.Invoke(carMenu);
                    break;
                case "delayer":
                    callBack?.Invoke(delayerMenu);
                    break;
            }
        }
        else
        {
            // In level mode no menu is offered; a tip is shown instead.
            levelModeDisableTips.SetActive(true);
        }
    }

    /// <summary>
    /// 显示飘字提示
    /// </summary>
    /// <param name="content"></param>
    public void ShowFloatTips(string content)
    {
        Instance.floatTips.text = content;
        // Killing the running fade lets a new tip restart cleanly. The fade goes to alpha 1 over 1
        // s, then a yoyo loop fades back, so the tip takes 2 s in total.
        Instance.floatTips.DOKill();
        Instance.floatTips.DOFade(1, 1).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutExpo);
    }

    public void LimitExceeded(string content, string itemName)
    {
        if (isShowLimitExceededTips)
        {
            return;
        }
        isShowLimitExceededTips = true;
        LimitExceededTipsObj.SetActive(true);
        LimitExceededTipsText.text = "原因：" + content + "\n" + "模块：" + itemName;

        // The popup's button triggers whatever the stop button's listeners do.
        LimitExceededTipsBtn.onClick.AddListener(() =>
        {
            stopBtn.onClick.Invoke();
        });

        playStatePanel.gameObject.SetActive(false);
    }
}
