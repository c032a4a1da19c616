/*
 * Motor clamps its input signal to -10..10 and broadcasts it on the BLE machinery event as a
 * signed byte scaled by 10, together with a direction sign. Each frame it also spins its model in
 * proportion to that value. Direction L gives sign 1 and R gives -1.
 */
using UnityEngine;

public class Motor : ItemOutput
{
    public MotorDirection motorDirection;

    int motorSign;
    int limitValue;

    protected override void Start()
    {
        base.Start();
        motorSign = motorDirection == MotorDirection.L ? 1 : -1;
    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            limitValue = Mathf.Clamp(GetSignalValue, -10, 10);
            SetMotorData();
        }
    }

    public void SetMotorData()
    {
        // For example, a signal of 7 is sent as 70, and a signal of 25 is clamped to 10 and sent
        // as 100, which still fits in an sbyte.
        EventCenter.Broadcast<int, sbyte>(EventType.BLE_MachineryCode, motorSign, (sbyte)(limitValue * 10));
    }
    private void Update()
    {
        // The rotation is a fixed number of degrees per frame, not scaled by time: a value of 10
        // turns the model 50 degrees each frame.
        showModel.Rotate(Vector3.up * limitValue * 5 * motorSign);
    }

    public enum MotorDirection
    {
        L, R
    }
}
