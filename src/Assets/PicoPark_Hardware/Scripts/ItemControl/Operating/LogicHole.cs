/*
 * LogicHole is an input socket of the LogicOperation found on its parent transform. Each value
 * written to it is stored, and then the parent's StartOperation coroutine is queued on the
 * coroutine manager so the result is worked out again.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LogicHole : ItemOutput
{
    public LogicOperation m_logic;

    [LabelText("左1 右-1")]
    public int pointSite;

    protected override void Awake()
    {
        base.Awake();
        m_logic = transform.parent.GetComponent<LogicOperation>();
    }

    public override int SetSignalValue
    {
        set
        {
            base.SetSignalValue = value;
            ParkGameManager.Instance.coroutineManager.EnqueueWork(m_logic.StartOperation());
        }
    }
}
