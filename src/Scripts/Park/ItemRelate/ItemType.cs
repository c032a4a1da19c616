/// <summary>
/// 物体种类（与物体配表的id、存档的type一致）
/// </summary>
public enum ItemType
{
    /// <summary>
    /// Values count from 0 in this order: 7 is Constant, 18 MotorL, 24 Ball. Save rows store these
    /// numbers, so reordering breaks saved parks.
    /// </summary>
    ButtonX,
    ButtonO,
    JoystickX,
    JoystickY,
    GyroX,
    GyroY,
    GyroZ,
    Constant,
    Add,
    Subtract,
    Multiply,
    Divide,
    Equal,
    Unequal,
    MoreThan,
    LessThan,
    DelayerConnect,
    DelayerDisconnect,
    MotorL,
    MotorR,
    Note,
    Car,
    SettleCounter,
    Hole,
    Ball,
    LogicHole,
    DelayerInputHole,
}
