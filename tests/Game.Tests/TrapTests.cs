using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TrapTests : GameTest
{
	static GameObject Spot(string sName, Vector3 vPos)
	{
		FriendlyStart spot = Add<FriendlyStart>(sName);
		spot.transform.position = vPos;
		return spot.gameObject;
	}

	static LootTable Table(GameObject go, string sItem)
	{
		LootTable table = go.AddComponent<LootTable>();
		table.m_loot = new[] { new LootItem { m_sLootName = sItem } };
		table.m_iLootChance = 100;
		return table;
	}

	static GameObject[] Live<T>() where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Select(c => ((Component)c).gameObject).ToArray();
	}

	// What a figure's collider entering or leaving a trigger gets from the physics engine.
	static void Step(GameObject trigger, player_ai hero, bool bOn = true)
	{
		trigger.SendMessage(bOn ? "OnTriggerEnter" : "OnTriggerExit", hero.GetComponent<Collider>());
	}

	// A survival level whose scene holds a trap manager (its trap table), two trap spots
	// on one trap layer and a powerup spot; the arena's powerup table and the trap and powerup
	// prefabs. The first wave lays the traps and the powerup; the hero (in on click 3) picks the
	// powerup up at once (with no floor here it would fall away after 1 s), steps off one trap
	// before its countdown ends (spared) and stays on the other (hurt).
	[Fact]
	public void TheFirstWaveLaysTrapsAndAPowerupThatTheHeroSetsOff()
	{
		LevelRig.Prefab("Items/Traps/Spikes", go =>
		{
			go.AddComponent<BoxCollider>().isTrigger = true;
			MineEvent mine = go.AddComponent<MineEvent>();
			mine.m_effects = new EffectManager();
			go.AddComponent<MineTrigger>().m_myEvent = mine;
		});
		LevelRig.Prefab("Items/Powerups/PowerupHealth", go =>
		{
			go.AddComponent<BoxCollider>().isTrigger = true;
			HealPowerup heal = go.AddComponent<HealPowerup>();
			heal.m_effects = new EffectManager();
			heal.m_iMinHeal = heal.m_iMaxHeal = 2;
			MineTrigger trigger = go.AddComponent<MineTrigger>();
			trigger.m_fCountdownTime = 0;
			trigger.m_myEvent = heal;
			go.AddComponent<PowerupEvent>();
		});
		LevelRig.Achievements();
		ArenaManager arena = LevelRig.Match();
		arena.m_iFirstWavePowerupCount = 1;
		Table(arena.gameObject, "PowerupHealth");
		TrapManager traps = Add<TrapManager>();
		traps.m_trapTable = Table(traps.gameObject, "Spikes");
		arena.m_trapManager = traps;
		GameObject[] spots = { Spot("TrapSpawnLoc", Figures.Tile(3, 0)), Spot("TrapSpawnLoc", Figures.Tile(3, 4)) };
		foreach (GameObject spot in spots)
			spot.GetComponent<FriendlyStart>().m_sLayerName = "trap1";
		Spot("PowerupSpawnLoc", Figures.Tile(0, 4));
		IngameUI hud = LevelRig.Hud();
		hud.m_mainStats = LevelRig.Child<PlayerStatDisplay>(hud.gameObject, "Main Stats");
		hud.m_allyStats = LevelRig.Child<PlayerStatDisplay>(hud.gameObject, "Ally Stats");
		player_ai hero = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0), Figures.Dial(8));
		hero.gameObject.AddComponent<CapsuleCollider>();
		hero.StartingClick = 3;
		Utils.GetGameState().PlayerChar = hero.gameObject;

		for (int i = 0; i < 300 && Live<MineEvent>().Length == 0; i++)
			EngineHost.RunFrame();
		GameObject[] laid = Live<MineEvent>();
		Assert.Equal(spots.Select(s => s.transform.position).OrderBy(v => v.z), laid.Select(t => t.transform.position).OrderBy(v => v.z));
		GameObject powerup = Assert.Single(Live<HealPowerup>());
		Assert.Equal(Figures.Tile(0, 4), powerup.transform.position);

		Step(powerup, hero);
		EngineHost.RunFrames(2);
		Assert.Equal(1, hero.CurrentClick());
		Assert.True(powerup == null);

		GameObject spared = laid[0], hurt = laid[1];
		Step(spared, hero);
		EngineHost.RunFrames(30);
		Step(spared, hero, false);
		Step(hurt, hero);
		EngineHost.RunFrames(70);
		Assert.Equal(3, hero.CurrentClick());
		Assert.True(hurt == null);
		Assert.False(spared == null);
	}

	// The loot rules both tables rest on: an entry of weight 0 is never drawn, and a table whose
	// chance is 0 drops nothing.
	[Fact]
	public void AZeroWeightIsNeverDrawnAndAZeroChanceDropsNothing()
	{
		LootTable table = Add<LootTable>();
		table.m_loot = new[] { new LootItem { m_sLootName = "Never", m_iLootChance = 0 }, new LootItem { m_sLootName = "Health", m_iLootChance = 2 },
			new LootItem { m_sLootName = "Never", m_iLootChance = 0 } };
		for (int i = 0; i < 50; i++)
			Assert.Equal("Health", table.ChooseItem());
		table.m_iLootChance = 0;
		Assert.Null(table.SpawnLootAtLoc(Figures.Tile(1, 1)));
	}

	// On a level, an explosion hurts the figures within its range (a hero and a thug 2.5 units off)
	// and not one further off (a thug 5 units off); clickables beyond its range are pushed.
	[Fact]
	public void AnExplosionHurtsTheFiguresInItsRangeOnly()
	{
		Level.Load();
		player_ai hero = Figures.Make<player_ai>("Hero", new Vector3(2.5f, 0, 0));
		hero.gameObject.AddComponent<CapsuleCollider>();
		minion_ai near = Figures.Make<minion_ai>("Thug", new Vector3(0, 0, 2.5f)), far = Figures.Make<minion_ai>("Thug", new Vector3(0, 0, -5));
		near.gameObject.AddComponent<BoxCollider>();
		far.gameObject.AddComponent<BoxCollider>();
		EngineHost.RunFrame();
		ExplosionEvent bomb = Add<ExplosionEvent>();
		bomb.m_effects = new EffectManager();
		bomb.Activate();
		Assert.Equal(new[] { 2, 2, 0 }, new[] { hero.CurrentClick(), near.CurrentClick(), far.CurrentClick() });

		// A crate in the outer ring of a bomb with no figure in range is still pushed.
		var crateObject = new GameObject("Crate") { tag = "ClickableObject" };
		crateObject.transform.position = new Vector3(0, 0, -25);
		Figures.Dress<object_ai>(crateObject, null);
		crateObject.AddComponent<BoxCollider>();
		Rigidbody body = crateObject.AddComponent<Rigidbody>();
		body.isKinematic = true;
		EngineHost.RunFrame();
		ExplosionEvent lone = Add<ExplosionEvent>();
		lone.transform.position = new Vector3(0, 0, -20);
		lone.m_effects = new EffectManager();
		lone.Activate();
		Assert.False(body.isKinematic);
	}
}
