/*
 * Items that receive lines. LineInput lists the incoming lines, and connector is the point where
 * lines end. A locked state paints the connector with cantWireMat.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class ItemOutput : ItemBase
{
    [HideInInspector]
    public List<Line> LineInput = new List<Line>();
    [LabelText("接驳口")]
    public Transform connector;

    public override void SetCanWireState(bool state)
    {
        base.SetCanWireState(state);
        if (state) connector.GetComponent<MeshRenderer>().material = ParkGameManager.Instance.cantWireMat;
    }
}
