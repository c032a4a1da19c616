/*
 * Builds a grid of GameTile copies from a template, keeps them in a 2D array indexed by tile ID,
 * and records which item occupies which tiles. TileRelate links an item to its anchor tile and,
 * for wider items, to the neighbouring tiles. SaveLevel walks the grid to list each placed item
 * once, encodes its connections by 1-based list position, and hands the lines to the config
 * manager. LoadLevel asks the config manager to rebuild the items and places each one through
 * TileRelate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class BoardManager : MonoBehaviour
{
    // 生成板子的尺寸
    [LabelText("地图尺寸")]
    public Vector2Int boardSize = new Vector2Int(11, 11);

    [LabelText("地板")]
    public GameTile tile;

    // 物体生成的父物体
    [LabelText("地图上的物体")]
    public Transform boardItemFather;

    [LabelText("仓库里的物体")]
    public Transform storageItemFather;

    /// <summary>
    /// Indexed [x, y] from 0, the same values stored in each tile's ID; filled by InitBoard.
    /// </summary>
    public GameTile[,] tiles;

    [HideInInspector]
    public Transform tileParent;

    /// <summary>
    /// 生成地图方法
    /// </summary>
    public void InitBoard()
    {
        tiles = new GameTile[boardSize.x, boardSize.y];
        // Copies go under the template's parent, and the template itself is destroyed after the
        // loops.
        tileParent = tile.transform.parent;
        // The loop runs from -size/2 up to size - size/2 exclusive, which centres the grid. For
        // size 11, i goes from -5 to 5, giving indices 0..10 and local x from -500 to 500. For
        // size 10, i goes from -5 to 4, giving indices 0..9.
        for (int i = -boardSize.x / 2; i < boardSize.x - boardSize.x / 2; i++)
        {
            for (int j = -boardSize.y / 2; j < boardSize.y - boardSize.y / 2; j++)
            {
                var t = Instantiate(tile, tileParent);
                t.name = (i + boardSize.x / 2) + "," + (j + boardSize.y / 2);
                t.transform.localPosition = new Vector3(i * 100, j * 100);
                t.ID = new Vector2Int(i + boardSize.x / 2, j + boardSize.y / 2);
                t.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = (i + boardSize.x / 2) + "," + (j + boardSize.y / 2);
                tiles[i + boardSize.x / 2, j + boardSize.y / 2] = t;
            }
        }
        //模板
        Destroy(tile.gameObject);
    }

    /// <summary>
    /// 物件挂载到地图上
    /// </summary>
    public void TileRelate(ItemBase item, GameTile m_tile)
    {
        // The anchor tile always gets the item. A size.x of 2 also claims the tile to the left,
        // and 3 or more also claims the tile to the right, so a width-3 item at (4,2) fills (3,2),
        // (4,2) and (5,2).
        m_tile.item = item;
        GameTile tile1 = null, tile2 = null;
        if (item.size.x > 1)
        {
            tile1 = tiles[m_tile.ID.x - 1, m_tile.ID.y];
            tile1.item = item;
            tiles[m_tile.ID.x - 1, m_tile.ID.y] = tile1;
            if (item.size.x > 2)
            {
                tile2 = tiles[m_tile.ID.x + 1, m_tile.ID.y];
                tile2.item = item;
                tiles[m_tile.ID.x + 1, m_tile.ID.y] = tile2;
            }
        }
        // The anchor is passed first, with null for any tile that was not claimed.
        item.SetTiles(m_tile, tile1, tile2);
        item.transform.SetParent(boardItemFather);
    }

    /// <summary>
    /// Running number written as the first field of each save line. Items are added in the same
    /// step, so it equals the list index plus one, and connections use it to refer back to items.
    /// </summary>
    private int ID = 1;

    private List<string> textLines = new List<string>();
    private List<ItemBase> items = new List<ItemBase>();

    /// <summary>
    /// 存储地图上的物体
    /// </summary>
    IEnumerator FindItemOnBoard()
    {
        // Foreach over a 2D array is row-major with y varying fastest, which fixes the line order.
        // Only the tile equal to the item's Tiles[0] records it, so an item covering several tiles
        // is written once as "ID,type,x,y".
        foreach (var tile in tiles)
        {
            if (tile.item && tile.item.Tiles[0] == tile)
            {
                string str = "";
                str += ID++ + ",";
                str += (int)tile.item.id + ",";
                str += tile.ID.x + "," + tile.ID.y;
                textLines.Add(str);
                items.Add(tile.item);
            }
        }
        yield return null;
    }

    // 存储物体摆放的关卡
    // 加载地图传递回调函数，用来将物体归还给地图上的位置
    public IEnumerator SaveLevel(bool isSameName, string levelName, CallBack callBack = null)
    {
        // Resetting here makes numbering and both lists start fresh for each save, keeping
        // textLines[i] aligned with items[i].
        ID = 1;
        textLines = new List<string>();
        items = new List<ItemBase>();
        yield return StartCoroutine(FindItemOnBoard());
        // 找不同物件的连接关系
        // 先找到物件是连接了什么
        // 1.首先索引 是第几个物件
        // 2.找到此物件与哪个物件相连
        // 3.对应哪个接口
        // 4.存储关系
        for (int i = 0; i < items.Count; i++)
        {
            // 获取物体所有连接关系[ itemBase => Connect]
            List<(ItemBase, bool)> itemBases = new List<(ItemBase, bool)>(items[i].SaveLines());
            // 输入端 +
            string io = ",";
            // 输出端 -
            string oi = ",";

            for (int j = 0; j < itemBases.Count; j++)
            {
                ItemBase connectItem = null;
                // m_logic 逻辑对象物体
                int sign = 1;
                // A locked connection gets "&" in front of its number.
                string locked = itemBases[j].Item2 ? "&" : "";
                switch (itemBases[j].Item1.id)
                {
                    case ItemType.LogicHole:
                        connectItem = itemBases[j].Item1.GetComponent<LogicHole>().m_logic;
                        // A link through a logic hole goes into the output field and points at the
                        // owning logic object. It is negative when the hole is not that object's
                        // inputOne, so locked position 3 through the other input gives "&-3;".
                        sign = itemBases[j].Item1 == connectItem.GetComponent<LogicOperation>().inputOne ? 1 : -1;
                        if (items.Contains(connectItem))
                        {
                            oi += locked + (items.IndexOf(connectItem) + 1) * sign + ";";
                        }
                        break;
                    case ItemType.DelayerInputHole:
                        connectItem = itemBases[j].Item1.GetComponent<DelayerInputHole>().delayer;
                        sign = 1;
                        if (items.Contains(connectItem))
                        {
                            oi += locked + (items.IndexOf(connectItem) + 1) + ";";
                        }
                        break;
                    default:
                        // Any other linked item goes into the input field under its own position.
                        // Links to items outside the saved list are dropped.
                        if (items.Contains(itemBases[j].Item1))
                        {
                            io += locked + (items.IndexOf(itemBases[j].Item1) + 1) + ";";
                        }
                        break;
                }
            }

            //存储物件状态
            string state = items[i].SaveState();

            // 存储物件是否加锁
            string isLocked = items[i].SaveLockState();

            // The result is ID,type,x,y,io;...,oi;...,state,lock, for example
            // "1,5,3,4,2;,-3;,state,lock". io and oi keep their leading comma even when they are
            // empty.
            textLines[i] += io;
            textLines[i] += oi;
            textLines[i] += "," + state;
            textLines[i] += "," + isLocked;
        }
        // The name returned by the config manager, not levelName, becomes the global level name
        // and the on-screen label.
        string currentLevelName = ParkGlobalManager.Instance.configManager.SaveLevel(isSameName, levelName, textLines, callBack);
        ParkGlobalManager.Instance.levelName = currentLevelName;
        ParkGameManager.Instance.levelName.text = currentLevelName;
    }

    // 加载关卡
    public IEnumerator LoadLevel()
    {
        CallBack<ItemBase, Vector2> loadCallback = (ItemBase item, Vector2 pos) =>
        {
            // Positions arrive as floats and are truncated to tile indices before linking.
            TileRelate(item, tiles[(int)pos.x, (int)pos.y]);
        };
        yield return ParkGlobalManager.Instance.configManager.LoadLevel(boardItemFather, loadCallback);
    }

    // 加载物件结构体
    public void LoadItemOnStorage(ItemBase item, Vector3 pos)
    {
        // Storage items are parented under storageItemFather instead of the board parent.
        ParkGlobalManager.Instance.configManager.LoadItem(item, pos, storageItemFather);
    }
}
