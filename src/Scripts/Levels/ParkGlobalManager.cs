/*
 * Singleton holding the config reader, the BLE controller and the current level choice that scenes
 * read and write. BleConnect only mirrors the controller's flag.
 */
using UnityEngine;

/// <summary>
/// 全局管理：跨场景保留的数据
/// </summary>
public class ParkGlobalManager : Singleton<ParkGlobalManager>
{
    public ConfigManager configManager = new ConfigManager();
    public BLEController bLEController = new BLEController();

    //当前关卡（存档）名
    public string levelName = "";
    public bool isCreateMode;
    //正在玩的关卡模式关卡
    public GameObject currLevel;

    public bool BleConnect => bLEController.isConnected;
}
