/*
 * SettleCounter is the goal item: it compares its incoming signal with a target value that the
 * player sets in a menu using a sign toggle and three digit counters. When the signal equals the
 * target, GameEnd is scheduled 0.5 seconds later, and if the signal changes to another value
 * before then, the call is cancelled. GameEnd plays the current style's animation and, in level
 * mode, ends the level. The style decides which of six display objects is shown and which Text
 * shows the target. Start must run before ShowItemInfo or LoadState, because it builds the
 * counters and the style arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettleCounter : ItemOutput
{
    /// <summary>
    /// The target value; set from the menu, it stays within -999..999.
    /// </summary>
    int m_value;
    Text showValue;
    public Text showInputValue;

    /// <summary>
    /// The three counters are, in order, the hundreds, tens and units digits.
    /// </summary>
    Counter[] counters;

    Toggle changeSignTog;
    Text signText;

    public Transform styleRocket;
    public Transform styleGodzilla;
    public Transform styleVolcano;
    public Transform styleDonky;
    public Transform styleLaser;
    public Transform styleFlower;

    public LineRenderer laserLine;
    public Transform laserFire;
    public Transform laserEnd;

    public Text rocketValueTxt;
    public Text godzillaValueTxt;
    public Text volcanoValueTxt;
    public Text donkyValueTxt;
    public Text laserValueTxt;
    public Text flowerValueTxt;


    /// <summary>
    /// Both arrays are indexed by the SettleStyle value, so their order must match the enum.
    /// </summary>
    Transform[] styleTrans;
    Text[] showText;

    SettleStyle currStyle;

    Animator rocketAnim;
    Animator godzillaAnim;
    Animator volcanoAnim;
    Animator donkyAnim;
    Animator flowerAnim;

    bool checkLaser;

    public int SetValue
    {
        // Only the current style's Text is written; ChooseStyle just points showValue at the new
        // Text, so that Text is filled at the next SetValue.
        set
        {
            m_value = value;
            showValue.text = value.ToString();
        }
    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            showInputValue.text = GetSignalValue.ToString();

            //如果目前正在檢查遊戲結束
            if (IsInvoking("GameEnd"))
            {
                if (GetSignalValue != m_value)
                {
                    CancelInvoke("GameEnd");
                }
            }
            else
            {
                if (GetSignalValue == m_value)
                {
                    Invoke("GameEnd", 0.5f);
                }
            }
        }
    }

    void GameEnd()
    {
        ShowGameEndAnim();

        //關卡模式的遊戲結束
        if (ParkGameManager.Instance.levelModeControl)
        {
            ParkGameManager.Instance.levelModeControl.GameEnd();
        }
    }

    /// <summary>
    /// The Animator is fetched again on every call. The laser style has no animation; instead it
    /// turns on the beam that Update aims.
    /// </summary>
    void ShowGameEndAnim()
    {
        switch (currStyle)
        {
            case SettleStyle.rocket:
                rocketAnim = styleRocket.GetComponent<Animator>();
                rocketAnim.Play("Rocket_Right_Animation");
                break;
            case SettleStyle.godzilla:
                godzillaAnim = styleGodzilla.GetComponent<Animator>();
                godzillaAnim.Play("godzilla_Hit_PenHuo");
                break;
            case SettleStyle.volcano:
                volcanoAnim = styleVolcano.GetComponent<Animator>();
                volcanoAnim.Play("EnigmaPark_volcano_low_Animation");
                break;
            case SettleStyle.donky:
                donkyAnim = styleDonky.GetComponent<Animator>();
                donkyAnim.Play("Donkykung_Animation");
                break;
            case SettleStyle.laser:
                checkLaser = true;
                laserLine.gameObject.SetActive(true);
                break;
            case SettleStyle.flower:
                flowerAnim = styleFlower.GetComponent<Animator>();
                flowerAnim.Play("flower_01");
                break;
        }
    }


    private void Update()
    {
        if (checkLaser)
        {
            // The aim point is 0.1 above laserEnd, and the vector is normalized after that offset
            // is added.
            Vector3 direction = Vector3.Normalize(laserEnd.position - laserLine.transform.position + Vector3.up * 0.1f);
            if (Physics.Raycast(new Ray(laserLine.transform.position, direction), out RaycastHit hit))
            {
                Debug.Log("hi4");
                // The beam length is measured from laserLine's grandparent to the hit point, and
                // the line's second point is set that far along local -x.
                float m_length = (hit.point - laserLine.transform.parent.parent.position).magnitude;
                laserLine.SetPosition(1, new Vector3(-m_length, 0, 0));
                laserFire.gameObject.SetActive(true);
                laserFire.position = hit.point;
            }
            else
            {
                // When nothing is hit, the fire effect is hidden but the line keeps its last
                // length.
                laserFire.gameObject.SetActive(false);
            }
        }
    }


    protected override void Start()
    {
        base.Start();

        // The counters are created once, and their UI elements are bound again each time the menu
        // opens.
        counters = new Counter[3];
        for (int i = 0; i < counters.Length; i++)
        {
            counters[i] = new Counter();
        }
        styleTrans = new Transform[] { styleRocket, styleGodzilla, styleVolcano, styleDonky, styleLaser, styleFlower };
        showText = new Text[] { rocketValueTxt, godzillaValueTxt, volcanoValueTxt, donkyValueTxt, laserValueTxt, flowerValueTxt };

        // Style 0 is rocket.
        ChooseStyle(0);
    }

    public override void ShowItemInfo()
    {
        string infoName = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoName;
        string infoContent = ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoContent;


        // Mathf.Sign(0) returns 1, so a target of 0 shows "+".
        int m_sign = (int)Mathf.Sign(m_value);
        ParkGameManager.Instance.OpenItemInfoUI(infoName, infoContent, "settleCounter", (tf) =>
        {
            // The panel must follow this layout: child 0 is the sign toggle and children 1 to 3
            // are the digit rows, each with digit, plus and minus. stylesPanel has one child per
            // style, in enum order.
            Transform m_NumbersPanel = tf.Find("numbersPanel");
            signText = m_NumbersPanel.GetChild(0).Find("Text").GetComponent<Text>();
            changeSignTog = m_NumbersPanel.GetChild(0).GetComponent<Toggle>();

            signText.text = m_sign > 0 ? "+" : "-";
            changeSignTog.isOn = m_sign > 0;
            changeSignTog.onValueChanged.RemoveAllListeners();
            changeSignTog.onValueChanged.AddListener((sign) =>
            {
                signText.text = sign ? "+" : "-";
                m_sign = sign ? 1 : -1;
            });

            for (int i = 0; i < counters.Length; i++)
            {
                counters[i].digit = m_NumbersPanel.GetChild(i + 1).Find("digit").GetChild(0).GetComponent<Text>();
                counters[i].plus = m_NumbersPanel.GetChild(i + 1).Find("plus").GetComponent<Button>();
                counters[i].minus = m_NumbersPanel.GetChild(i + 1).Find("minus").GetComponent<Button>();
                counters[i].Init(m_value, i);
            }



            ParkGameManager.Instance.closeMenuMaskBtn.onClick.RemoveAllListeners();
            // The target is only applied when the close mask is clicked. For example, sign -1 with
            // digits 0, 4, 2 gives -42.
            ParkGameManager.Instance.closeMenuMaskBtn.onClick.AddListener(() =>
            {
                SetValue = m_sign * (counters[0].digitValue * 100 + counters[1].digitValue * 10 + counters[2].digitValue);
            });

            Transform m_stylesPanel = tf.Find("stylesPanel");

            for (int i = 0; i < m_stylesPanel.childCount; i++)
            {
                int index = i;
                //當前是選這個風格
                m_stylesPanel.GetChild(index).Find("check").gameObject.SetActive(index == (int)currStyle);

                Button m_btn = m_stylesPanel.GetChild(index).GetComponent<Button>();
                m_btn.onClick.RemoveAllListeners();
                m_btn.onClick.AddListener(() =>
                {
                    ChooseStyle(index);

                    for (int j = 0; j < m_stylesPanel.childCount; j++)
                    {
                        m_stylesPanel.GetChild(j).Find("check").gameObject.SetActive(j == (int)currStyle);
                    }

                });

            }//打开菜单时 显示选项
            tf.gameObject.SetActive(true);
        });
    }

    public override string SaveState()
    {
        // The format is "value;style"; for example, -42 with the laser style is saved as "-42;4".
        return m_value.ToString() + ";" + ((int)currStyle);
    }

    public override void LoadState(string value)
    {
        string[] values = value.Split(';');

        //目前存档是沒有style的
        if (values.Length > 1)
        {
            if (values[1] != "")
                ChooseStyle(int.Parse(values[1]));
            else
                ChooseStyle(0);
        }
        else
            ChooseStyle(0);

        SetValue = int.Parse(values[0]);
    }

    void ChooseStyle(int styleValue)
    {
        currStyle = (SettleStyle)styleValue;

        for (int i = 0; i < styleTrans.Length; i++)
        {
            styleTrans[i].gameObject.SetActive(i == (int)currStyle);
        }

        showValue = showText[(int)currStyle];
    }

    private class Counter
    {
        public Button plus;
        public Button minus;
        public Text digit;

        public int digitValue;

        public void Init(int m_value, int place)
        {
            // The digit at each place is read from the absolute value. For example, with -472:
            // place 0 gives 4.72 % 10, which truncates to 4; place 1 gives 47.2 % 10, which is 7;
            // place 2 gives 472 % 10, which is 2.
            digitValue = (int)((Mathf.Abs(m_value) / (100 / Mathf.Pow(10, place))) % 10);
            digit.text = digitValue.ToString();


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

          

            void SetDigit(int value)
            {
                // Each digit stays within 0..9, and there is no carry between digits.
                digitValue = Mathf.Clamp(digitValue + value, 0, 9);
                digit.text = digitValue.ToString();
            }

        }
    }


    public enum SettleStyle
    {
        rocket,
        godzilla,
        volcano,
        donky,
        laser,
        flower
    }

}
