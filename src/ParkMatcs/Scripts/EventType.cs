/// <summary>
/// 事件种类
/// </summary>
public enum EventType
{
    /// <summary>
    /// Keys of EventCenter's table; all listeners of one kind must share one callback shape.
    /// </summary>
    StartRunMode,
    BLE_BtnKeyOne,
    BLE_BtnKeyTwo,
    BLE_Joystick,
    BLE_GyroPosture,
    BLE_MachineryCode,
    BLE_MachinerySend,
}
