using System;
using UnityEngine;
using Xunit;

// Figures as their prefabs hold them: the AI component, a dial (one build), tag and layer.
public static class Figures
{
	public static DialSettings Dial(int iClicks, int iAttack = 8, int iDefense = 10, int iDamage = 1)
	{
		var d = new DialSettings { m_Clicks = new ClickSetting[iClicks] };
		for (int i = 0; i < iClicks; i++)
			d.m_Clicks[i] = new ClickSetting { m_AttackValue = iAttack, m_DefenseValue = iDefense, m_DamageValue = iDamage };
		return d;
	}

	// The AI (or object), its dial and DontSpawnClickRing (arena figures); figures on their side's
	// tag and layer.
	public static T Dress<T>(GameObject go, DialSettings dial) where T : FigureBase
	{
		if (typeof(T) == typeof(minion_ai))
		{
			go.tag = "Enemy";
			go.layer = (int)Layers.ENEMY;
		}
		else if (typeof(T) != typeof(object_ai))
		{
			go.tag = typeof(T) == typeof(player_ai) ? "Player" : "Untagged";
			go.layer = (int)Layers.PLAYER;
		}
		T ai = go.AddComponent<T>();
		ai.m_builds.Add(dial ?? Dial(4));
		ai.DontSpawnClickRing = true;
		return ai;
	}

	public static T Make<T>(string sName, Vector3 vPos, DialSettings dial = null) where T : AI_Base
	{
		var go = new GameObject(sName);
		go.transform.position = vPos;
		return Dress<T>(go, dial);
	}

	// A figure's prefab (built inactive, then an asset under its Resources path).
	public static void Prefab<T>(string sPath, DialSettings dial, Action<GameObject> more = null) where T : FigureBase
	{
		LevelRig.Prefab(sPath, go => { Dress<T>(go, dial); if (more != null) more(go); });
	}

	// The centre of tile (x, z).
	public static Vector3 Tile(int x, int z) { return new Vector3((x + 0.5f) * Utils.TILE_SIZE, 0, (z + 0.5f) * Utils.TILE_SIZE); }
}

public class CombatTests : GameTest
{
	// Hit points spend clicks from the starting click on; the last one is a KO, which the attacker
	// hears of (it drops its target); resurrection puts the figure back on its starting click.
	[Fact]
	public void DamageSpendsClicksTheLastKnocksOutTellsTheAttackerAndResurrectionBringsBack()
	{
		player_ai p = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0));
		minion_ai m = Figures.Make<minion_ai>("Thug", Figures.Tile(1, 0));
		m.StartingClick = 1;
		EngineHost.RunFrames(1);
		Assert.Equal(1, m.CurrentClick());
		Assert.Equal(3, m.GetClicksRemaining());
		p.SetAttackTarget(m.gameObject);
		Assert.Same(m.gameObject, p.GetAttackTarget());

		Assert.False(m.TakeDamage(1, p.gameObject));
		Assert.Equal(2, m.CurrentClick());
		Assert.Same(p.gameObject, m.GetAttackTarget());
		Assert.True(m.TakeDamage(2, p.gameObject));
		Assert.True(m.IsDead());
		Assert.Equal(0, m.GetClicksRemaining());
		Assert.Null(p.GetAttackTarget());
		Assert.False(m.TakeDamage(1, p.gameObject));

		m.Resurrect();
		Assert.False(m.IsDead());
		Assert.Equal(1, m.CurrentClick());
		Assert.Equal(m.PermClickHp, m.CurrentClickHP);
	}

	// Attack 8 + two dice against the defence: a natural 12 is a critical hit whatever the defence
	// (+1 damage), a natural 2 misses whatever the attack, else a total under the defence misses.
	[Theory]
	[InlineData(12, 21, 2)]
	[InlineData(10, 17, 1)]
	[InlineData(5, 17, 0)]
	[InlineData(2, 9, 0)]
	public void TheDiceDecideHitMissAndCriticalOfAPlayersAttack(int iRoll, int iDefense, int iClicksLost)
	{
		Add<GameState>().AutoAttack = false;
		player_ai p = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0));
		minion_ai m = Figures.Make<minion_ai>("Thug", Figures.Tile(1, 0), Figures.Dial(4, 8, iDefense));
		m.MyChanceToBeKB = 0;
		EngineHost.RunFrames(1);

		int iSeed = 0;
		for (; ; iSeed++)
		{
			UnityEngine.Random.seed = iSeed;
			if (UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7) == iRoll) break;
		}
		UnityEngine.Random.seed = iSeed;
		p.PlayerAttackTargetAt(m.gameObject, IsometricController.GestureType.TAP);
		Assert.Equal(iRoll, BasicAttack.LastRoll);
		Assert.Equal(iClicksLost, m.CurrentClick());
		// The attack starts a cooldown: a second tap at once does nothing.
		p.PlayerAttackTargetAt(m.gameObject, IsometricController.GestureType.TAP);
		Assert.Equal(iClicksLost, m.CurrentClick());
	}

	// A hero with range 4 fires twice at a thug 3 tiles away; each time the bolt (pooled once, as
	// InitLevel pools a power's projectile) flies to the thug and goes back to its pool.
	[Fact]
	public void EachShotsBoltFliesToTheTargetAndBackToItsPool()
	{
		Add<ResourceManager>();
		LevelRig.Prefab("Projectiles/Bolt", go => go.AddComponent<Projectile_ai>());
		ResourceManager.RegisterPool("Projectiles/Bolt", 1);
		Add<GameState>();
		DialSettings dial = Figures.Dial(4);
		dial.m_range = 4;
		player_ai p = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0), dial);
		minion_ai m = Figures.Make<minion_ai>("Thug", Figures.Tile(3, 0));
		m.enabled = false;
		(p.m_basicAttack = p.gameObject.AddComponent<PowerBase>()).m_sProjectile = "Projectiles/Bolt";
		EngineHost.RunFrame();

		p.PlayerAttackTargetAt(m.gameObject, IsometricController.GestureType.TAP);
		EngineHost.RunFrame();
		GameObject bolt = Level.Find<Projectile_ai>().gameObject;
		for (int i = 0; i < 2; i++)
		{
			Level.Until(() => !bolt.activeSelf, 60);
			Assert.Equal(0, Utils.GridDistanceBetween(m.GetPosition(), bolt.transform.position));
			Level.Until(() => bolt.activeSelf, 60);
		}
	}

	// An area attack finds the figures on the other side's layer around its source.
	[Fact]
	public void AnAreaAttackReachesTheEnemyBesideTheHero()
	{
		player_ai hero = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0), Figures.Dial(8, 30, 10, 1));
		minion_ai thug = Figures.Make<minion_ai>("Thug", Figures.Tile(1, 0), Figures.Dial(4, 7, 0, 1));
		thug.gameObject.AddComponent<BoxCollider>();
		EngineHost.RunFrame();

		hero.gameObject.AddComponent<AreaAttack>().Activate(hero.gameObject, null);
		Assert.True(thug.CurrentClick() > 0);
	}
}
