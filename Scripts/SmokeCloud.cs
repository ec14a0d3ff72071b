/*
 * Smoke Cloud power: Activate returns SUCCESS at once, while a coroutine plays the attacker's
 * animation, waits for it to end, spawns smoke prefabs on the attacker's tile and its neighbours,
 * then plays a closing clip.
 */
using UnityEngine;
using System.Collections;

public class SmokeCloud : SpecialPowerBase 
{
	public float m_fSmokeLife = 10f;
	
	
	void Awake()
	{
		m_activateType = Type.ACTIVATED;
		SetStringIfNull( ref m_sIconName, "Smoke-Cloud");
		
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/text_SmokeCloud";
		m_effectManager.ActivationSound = "Sounds/powers/fx_sound_power_smokeCloud";
	}

	public override AttackResult Activate( GameObject goAttacker, GameObject goTarget)
	{
		if( !goAttacker)
			return AttackResult.INVALID_ATTACK;
		
		FigureBase map = goAttacker.GetComponent<FigureBase>();
		string sAnim = GetAnimation();
		StartCoroutine( PlayAnimThenSmoke( map, sAnim));
		
		PlayActivationEffects( map);
		
		return AttackResult.SUCCESS;
	}
	
	private IEnumerator PlayAnimThenSmoke( FigureBase fbAttacker, string sAnim)
	{
		string sAnimToPlay = sAnim;
		int iX=0;
		int iY=0;
		
		// find animation to play
		if( !string.IsNullOrEmpty( sAnim) && fbAttacker.m_myAnimation)
		{
			// Prefers the plain clip; if that is missing it tries the name with "_start" appended,
			// and whichever name is chosen is the one the wait loop polls.
			if( fbAttacker.m_myAnimation[ sAnimToPlay] != null)
			{
				fbAttacker.PlayAnimUntilDone( sAnimToPlay, true);
			}
			else if( fbAttacker.m_myAnimation[ sAnimToPlay + "_start"])
			{
				sAnimToPlay += "_start";
				fbAttacker.PlayAnimUntilDone( sAnimToPlay, true);
			}
		}
		
		// wait until animation finishes
		if( fbAttacker.m_myAnimation)
		{
			// Checks every 0.1 seconds until the chosen clip stops playing.
			while( fbAttacker.m_myAnimation.IsPlaying( sAnimToPlay))
			{
				yield return new WaitForSeconds( 0.1f);
			}
		}
		
		// create smoke clouds
		Vector3 vLoc = fbAttacker.transform.position;
		float fHeight = fbAttacker.transform.position.y;
		Utils.GetTileIndexes( vLoc, out iX, out iY);
		SpawnSmokeAtTile( iX, iY, fHeight);
		// Reads the first eight entries of Utils.AdjacentTiles as tile offsets from the centre
		// tile.
		for( int i=0;i<8;i++)
		{
			SpawnSmokeAtTile( iX + Utils.AdjacentTiles[i].iDiffX, iY + Utils.AdjacentTiles[i].iDiffZ, fHeight);
		}
		
		// play post-activation animation
		if( fbAttacker.m_myAnimation && fbAttacker.m_myAnimation[ sAnim + "_end"] != null)
		{
			fbAttacker.PlayAnimUntilDone( sAnim + "_end", true);
		}
	}
	
	protected void SpawnSmokeAtTile( int iX, int iY, float fHeight)
	{
		string sName = "MFV/Particles/Powers/pwrFx_SmokeCloud";
		Quaternion q = Quaternion.identity;
		Vector3 vLoc = Utils.GetTilePosition( iX, iY, false);
		// Places the smoke at the attacker's height plus 0.11, not at the tile's own height.
		vLoc.y = fHeight + 0.11f;
		Object.Instantiate( Resources.Load( sName), vLoc, q);
	}
}
