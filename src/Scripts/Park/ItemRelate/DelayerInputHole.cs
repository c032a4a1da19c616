/*
 * Serves as the input socket of a Delayer; it enables wiring based on whether it has input lines.
 */
using UnityEngine;

public class DelayerInputHole : ItemOutput
{
    public Delayer delayer;
    public override int SetSignalValue
    {
        set
        {
            if(value != GetSignalValue)
            {
                // InvokeDelay runs before the new value is stored. The delayer's coroutine waits
                // until the end of the frame before reading it, so it sees the new value.
                delayer.InvokeDelay();
            }
            base.SetSignalValue = value;
        }
    }

    public override void SetCanWireState()
    {
        SetCanWireState(LineInput.Count > 0);
    }
}
