/*
 * Turns device tilt into an input signal along one chosen axis. ReceiveGyroPosture takes the x, y
 * or z component of a quaternion, as picked by gyroDirection, and maps it to an integer signal
 * from -10 to 10. Update spins the display model about the matching axis at a rate set by that
 * signal. Placing the gyro hands the game manager a callback that adds it once to the hardware
 * manager's gyro list, and leaving the tiles withdraws that callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Gyro : ItemInput
{
    private float gyroValue;
    public GyroDirection gyroDirection;
    public enum GyroDirection
    {
        x,
        y,
        z
    }
    private Action m_addHardWareItemCall;
    protected override void Awake()
    {
        base.Awake();
        m_addHardWareItemCall = () =>
        {
            if (!ParkGameManager.Instance.hardwareManager.m_gyro.Contains(this))
            {
                ParkGameManager.Instance.hardwareManager.m_gyro.Add(this);
            }
        };
    }

    protected override void Start()
    {
        base.Start();
        // rotateVec is set to the same axis that ReceiveGyroPosture reads.
        switch(gyroDirection)
        {
            case GyroDirection.x:
                rotateVec = Vector3.right;
                break;
            case GyroDirection.y:
                rotateVec = Vector3.up;
                break;
            case GyroDirection.z:
                rotateVec = Vector3.forward;
                break;
        }
    }

    public void ReceiveGyroPosture(Quaternion quaternion)
    {
        switch (gyroDirection)
        {
            case GyroDirection.x:
                gyroValue = quaternion.x;
                break;
            case GyroDirection.y:
                gyroValue = quaternion.y;
                break;
            case GyroDirection.z:
                gyroValue = quaternion.z;
                break;
        }
        // Components within ±0.2 count as level and give a signal of 0.
        if (Mathf.Abs(gyroValue) > 0.2f)
        {
            // InverseLerp clamps 0.2–0.8 to 0–1, so the magnitude maps to 0–10 and the sign is
            // then restored. For example, 0.5 gives 5, 0.26 gives 1, and -0.9 gives -10.
            SetSignalValue = Mathf.RoundToInt(Mathf.InverseLerp(0.2f, 0.8f, Mathf.Abs(gyroValue)) * 10 * Mathf.Sign(gyroValue));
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
        }
    }
    
    private Vector3 rotateVec;

    private void Update()
    {
        // Rotates by signal degrees per frame about rotateVec, so the spin rate depends on frame
        // rate and a signal of 0 stops it.
        showModel.Rotate(rotateVec * GetSignalValue);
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
