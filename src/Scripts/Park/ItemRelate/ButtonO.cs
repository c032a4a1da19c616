/// <summary>
/// 按钮O：与按钮X一样，登记到m_btnO
/// </summary>
public class ButtonO : ButtonX
{
    protected override void Awake()
    {
        base.Awake();
        // Assigned after base.Awake, so this callback replaces any set there; it adds the button
        // to m_btnO once and ignores duplicates.
        m_addHardWareItemCall = () =>
        {
            if (!ParkGameManager.Instance.hardwareManager.m_btnO.Contains(this))
            {
                ParkGameManager.Instance.hardwareManager.m_btnO.Add(this);
            }
        };
    }
}
