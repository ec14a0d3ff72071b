/// <summary>
/// Buff that cuts speed by four and sets life increment to two.
/// </summary>
public class BreakawayBuff : SpecialPowerBase
{
    public void Awake()
    {
        m_iSpeedMod = -4;
        m_fLifeIncrement = 2f;
    }
}
