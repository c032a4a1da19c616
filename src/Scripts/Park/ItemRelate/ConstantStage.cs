/*
 * Provides a constant-value input item. Placing it hands the game manager a callback, via
 * AddConstantCall, that copies Constant into the signal, and leaving the tiles removes that
 * callback. In the info panel, two digit counters supply tens and ones and a toggle supplies the
 * sign, so the editable range is -99 to 99. The new value is written back only when the shared
 * close-mask button is clicked. Constant starts at 1, is shown in constantValueTxt, and is saved
 * and loaded as integer text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConstantStage : ItemInput
{
    private int m_constant;
    public Text constantValueTxt;
    private Action m_addConstantCall;
    private class Counter  //计数器
    {
        public Button plus, minus;
        public Text digit;
        public int digitValue;
        public void Init(int m_value, int place)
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
            // Extracts one decimal digit of |m_value|: place 0 divides by 10 (tens) and place 1 by
            // 1 (ones). For 47 this gives 4.7 % 10 → 4 and 47 % 10 → 7. For 123, place 0 gives
            // 12.3 % 10 → 2, so only the last two digits survive.
            digitValue = (int)(Mathf.Abs(m_value) / (10f / Mathf.Pow(10, place)) % 10);
            digit.text = digitValue.ToString();
        }

        private void SetDigit(int value)
        {
            // Each digit stays within 0–9, so clicks past either end change nothing.
            digitValue = Mathf.Clamp(digitValue + value, 0, 9);
            digit.text = digitValue.ToString();
        }
    }
    private Counter[] counters;
    private Toggle changeSignTog;
    private Text signText;
    public int Constant
    {
        get => m_constant;
        set
        {
            m_constant = value;
            constantValueTxt.text = value.ToString();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_addConstantCall = () =>
        {
            SetSignalValue = Constant;
        };
    }

    protected override void Start()
    {
        base.Start();
        // Counter 0 is the tens digit and counter 1 the ones digit. Their buttons and text are
        // bound only when the info panel opens.
        counters = new Counter[2];
        for (int i = 0; i < counters.Length; i++)
        {
            counters[i] = new Counter();
        }
        Constant = 1;
    }

    public override void ShowItemInfo()
    {
        string itemName = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoName;
        string infoContent = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoContent;
        // Mathf.Sign returns 1 for 0, so a constant of 0 opens with "+". The lambdas below capture
        // m_sign, so toggle changes reach the close-button listener.
        int m_sign = (int)Mathf.Sign(m_constant);
        ParkGameManager.Instance.OpenItemInfoUI(itemName, infoContent, modelName: "constant",
            (Transform tf) =>
            {
                // Child 0 of the panel root is the sign toggle with its "Text" label; children 1
                // and 2 hold the tens and ones counters.
                signText = tf.GetChild(0).Find("Text").GetComponent<Text>();
                changeSignTog = tf.GetChild(0).GetComponent<Toggle>();
                //修改信息
                signText.text = m_sign > 0 ? "+" : "-";
                changeSignTog.isOn = (m_sign > 0);
                //改符
                changeSignTog.onValueChanged.RemoveAllListeners();
                changeSignTog.onValueChanged.AddListener((bool sign) =>
                {
                    signText.text = sign ? "+" : "-";
                    m_sign = sign ? 1 : -1;
                });

                for (int i = 0; i < counters.Length; i++)
                {
                    counters[i].digit = tf.GetChild(i + 1).Find("digit").GetChild(0).GetComponent<Text>();
                    counters[i].plus = tf.GetChild(i + 1).Find("plus").GetComponent<Button>();
                    counters[i].minus = tf.GetChild(i + 1).Find("minus").GetComponent<Button>();
                    counters[i].Init(Constant, i);
                }
                
                // The close button is shared, so its listeners are replaced and closing applies
                // only this item's edits.
                ParkGameManager.Instance.closeMenuMaskBtn.onClick.RemoveAllListeners();
                ParkGameManager.Instance.closeMenuMaskBtn.onClick.AddListener(() =>
                {
                    // Sign -1 with digits 4 and 7 gives -(4*10 + 7) = -47.
                    Constant = m_sign * (counters[0].digitValue * 10 + counters[1].digitValue);
                });
                tf.gameObject.SetActive(true);
            });
    }

    public override string SaveState()
    {
        return Constant.ToString();
    }

    public override void LoadState(string value)
    {
        Constant = Int32.Parse(value);
    }

    public override void TileUnRelate()
    {
        base.TileUnRelate();
        if (ParkGameManager.Instance.constantCall.Contains(m_addConstantCall))
        {
            ParkGameManager.Instance.constantCall.Remove(m_addConstantCall);
        }
    }
    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        ParkGameManager.Instance.AddConstantCall(m_addConstantCall);
    }
}
