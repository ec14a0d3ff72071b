/*
 * Revives KOed figures: Activate tries the user first and then the target, and succeeds if either
 * starts a revive. Revive reports the revive to ReviveObj, then either resurrects at once through
 * CallRevive or, for a DC figure, spawns a Deadman given this object. In the DC case, m_target and
 * the static m_bWaiting stay set until CallRevive runs.
 */
using UnityEngine;

/*
	This class controls the revive item - it will revive a KOed figure.
*/

public class ReviveItem : SpecialPowerBase
{
	protected FigureBase m_target;
	public ReviveItem()
	{
		
	}
	
	/// <summary>
	/// Static, so one pending animated revive blocks revives from every instance.
	/// </summary>
	protected static bool m_bWaiting = false;
	
	public void Awake() 
	{
		m_effectManager.HitSound = "Sounds/inventory/fx_sound_inventory_medkit";
		m_effectManager.OverheadHitEffect = "MFV/Particles/text/Equipment_Text_MedKit";
		m_effectManager.ChestHitEffect = "MFV/Particles/Powers/PowerUp_Healing_Hit";
	}
	
	public override PowerBase.AttackResult Activate (GameObject goAttacker, GameObject goTarget)
	{
		bool bSuccess = Revive(goAttacker.GetComponent<FigureBase>());
		
		// If the first call started an animated revive, m_bWaiting makes this call return false.
		bool bTargetSuccess = goTarget != null ? Revive(goTarget.GetComponent<FigureBase>()) : false;
				
		return (bSuccess || bTargetSuccess) ? AttackResult.SUCCESS : AttackResult.INVALID_ATTACK;
		
	}
	
	protected bool Revive(FigureBase target)
	{
		if (m_bWaiting)
		{
			Debug.Log("ReviveItem::Activate() waiting for previous revive to complete");
			return false;
		}
		
        if (target == null)
        {
            Debug.Log("ReviveItem::Activate() couldn't get figurebase, will fail");
            return false;
        }
		
        if (!target.IsDead())
        {
            Debug.Log("ReviveItem::Activate() " + target.name + " not dead");
            return false;
        }
		
		m_target = target;
		
		GameState pState = (GameState)GameObject.FindObjectOfType(typeof(GameState));
		FigureInfo info;
		if (target.gameObject == pState.PlayerChar)
		{
			info = pState.PlayerInfo;
			// The flag tells ReviveObj whether the revived figure is the ally.
			ReviveObj.SendData(false);
		}
		else
		{
			info = pState.AllyInfo;
			ReviveObj.SendData(true);
		}
	
		//only DC revive has animation
		if (info.Universe != FigureInfo.UniverseType.DC)
		{
			CallRevive();
		}
		else
		{
			// Each failure to load, instantiate or find the controller falls back to an immediate
			// revive, so the call still returns true.
			Object deadMan = Resources.Load("Figures/Allies/Deadman");
			if (deadMan == null)
			{
				CallRevive();
				Debug.Log("Deadman not loaded");
			}
			else
			{
				GameObject deadManObj = Instantiate(deadMan) as GameObject;
				if (deadManObj == null)
				{
					CallRevive();
					Debug.Log("Deadman not a game object");
				}
				else
				{
					DeadmanController deadManController = deadManObj.GetComponent<DeadmanController>();
					if (deadManController == null)
					{
						CallRevive();
						Debug.Log("Deadman no controller");
					}
					else
					{
						deadManController.SetInfo(target.transform, this.gameObject);
						target.BeingResurrected();
						m_bWaiting = true;
					}
				}
					
			}
			
			
		}
		
		return true;
		
	}
	
    protected void CallRevive()
    {

        if (m_target == null)
        {
            return;
        }

        Debug.Log("ReviveItem::Activate() reviving " + m_target.name);
        m_target.Resurrect();

        IngameUI.Instance.HideMessage();

        DoVisualEffect(m_target.gameObject, 1);

        // Clearing both lets the next revive proceed.
        m_target = null;
        m_bWaiting = false;
    }

    protected void DoVisualEffect(GameObject figure, int iAmt)
    {
        FigureBase fb = figure.GetComponent<FigureBase>();

        if (!fb)
        {
            return;
        }
        PlayHitEffects(fb, false, AttackResult.SUCCESS);
    }
}
