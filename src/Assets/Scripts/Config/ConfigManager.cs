/*
 * Reads comma-separated tables from streamingAssets and stores parks as text files under
 * persistentDataPath/Parks. The item table is read once, in the constructor. The level list and
 * the park names are read on demand. LoadLevel rebuilds a board from a save file in three passes:
 * it creates one prefab per row and hands it to the caller's callback for placing, waits a frame,
 * then restores states and lock flags and draws the lines. SaveLevel writes whatever rows the
 * caller gives it and only decides the file name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 物体配表的一行
/// </summary>
public class ItemInfo
{
    public string infoName;
    public string infoContent;
}

/// <summary>
/// 配表读取，乐园（创造模式关卡）存档
/// </summary>
public class ConfigManager
{
    //物体配表 id => 信息
    public Dictionary<int, ItemInfo> itemDic = new Dictionary<int, ItemInfo>();

    public ConfigManager()
    {
        // A non-numeric id makes int.Parse throw; a repeated id keeps the later row.
        foreach (string[] row in ReadTable("ItemTable.csv", 3))
        {
            itemDic[int.Parse(row[0])] = new ItemInfo { infoName = row[1], infoContent = row[2] };
        }
    }

    /// <summary>
    /// ParkPath("") ends in "Parks/.txt", so ReadCreateLevelInfo takes its directory to get the
    /// Parks folder itself.
    /// </summary>
    string ParkPath(string name) => Path.Combine(Application.persistentDataPath, "Parks", name + ".txt");

    /// <summary>
    /// The split is capped at `columns` parts, so only the last column may contain commas: with 3
    /// columns, "3,Add,a,b" gives "3", "Add", "a,b".
    /// </summary>
    List<string[]> ReadTable(string fileName, int columns)
    {
        //第一行是表头
        return File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, fileName)).Skip(1)
            .Where(line => line != "").Select(line => line.Split(',', columns)).ToList();
    }

    /// <summary>
    /// 关卡模式关卡：章节,名字,关卡id,缩略图
    /// </summary>
    public List<string[]> ReadLevelModeLevelInfo()
    {
        return ReadTable("LevelTable.csv", 4);
    }

    /// <summary>
    /// 所有乐园的名字
    /// </summary>
    public List<string> ReadCreateLevelInfo()
    {
        string folder = Path.GetDirectoryName(ParkPath(""));
        if (!Directory.Exists(folder)) return new List<string>();
        // Ordinal order puts upper case first, so "B" sorts before "a".
        return Directory.GetFiles(folder, "*.txt").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name, StringComparer.Ordinal).ToList();
    }

    public IEnumerator DeleteCreateLevel(string levelName)
    {
        // Deleting a park that has no file does nothing. It is a coroutine so callers can yield on
        // it.
        if (File.Exists(ParkPath(levelName))) File.Delete(ParkPath(levelName));
        yield return null;
    }

    /// <summary>
    /// 存乐园，isSameName为false时重名就另取名字，返回存档名
    /// </summary>
    public string SaveLevel(bool isSameName, string levelName, List<string> lines, CallBack callBack, int reserved = 0)
    {
        string fileName = levelName;
        // The suffix is always added to the original name: if "Park" and "Park(1)" exist, the
        // result is "Park(2)". With isSameName true, the loop never runs and the file is
        // overwritten.
        for (int i = 1; !isSameName && File.Exists(ParkPath(fileName)); i++)
        {
            fileName = levelName + "(" + i + ")";
        }
        // Creates the Parks folder on the first save.
        Directory.CreateDirectory(Path.GetDirectoryName(ParkPath(fileName)));
        File.WriteAllLines(ParkPath(fileName), lines);
        callBack?.Invoke();
        return fileName;
    }

    /// <summary>
    /// 加载关卡：生成物体，等一帧后恢复状态、锁和线
    /// </summary>
    public IEnumerator LoadLevel(Transform parent, CallBack<ItemBase, Vector2> callBack)
    {
        string levelName = ParkGlobalManager.Instance.levelName;
        // Create mode and the "temporarySave" name read from Parks; every other level is read from
        // the shipped Levels folder. A missing file ends the coroutine with no items.
        string path = ParkGlobalManager.Instance.isCreateMode || levelName == "temporarySave" ? ParkPath(levelName)
            : Path.Combine(Application.streamingAssetsPath, "Levels", levelName + ".txt");
        if (!File.Exists(path)) yield break;

        //ID,type,x,y,io,oi,state,lock...
        List<string[]> rows = File.ReadAllLines(path).Where(line => line != "").Select(line => line.Split(',')).ToList();
        List<ItemBase> items = new List<ItemBase>();
        foreach (string[] row in rows)
        {
            // Column 1 is an ItemType number whose name picks the prefab: 7 loads
            // "Items/Constant". The callback gets the grid position (column 2, column 3), and each
            // item's index in `items` is its row id minus 1.
            ItemBase item = Object.Instantiate(ItemPrefab((ItemType)int.Parse(row[1])), parent).GetComponent<ItemBase>();
            callBack(item, new Vector2(int.Parse(row[2]), int.Parse(row[3])));
            items.Add(item);
        }
        // States, locks and lines are applied only after this frame, because the items' Start has
        // to run first.
        yield return null; //等一帧，物体的Start执行完

        for (int i = 0; i < rows.Count; i++)
        {
            // An empty state column is skipped. The lock flags are every column from 7 on, and
            // only "1" counts as true: ",1," gives false, true, false.
            if (rows[i][6] != "") items[i].LoadState(rows[i][6]);
            items[i].SetCanWireState(rows[i].Skip(7).Select(value => value == "1").ToArray());
        }
        for (int i = 0; i < rows.Count; i++)
        {
            // Column 4 lists 1-based row ids separated by ';'. A leading '&' makes the line
            // locked, so "&4;" draws a locked line to row 4's item. Both ends must be of the cast
            // types. A row's column-4 lines are drawn before its column-5 lines, and that sets
            // their order in LineOutput.
            foreach (string target in rows[i][4].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                Wire((ItemInput)items[i], (ItemOutput)items[int.Parse(target.TrimStart('&')) - 1], target.StartsWith("&"));
            }
            foreach (string target in rows[i][5].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                // In column 5, the sign picks the hole of a LogicOperation target: "7" goes to
                // inputOne and "-7" to inputTwo. Any other target is cast to Delayer and gets its
                // delayerHole, and the sign is ignored there through Math.Abs.
                int row = int.Parse(target.TrimStart('&'));
                ItemBase targetItem = items[Math.Abs(row) - 1];
                ItemOutput hole = targetItem is LogicOperation logic ? (row > 0 ? logic.inputOne : logic.inputTwo) : ((Delayer)targetItem).delayerHole;
                Wire((ItemInput)items[i], hole, target.StartsWith("&"));
            }
        }
    }

    /// <summary>
    /// Each line is a copy of the start item's template, LineOutput[0], placed under the same
    /// parent. isLock is set before drawing, and the line is drawn up to the end item's connector
    /// before it is finished.
    /// </summary>
    void Wire(ItemInput start, ItemOutput end, bool isLock)
    {
        Line template = start.LineOutput[0];
        Line line = Object.Instantiate(template, template.transform.parent);
        line.isLock = isLock;
        line.StartDrawLine();
        line.DrawLine(end.connector.position);
        line.FinshDrawLine(start, end);
    }

    /// <summary>
    /// The prefab path is the enum name, so renaming an ItemType value breaks loading.
    /// </summary>
    GameObject ItemPrefab(ItemType type) => Resources.Load<GameObject>("Items/" + type);

    /// <summary>
    /// 仓库里补一个同种物体
    /// </summary>
    public void LoadItem(ItemBase item, Vector3 pos, Transform parent)
    {
        // Puts a fresh instance of the same kind at pos, which refills the storage slot.
        Object.Instantiate(ItemPrefab(item.id), parent).transform.position = pos;
    }
}
