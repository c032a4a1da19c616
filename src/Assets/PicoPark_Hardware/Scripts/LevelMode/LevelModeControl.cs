/*
 * Marks the level being played as cleared in PlayerPrefs under "levelModeLevelDone" plus the level
 * object's name, then shows a tip.
 */
using UnityEngine;

/// <summary>
/// 关卡模式（挂在LevelModeScene的游戏管理物体上）
/// </summary>
public class LevelModeControl : MonoBehaviour
{
    /// <summary>
    /// 通关：记下这一关已通关
    /// </summary>
    public void GameEnd()
    {
        PlayerPrefs.SetInt("levelModeLevelDone" + ParkGlobalManager.Instance.currLevel.name, 1);
        ParkGameManager.Instance.ShowFloatTips("通关！");
    }
}
