/*
 * Holds the item placed on one board tile and that tile's grid coordinate.
 */
using UnityEngine;

public class GameTile : MonoBehaviour
{
    public ItemBase item;
    public Vector2Int ID;
}
