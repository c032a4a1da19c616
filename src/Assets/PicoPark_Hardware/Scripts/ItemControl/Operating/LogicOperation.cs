/*
 * LogicOperation combines the signals of two LogicHole inputs into its own output signal. Start
 * picks one lambda according to chooseType and stores it in m_operation. Whenever either hole
 * receives a value it queues StartOperation, which runs the lambda only when both inputs are
 * assigned. Placing, discarding, wire-lock saving and line refreshing are passed on to both holes,
 * so the three behave as one item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogicOperation : ItemInput
{
    public LogicHole inputOne;
    public LogicHole inputTwo;
    public OperationType chooseType;//運算種類

    /// <summary>
    /// This stays null until Start runs, and also for an undefined type, so StartOperation does
    /// nothing in those cases because of the ?.Invoke.
    /// </summary>
    System.Action<LogicHole, LogicHole> m_operation;

    /// <summary>
    /// The operation runs at once, before the first yield; the yield is there so the method can go
    /// into the coroutine queue.
    /// </summary>
    public IEnumerator StartOperation()
    {
        if (inputOne && inputTwo)
        {
            m_operation?.Invoke(inputOne, inputTwo);
        }
        yield return null;
    }

    public override string SaveLockState()
    {
        // The state is saved as three comma-separated fields in the order self, inputOne,
        // inputTwo, where "1" means locked. For example, self locked, inputOne free and inputTwo
        // locked gives "1,,1".
        return (CantWire ? "1," : ",") + (inputOne.CantWire ? "1," : ",") + (inputTwo.CantWire ? "1" : "");
    }

    /// <summary>
    /// states must hold at least three entries, read in the same order that SaveLockState writes
    /// them.
    /// </summary>
    public override void SetCanWireState(bool[] states)
    {
        CantWire = states[0];
        inputOne.SetCanWireState(states[1]);
        inputTwo.SetCanWireState(states[2]);
    }


    public override void TileUnRelate()
    {
        base.TileUnRelate();
        inputOne.isOnBoard = false;
        inputTwo.isOnBoard = false;
    }


    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        inputOne.isOnBoard = true;
        inputTwo.isOnBoard = true;
    }


    public override void DiscardItem()
    {
        base.DiscardItem();
        inputOne.DiscardItem();
        inputTwo.DiscardItem();
    }

    /// <summary>
    /// Each refresh starts as a separate coroutine on its own object, and this method does not wait
    /// for any of them to finish.
    /// </summary>
    public override IEnumerator RefreshLine()
    {
        inputOne.StartCoroutine(inputOne.RefreshLine());
        inputTwo.StartCoroutine(inputTwo.RefreshLine());
        StartCoroutine(base.RefreshLine());
        yield return null;
    }

    protected override void Start()
    {
        base.Start();

        inputOne.pointSite = 1;
        inputTwo.pointSite = -1;

        switch (chooseType)
        {
            case OperationType.Add:
                m_operation = (input1, input2) =>
                {
                    SetSignalValue = input1.GetSignalValue + input2.GetSignalValue;
                };
                break;
            case OperationType.Subtract:
                m_operation = (input1, input2) =>
                {
                    SetSignalValue = input1.GetSignalValue - input2.GetSignalValue;
                };
                break;
            case OperationType.Multiply:
                m_operation = (input1, input2) =>
                {
                    SetSignalValue = input1.GetSignalValue * input2.GetSignalValue;
                };
                break;
            case OperationType.Divide:
                m_operation = (input1, input2) =>
                {

                    // The quotient is rounded with Mathf.Round, which sends halves to the even
                    // number: 7/2 = 3.5 gives 4, while 5/2 = 2.5 gives 2. When the divisor is
                    // zero, the output keeps its old value and LimitExceeded reports the item's
                    // configured name.
                    if (input2.GetSignalValue != 0)
                    {
                        SetSignalValue = (int)Mathf.Round((float)input1.GetSignalValue / input2.GetSignalValue);
                    }
                    else
                    {
                        ParkGameManager.Instance.LimitExceeded("被除数为0", ParkGlobalManager.Instance.configManager.itemDic[(int)id].infoName);
                    }
                };
                break;
            case OperationType.Equal:
                m_operation = (input1, input2) =>
                {
                    // The comparison operations output 1 for true and 0 for false; for example,
                    // MoreThan with 3 and 3 gives 0.
                    SetSignalValue = input1.GetSignalValue == input2.GetSignalValue ? 1 : 0;
                };
                break;
            case OperationType.Unequal:
                m_operation = (input1, input2) =>
                {
                    SetSignalValue = input1.GetSignalValue == input2.GetSignalValue ? 0 : 1;
                };
                break;
            case OperationType.MoreThan:
                m_operation = (input1, input2) =>
                {
                    SetSignalValue = input1.GetSignalValue > input2.GetSignalValue ? 1 : 0;
                };
                break;
            case OperationType.LessThan:
                m_operation = (input1, input2) =>
                {
                    SetSignalValue = input1.GetSignalValue < input2.GetSignalValue ? 1 : 0;
                };
                break;
            default:
                // For an undefined type m_operation stays null, so the item never produces an
                // output.
                Debug.LogError("还没有定义该运算");
                break;
        }

    }

    public enum OperationType
    {
        Add,//加
        Subtract,//減
        Multiply,//乘
        Divide,//除
        Equal,//等於
        Unequal,//不等於
        MoreThan,//大於
        LessThan,//小於
    }
}
