/*
 * Implements a delay item. Its paired DelayerInputHole receives the incoming signal and calls
 * InvokeDelay on each change, which starts one of two coroutines chosen in Start by delayType. The
 * connect variant waits DelayTime seconds and then outputs the captured input. The disconnect
 * variant outputs the input at once and returns it to 0 after DelayTime. While a run is in
 * progress, isDelaying blocks new runs; each run rechecks the input at its end and starts another
 * if it changed. Material tweens animate the baseboard, time edge and sandclocks over the same
 * span, and DelayTime is edited as whole seconds plus tenths.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Delayer : ItemInput
{
    public DelayerInputHole delayerHole;
    private float m_delayTime;
    public DelayType delayType;
    public Text delayTimeText, outputValueText;
    public Transform baseboard;
    public Transform sandclockUp, sandclockDown;
    public Transform timeEdge;
    private class Counter  //计数器
    {
        public Button plus, minus;
        public Text digit;
        public int digitValue;
        public void Init(float m_value, int place)
        {
            plus.onClick.RemoveAllListeners();
            minus.onClick.RemoveAllListeners();
            plus.onClick.AddListener(() =>
            {
                SetDigit(1);
            });
            minus.onClick.AddListener(() =>
            {
                SetDigit(-1);
            });
            // Scales the time by 10 before extracting a digit, so place 0 yields whole seconds and
            // place 1 tenths; 3.5 becomes 35, giving 3 and 5.
            digitValue = (int)((Mathf.Abs(m_value * 10) / (10f / Mathf.Pow(10, place)) % 10));
            digit.text = digitValue.ToString();
        }

        private void SetDigit(int value)
        {
            digitValue = Mathf.Clamp(digitValue + value, 0, 9);
            digit.text = digitValue.ToString();
        }
    }
    private Counter[] counters;
    public float DelayTime
    {
        get => m_delayTime;
        set
        {
            m_delayTime = value;
            delayTimeText.text = value.ToString();
        }
    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            outputValueText.text = value.ToString();
        }
    }

    /// <summary>
    /// These are material instances taken from each renderer in Start; the tweens write their
    /// "ChangeRange" float.
    /// </summary>
    private Material baseboardMat, sandclockUpMat, sandclockDownMat, timeEdgeMat;
    public enum DelayType
    {
        connect,
        disconnect
    }

    public void InvokeDelay()
    {
        // A change that arrives during a run is not queued here; the running coroutine compares
        // the input when it finishes instead.
        if (isDelaying) return;
        isDelaying = true;
        // m_startDelay stays null until Start assigns it, so calls made before then start nothing.
        m_startDelay?.Invoke(delayerHole);
    }

    private int diffValue;

    private Action<DelayerInputHole> m_startDelay; 
    private bool isDelaying;

    public IEnumerator SetConnectDelayValue()
    {
        yield return new WaitForEndOfFrame();  //等待1帧，确保节点全部加载
        // The input is captured once, so later changes during the delay do not alter what this run
        // outputs.
        diffValue = delayerHole.GetSignalValue;
        // signalText shows the pending input during the delay and is reset to "0" once that input
        // is output.
        signalText.text = diffValue.ToString();
        // All four tweens and the wait share DelayTime, so the countdown and the animation finish
        // together; with DelayTime 3, the text counts 3→0 while ChangeRange goes 2→-1.
        DOTween.To((value) =>
        {
            delayTimeText.text = value.ToString();

        }, DelayTime, 0, DelayTime);
        DOTween.To((value) =>
        {
            baseboardMat.SetFloat("ChangeRange", value);
            timeEdgeMat.SetFloat("ChangeRange", value);
        }, 2, -1, DelayTime);
        DOTween.To((value) =>
        {
            sandclockUpMat.SetFloat("ChangeRange", value);
        }, 0.13f, 0.227f, DelayTime);
        DOTween.To((value) =>
        {
            sandclockDownMat.SetFloat("ChangeRange", value);
        }, -0.654f, -0.780f, DelayTime);

        yield return new WaitForSeconds(DelayTime);

        SetSignalValue = diffValue;
        signalText.text = "0";
        isDelaying = false;
        if (delayerHole.GetSignalValue != diffValue) InvokeDelay(); //延时中输入又变了，按新输入再延时
    }

    public IEnumerator SetDisconnectDelayValue()
    {
        yield return new WaitForEndOfFrame();  //等待1帧，确保节点全部加载
        diffValue = delayerHole.GetSignalValue;
        // Disconnect mode forwards the input immediately, and its tweens run in reverse of the
        // connect animation.
        SetSignalValue = diffValue;
        DOTween.To((value) =>
        {
            delayTimeText.text = value.ToString();

        }, DelayTime, 0, DelayTime);
        DOTween.To((value) =>
        {
            baseboardMat.SetFloat("ChangeRange", value);
            timeEdgeMat.SetFloat("ChangeRange", value);
        }, -1, 2, DelayTime);
        DOTween.To((value) =>
        {
            sandclockUpMat.SetFloat("ChangeRange", value);
        }, 0.227f, 0.13f, DelayTime);
        DOTween.To((value) =>
        {
            sandclockDownMat.SetFloat("ChangeRange", value);
        }, -0.780f, -0.654f, DelayTime);

        yield return new WaitForSeconds(DelayTime);

        // The change check is taken before diffValue is zeroed; afterwards it would compare
        // against 0 instead of the captured input.
        bool changed = delayerHole.GetSignalValue != diffValue;
        // The chained assignment sets diffValue to 0 and then outputs 0.
        SetSignalValue = diffValue = 0;
        isDelaying = false;
        if (changed) InvokeDelay(); //延时中输入又变了，按新输入再延时
    }

    protected override void Start()
    {
        base.Start();
        baseboardMat = baseboard.GetComponent<MeshRenderer>().materials[0];
        sandclockUpMat = sandclockUp.GetComponent<MeshRenderer>().materials[0];
        sandclockDownMat = sandclockDown.GetComponent<MeshRenderer>().materials[0];
        timeEdgeMat = timeEdge.GetComponent<MeshRenderer>().materials[0];
        counters = new Counter[2];
        for (int i = 0; i < counters.Length; i++)
        {
            counters[i] = new Counter();
        }
        // The default delay is 3 seconds.
        DelayTime = 3;
        // The coroutine is chosen once here, so changing delayType after Start has no effect.
        switch (delayType)
        {
            case DelayType.connect:
                m_startDelay = (DelayerInputHole delayerHole) =>
                {
                    StartCoroutine(SetConnectDelayValue());
                };
                break;
            case DelayType.disconnect:
                m_startDelay = (DelayerInputHole delayerHole) =>
                {
                    StartCoroutine(SetDisconnectDelayValue());
                };
                break;
        }
    }

    public override void ShowItemInfo()
    {
        string itemName = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoName;
        string infoContent = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoContent;

        ParkGameManager.Instance.OpenItemInfoUI(itemName, infoContent, modelName: "delayer",
            (Transform tf) =>
            {
                for (int i = 0; i < counters.Length; i++)
                {
                    counters[i].digit = tf.GetChild(i).Find("digit").GetChild(0).GetComponent<Text>();
                    counters[i].plus = tf.GetChild(i).Find("plus").GetComponent<Button>();
                    counters[i].minus = tf.GetChild(i).Find("minus").GetComponent<Button>();
                    // Counter 0 edits whole seconds and counter 1 edits tenths.
                    counters[i].Init(DelayTime, i);
                }
                ParkGameManager.Instance.closeMenuMaskBtn.onClick.RemoveAllListeners();
                ParkGameManager.Instance.closeMenuMaskBtn.onClick.AddListener(() =>
                {
                    // Digits 2 and 5 give 2.5 s. Digits 0 and 0 give 0, which is raised to 0.1 s
                    // with a tip, so the delay is never zero.
                    DelayTime = counters[0].digitValue + counters[1].digitValue * 0.1f;
                    if(DelayTime < 0.1f)
                    {
                        ParkGameManager.Instance.ShowFloatTips("延时时间不能为0");
                        DelayTime = 0.1f;
                    }
                });
                tf.gameObject.SetActive(true);
            });
    }

    public override void TileUnRelate()
    {
        base.TileUnRelate();
        // The hole is a separate item whose on-board flag follows the delayer: cleared here and
        // set again in SetTiles.
        delayerHole.isOnBoard = false;
    }

    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        delayerHole.isOnBoard = true;
    }

    public override void DiscardItem()
    {
        base.DiscardItem();
        // The hole is discarded together with the delayer.
        delayerHole.DiscardItem();
    }

    public override IEnumerator RefreshLine()
    {
        // Starts line refreshes on the hole's own MonoBehaviour and, through the base, on the
        // delayer. It then finishes after one frame without waiting for either.
        delayerHole.StartCoroutine(delayerHole.RefreshLine());
        StartCoroutine(base.RefreshLine());
        yield return null;
    }

    /// <summary>
    /// ToString and float.Parse both use the current culture.
    /// </summary>
    public override string SaveState() { return DelayTime.ToString(); }
    public override void LoadState(string value)
    {
        DelayTime = float.Parse(value);
    }
}
