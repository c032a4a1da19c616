/*
 * Models a push-button input whose display model sits at its rest height while the signal is 0 and
 * drops 0.1 below it for any other value. Placing the button on tiles hands the game manager a
 * callback, via AddHardWareItemCall, that adds this button to the hardware manager's button list.
 * Leaving the tiles removes that same callback from hardWareItemCall.
 */
using General;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ButtonX : ItemInput
{
    public Vector3 positionUp, positionDown;
    protected Action m_addHardWareItemCall;
    

    protected override void Awake()
    {
        base.Awake();
        // Both poses start from the model's rest position, so positionDown differs only in y; a
        // rest y of 0.5 gives a down y of 0.4.
        positionUp = positionDown = showModel.localPosition;
        positionDown.y -= 0.1f;
        // The delegate is created once so the same instance can later be found and removed in
        // TileUnRelate. The Contains check keeps repeated invocations from adding the button
        // twice.
        m_addHardWareItemCall = () =>
        {
            if (!ParkGameManager.Instance.hardwareManager.m_btnX.Contains(this))
            {
                ParkGameManager.Instance.hardwareManager.m_btnX.Add(this);
            }
        };
    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            showModel.localPosition = GetSignalValue == 0 ? positionUp : positionDown;
        }
    }

    public override void TileUnRelate()
    {
        base.TileUnRelate();
        if (ParkGameManager.Instance.hardWareItemCall.Contains(m_addHardWareItemCall))
        {
            ParkGameManager.Instance.hardWareItemCall.Remove(m_addHardWareItemCall);
        }
    }

    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        ParkGameManager.Instance.AddHardWareItemCall(m_addHardWareItemCall);
    }



}
