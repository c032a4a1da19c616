/*
 * Joystick turns a 2D stick reading into an integer signal from -10 to 10 on one axis and tilts
 * its model to match. Awake builds a callback that adds this joystick to the hardware manager's
 * joystick list, at most once. SetTiles registers that callback with the game manager and
 * TileUnRelate removes it. Readings arrive through ReceiveJoystickData and reach the base signal
 * through the SetSignalValue override.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Joystick : ItemInput
{
    public JoyDirection joyDirection;

    float joystickValue;

    private Action m_addHardWareItemCall;



    protected override void Awake()
    {
        base.Awake();
        m_addHardWareItemCall = () =>
        {
            if (!ParkGameManager.Instance.hardwareManager.m_joystick.Contains(this)) ParkGameManager.Instance.hardwareManager.m_joystick.Add(this);
        };
    }


    public void ReceiveJoystickData(Vector2 joystickData)
    {
        // The axes are crossed: JoyDirection.x reads the y component of the reading, and
        // JoyDirection.y reads the x component.
        joystickValue = joyDirection == JoyDirection.x ? joystickData.y : joystickData.x;
        if (Mathf.Abs(joystickValue) > 0.2f)
        {
            // Readings at or below 0.2 in size are a dead zone, and from 0.8 up they saturate. For
            // example, 0.5 gives InverseLerp 0.5, which becomes 5; -0.9 clamps to 1, which becomes
            // -10; 0.25 gives 0.083, which rounds to 1.
            SetSignalValue = Mathf.RoundToInt(Mathf.InverseLerp(0.2f, 0.8f, Mathf.Abs(joystickValue)) * 10 * Mathf.Sign(joystickValue));
        }
        else
        {
            SetSignalValue = 0;
        }

    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            // The model tilts ±30 degrees about z, following the sign of the stored value, and a
            // value of 0 sets it back to zero rotation.
            showModel.localEulerAngles = value == 0 ? Vector3.zero : new Vector3(0, 0, Mathf.Sign(GetSignalValue) * 30);
        }
    }

    public override void TileUnRelate()
    {
        base.TileUnRelate();
        if(ParkGameManager.Instance.hardWareItemCall.Contains(m_addHardWareItemCall)) ParkGameManager.Instance.hardWareItemCall.Remove(m_addHardWareItemCall);
    }

    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        ParkGameManager.Instance.AddHardWareItemCall(m_addHardWareItemCall);   
    }

    public enum JoyDirection
    {
        x, y
    }
}
