/*
 * A single-use passive that saves its figure from one KO. When ResolveKO first runs, it heals the
 * figure by twice its PermClickHp, plays the enhance effects, and cancels the KO. Reset re-arms
 * it, and UpdateBuff stays true only until it has been used.
 */
using UnityEngine;

public class HeroicFortitude : SpecialPowerBase
{
    public void Awake()
    {
        m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
        m_effectManager.ChestHitEffect = "LORDAVIA/Particles/powers/pwrFx_Enhance";
        m_effectManager.HitSound = "Sounds/inventory/fx_sound_inventory_heroic_fortitude";
    }

    public override void Reset()
    {
        // Re-arms the single use before the base reset runs.
        m_bIsActive = true;
        base.Reset();
    }

    public override bool ResolveKO(bool bIsKO)
    {
        if( !m_bIsActive )
        {
            return bIsKO;
        }
        m_bIsActive = false; // single use

        // The figure is looked up on this same GameObject and must be there, because it is
        // dereferenced without a null check.
        FigureBase figure = gameObject.GetComponent<FigureBase>();
        int iOldLives = figure.PermClickHp;
        // For example, a PermClickHp of 3 gives a regen of 6.
        float fAmt = iOldLives * m_iClicksToHeal;
        bool bPreventsKO = true;
        figure.ApplyRegen( (int)fAmt, null, bPreventsKO );
        PlayHitEffects( figure, false, PowerBase.AttackResult.SUCCESS);

        // Returning false reports the figure as not KO'd, which overrides the incoming bIsKO.
        return false; // KO'd
    }

    public override bool UpdateBuff(float fDeltatime)
    {
        return m_bIsActive;
    }


    private int m_iClicksToHeal = 2;
    private bool m_bIsActive = true; // single use
}
