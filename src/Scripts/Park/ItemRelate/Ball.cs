/*
 * A Ball input sends 10 while active and 0 otherwise, through ItemInput's setter.
 */
using UnityEngine;

/// <summary>
/// 球：进洞时输出10，离开输出0
/// </summary>
public class Ball : ItemInput
{
    public void ConstantActive(bool isActive)
    {
        SetSignalValue = isActive ? 10 : 0;
    }
}
