/*
 * Items that send a signal. A new value is pushed to every output line, the template at index 0
 * included. Locking wiring locks the template's end sphere, so no line can start from the item.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class ItemInput : ItemBase
{
    [LabelText("输出线（0为划线模板）")]
    public List<Line> LineOutput = new List<Line>();

    public override int SetSignalValue
    {
        set
        {
            // An unchanged value returns early and touches no line.
            if (value == GetSignalValue) return;
            base.SetSignalValue = value;
            for (int i = 0; i < LineOutput.Count; i++)
            {
                LineOutput[i].SetDiffValue = value;
            }
        }
    }

    public override void SetCanWireState(bool state)
    {
        base.SetCanWireState(state);
        if (state) LineOutput[0].LockEndSphere();
    }
}
