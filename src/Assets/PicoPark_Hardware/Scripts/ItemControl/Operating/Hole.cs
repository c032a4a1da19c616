/*
 * Hole reacts to balls through its trigger collider: a Ball that enters gets ConstantActive(true),
 * and one that leaves gets ConstantActive(false). Awake builds a callback that shrinks the box
 * collider to a 0.1-unit cube. Start and SetTiles register that callback with the game manager's
 * rigidbody-constraints calls, and TileUnRelate takes it out again. The callback needs Start to
 * have run first, because boxCollider is only assigned there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Hole : ItemBase
{
    BoxCollider boxCollider;
    Ball collideBall;

    /// <summary>
    /// One delegate instance is kept for the object's lifetime, so TileUnRelate can find and remove
    /// exactly the instance that Start or SetTiles registered.
    /// </summary>
    Action m_colliderCall;

    protected override void Awake()
    {
        base.Awake();
        m_colliderCall = () =>
        {
            boxCollider.size = Vector3.one * 0.1f;
        };
    }

    protected override void Start()
    {
        base.Start();
        boxCollider = transform.GetComponent<BoxCollider>();
        ParkGameManager.Instance.AddRigidbodyConstraintsCall(m_colliderCall);
        // In level mode a hole cannot be dragged.
        if (ParkGameManager.Instance.levelModeControl) canLevelModeDrag = false;
    }

    private void OnTriggerEnter(Collider collider)
    {
        Debug.Log("enter");
        // collideBall is overwritten on every enter and exit, so it only ever refers to the most
        // recent ball.
        if (collider.transform.TryGetComponent<Ball>(out collideBall))
        {
            collideBall.ConstantActive(true);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        Debug.Log("exit");
        if (collider.transform.TryGetComponent<Ball>(out collideBall))
        {
            collideBall.ConstantActive(false);
        }
    }

    public override void TileUnRelate()
    {
        base.TileUnRelate();
        if (ParkGameManager.Instance.rigidbodyConstraintsCall.Contains(m_colliderCall)) ParkGameManager.Instance.rigidbodyConstraintsCall.Remove(m_colliderCall);
    }


    public override void SetTiles(GameTile targetTile, GameTile leftTile = null, GameTile rightTile = null)
    {
        base.SetTiles(targetTile, leftTile, rightTile);
        ParkGameManager.Instance.AddRigidbodyConstraintsCall(m_colliderCall);
    }
}
