/*
 * LevelModeChapter collects one config row per level, with lock and cleared flags, through
 * AddLevels. InitLevels then adds a LevelModeLevel component to the child with the matching index
 * and initializes it with that row, so every AddLevels call must come before InitLevels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelModeChapter : MonoBehaviour
{
    public Transform title;
    public Text titleTxt;      //显示章节信息
    /// <summary>
    /// Item1 is the config row, Item2 marks the level as locked, and Item3 marks it as cleared.
    /// </summary>
    public List<(string[], bool, bool)> levelInfos = new List<(string[], bool, bool)>();//从配表里获得的每个关卡的信息
    [HideInInspector] public List<LevelModeLevel> levels; //章节里的关卡

    //管理关卡
    public void InitLevels()
    {
        levels = new List<LevelModeLevel>(levelInfos.Count);
        for (int index = 0; index < levelInfos.Count; index++)
        {
            // Level i uses child i, so the chapter needs at least as many children as entries.
            // Each call adds a new component, and every row must have at least four fields.
            LevelModeLevel levelModeLevel = transform.GetChild(index).gameObject.AddComponent<LevelModeLevel>();
            levels.Add(levelModeLevel);
            //levelInfo[2]img_level
            //levelInfo[3] img_thumb
            //levelInfo 是否锁住  是否通关
            levelModeLevel.InitMyLevel(levelInfos[index].Item1[2], levelInfos[index].Item1[3], levelInfos[index].Item2, levelInfos[index].Item3);
        }
    }

    public void AddLevels(string[] levelInfo, bool isLock, bool isDone)
    {
        levelInfos.Add((levelInfo, isLock, isDone));
    }
}
