// Plain stand-in for the BLE hardware controller, which can't be had here.
using UnityEngine;

public class BLEController
{
    public bool ButtonXDown, ButtonODown;
    public Vector2 Joystick;
    public Quaternion GyroPosture = Quaternion.identity;
    public bool isConnected;

    public void OpenBleSetting()
    {
        isConnected = true;
        Debug.Log("BLE settings: controller connected");
    }

    public void SendBleMachineryData(sbyte l, sbyte x, sbyte r, sbyte y) => Debug.Log("BLE motors L=" + l + " R=" + r);
}
