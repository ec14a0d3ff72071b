/*
 * An activated power that spawns the orbital powerup resource at the attacker's position and
 * activates it with the attacker as its source. A dead source gives INVALID_ATTACK. If the powerup
 * fails to activate, because of m_bFailIfNoTarget, it is destroyed and the result is a MISS.
 */
using UnityEngine;

public class OrbitalStrikeComm : SpecialPowerBase
{
    public string m_sPowerupName = "Items/Powerups/PowerupOrbital";

    public override PowerBase.AttackResult Activate(GameObject goAttacker, GameObject goTarget)
    {
        GameObject goPowerup = ResourceManager.RequestResource(m_sPowerupName);
        // The source is set after the spawn and positioning, so the dead check below runs with the
        // powerup already in the scene.
        goPowerup.transform.position = goAttacker.transform.position;

        OrbitalPowerup orbital = goPowerup.GetComponent<OrbitalPowerup>();
        orbital.Source = goAttacker.GetComponent<FigureBase>();
        if (orbital.Source.IsDead() == true)
        {
            return AttackResult.INVALID_ATTACK;
        }

        // Makes the powerup's Activate return false when there is no target, which turns into the
        // MISS below.
        orbital.m_bFailIfNoTarget = true;
        if (!orbital.Activate())
        {
            Destroy(goPowerup);
            return AttackResult.MISS;
        }
        return AttackResult.SUCCESS;
    }
}
