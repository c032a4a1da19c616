/*
 * Base of every board item. It holds the item's kind, size, placement border, tile links, signal
 * value and wire-lock flag. SetTiles and TileUnRelate link the item to GameTiles and unlink it.
 * DiscardItem removes the item's lines before destroying it. The Save/Load virtuals produce and
 * read the state and lock columns of a park row. The item's lines are ItemInput.LineOutput from
 * index 1 on plus ItemOutput.LineInput.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class ItemBase : MonoBehaviour
{
    [LabelText("物体种类")]
    public ItemType id;
    [LabelText("占用尺寸")]
    public Vector2Int size = Vector2Int.one;
    [LabelText("可放置范围（地板x）")]
    public Vector2Int border = new Vector2Int(0, 10);
    [LabelText("模型")]
    public Transform showModel;
    [LabelText("信号文字")]
    public Text signalText;

    /// <summary>
    /// Holds target, left and right tiles; left and right may be null.
    /// </summary>
    [HideInInspector] public GameTile[] Tiles;
    [HideInInspector] public bool isOnBoard;
    [HideInInspector] public bool canLevelModeDrag = true;
    [HideInInspector] public bool CantWire;

    int m_signalValue;

    protected virtual void Awake() { }

    protected virtual void Start() { }

    /// <summary>
    /// Setter only; ItemInput overrides it to pass changes on to its lines.
    /// </summary>
    public virtual int SetSignalValue
    {
        set { m_signalValue = value; }
    }

    public int GetSignalValue => m_signalValue;

    /// <summary>
    /// 挂到地板上：记住地板，站到目标地板中间，刷新线
    /// </summary>
    public virtual void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        Tiles = new GameTile[] { targetTile, leftTile, rightTile };
        // Takes the tile's x and z but keeps the item's own height.
        transform.position = new Vector3(targetTile.transform.position.x, transform.position.y, targetTile.transform.position.z);
        isOnBoard = true;
        // Lines are redrawn only after RefreshLine's 0.2 s wait.
        StartCoroutine(RefreshLine());
    }

    /// <summary>
    /// 解除与地板的关系
    /// </summary>
    public virtual void TileUnRelate()
    {
        if (Tiles != null)
        {
            foreach (GameTile tile in Tiles)
            {
                // Only tiles that still point at this item are cleared.
                if (tile && tile.item == this) tile.item = null;
            }
        }
        Tiles = null;
        isOnBoard = false;
    }

    /// <summary>
    /// 丢弃物体：删掉它的线
    /// </summary>
    public virtual void DiscardItem()
    {
        // The lines are removed before Destroy so that no line is left pointing at the destroyed
        // item.
        foreach (Line line in MyLines()) line.RemoveLine();
        Destroy(gameObject);
    }

    public virtual void ShowItemInfo()
    {
        // An id missing from ItemTable makes the dictionary indexer throw KeyNotFoundException.
        ItemInfo info = ParkGlobalManager.Instance.configManager.itemDic[(int)id];
        ParkGameManager.Instance.OpenItemInfoUI(info.infoName, info.infoContent);
    }

    public virtual string SaveState() { return ""; }

    public virtual void LoadState(string value) { }

    /// <summary>
    /// Gives "1" or "", matching LoadLevel, which reads only "1" as true.
    /// </summary>
    public virtual string SaveLockState() { return CantWire ? "1" : ""; }

    /// <summary>
    /// The base uses only the first flag: false, true, false leaves CantWire false.
    /// </summary>
    public virtual void SetCanWireState(bool[] states) { SetCanWireState(states[0]); }

    public virtual void SetCanWireState(bool state) { CantWire = state; }

    /// <summary>
    /// 线变化后
    /// </summary>
    public virtual void SetCanWireState() { }

    /// <summary>
    /// 连出去的线：终点物体，是否锁住
    /// </summary>
    public virtual List<(ItemBase, bool)> SaveLines()
    {
        List<(ItemBase, bool)> lines = new List<(ItemBase, bool)>();
        if (this is ItemInput input)
        {
            // Starts at 1 to skip the template line.
            for (int i = 1; i < input.LineOutput.Count; i++) lines.Add((input.LineOutput[i].end, input.LineOutput[i].isLock));
        }
        return lines;
    }

    /// <summary>
    /// 移动动画结束后刷新线
    /// </summary>
    public virtual IEnumerator RefreshLine()
    {
        // A fixed 0.2 s wait, meant to follow the move animation.
        yield return new WaitForSeconds(0.2f);
        foreach (Line line in MyLines()) line.InitLine();
    }

    List<Line> MyLines()
    {
        List<Line> lines = new List<Line>();
        // Needs the template at index 0; an empty LineOutput makes GetRange throw.
        if (this is ItemInput input) lines.AddRange(input.LineOutput.GetRange(1, input.LineOutput.Count - 1));
        if (this is ItemOutput output) lines.AddRange(output.LineInput);
        return lines;
    }
}
