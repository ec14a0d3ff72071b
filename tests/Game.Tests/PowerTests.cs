using UnityEngine;
using Xunit;

public class PowerTests : GameTest
{
	// The hero as its prefab holds it (8 clicks of 1 hp), in a level whose HUD holds its two stat
	// panels and damage floaters; the store's items are known from the main menu.
	static player_ai Hero()
	{
		StoreInventory.Initialize();
		IngameUI ui = Add<IngameUI>();
		ui.m_mainStats = LevelRig.Child<PlayerStatDisplay>(ui.gameObject, "Main Stats");
		ui.m_allyStats = LevelRig.Child<PlayerStatDisplay>(ui.gameObject, "Ally Stats");
		Add<ResourceManager>();
		ui.gameObject.AddComponent<Camera>();
		ui.m_floaters = LevelRig.Child<UIAnchor>(ui.gameObject, "Floaters");
		ui.m_damageFloater = LevelRig.Prefab("UI Prefabs/Ingame/DamageFloater", go => LevelRig.Child<UILabel>(go, "Label"));
		player_ai hero = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0), Figures.Dial(8));
		EngineHost.RunFrame();
		return hero;
	}

	// Job 7: items used as the in-game inventory uses them. A medkit heals and spends a (saved)
	// charge, on an unhurt hero neither;
	// heroic fortitude (equipment) becomes a buff that turns one KO into a heal, then expires and
	// leaves the match inventory.
	[Fact]
	public void AMedkitHealsForAChargeAndHeroicFortitudeSavesOneKOThenLeavesTheInventory()
	{
		GameState state = Add<GameState>();
		player_ai hero = Hero();
		InventoryItem medkit = StoreInventory.GetInventoryItemByClassName("MedkitItem");
		medkit.AddCharges(2);

		Assert.Null(medkit.Use(hero));
		Assert.Equal(2, medkit.Charges);
		hero.TakeDamage(5, null);
		Assert.IsType<MedkitItem>(medkit.Use(hero));
		Assert.Equal(0, hero.CurrentClick());
		Assert.Equal(1, StoreInventory.GetItemByClassName("MedkitItem").Charges);

		InventoryItem fortitude = StoreInventory.GetInventoryItemByClassName("HeroicFortitude");
		fortitude.AddCharges(1);
		state.AddInventory(fortitude);
		SpecialPowerBase power = fortitude.Use(hero);
		Assert.True(power.FromItem);
		Assert.True(hero.GetBuffManager().DoesPowerExist(typeof(HeroicFortitude)));
		Assert.Same(power, fortitude.Use(hero));
		Assert.Equal(0, fortitude.Charges);

		Assert.False(hero.TakeDamage(8, null));
		Assert.False(hero.IsDead());
		Assert.Equal(6, hero.CurrentClick());
		EngineHost.RunFrame();
		Assert.False(hero.GetBuffManager().DoesPowerExist(typeof(HeroicFortitude)));
		Assert.Empty(state.GetInventory());
		Assert.True(hero.TakeDamage(2, null));
	}

	// Issue 6: rocket boots give the figure leap/climb for 30 s: hindering terrain and breakaway
	// no longer hold it, and the buff manager drops the power when it runs out.
	[Fact]
	public void RocketBootsAddALeapClimbThatIgnoresHinderingTerrainForThirtySeconds()
	{
		player_ai hero = Hero();
		InventoryItem boots = StoreInventory.GetItemByClassName("RocketBoots");
		boots.AddCharges(1);
		hero.SetHindering();
		Assert.True(hero.OnHinderingTerrain());

		Assert.IsType<RocketBoots>(boots.Use(hero));
		BuffManager buffs = hero.GetBuffManager();
		Assert.NotNull(hero.GetComponent<LeapClimb>());
		Assert.True(buffs.IsRuleApplicable(null, PowerBase.Rule.IGNORE_HINDERING));
		Assert.True(buffs.IsRuleApplicable(null, PowerBase.Rule.IGNORE_BREAKAWAY));
		Assert.False(buffs.IsRuleApplicable(null, PowerBase.Rule.PENETRATING_DAMAGE));
		Assert.False(hero.OnHinderingTerrain());
		Assert.Equal(0, boots.Charges);

		EngineHost.RunFrames(29 * 30);
		hero.SetHindering();
		Assert.False(hero.OnHinderingTerrain());
		EngineHost.RunFrames(2 * 30);
		Assert.False(buffs.IsRuleApplicable(null, PowerBase.Rule.IGNORE_HINDERING));
		hero.SetHindering();
		Assert.True(hero.OnHinderingTerrain());
	}

	// Issue 6: a regeneration buff (passive) halves the hero's next heal interval (5 s) through
	// the buff manager, and goes with the click it heals; an outwitted buff neither scales the
	// interval nor lends its rules.
	[Fact]
	public void ARegenBuffHalvesTheHealIntervalUntilTheNextClickUnlessOutwitted()
	{
		player_ai hero = Hero();
		hero.TakeDamage(6, null);
		BuffManager buffs = hero.GetBuffManager();
		// What a regeneration pickup (BuffEvent) gives: the power by name, for its duration.
		RegenPowerup regen = hero.gameObject.AddComponent<RegenPowerup>();
		regen.m_fNextClickChance = 0;
		regen.Duration = 60;
		hero.AddEffect(regen);
		Assert.Equal(2.5f, buffs.AdjustHealTime(5f));

		EngineHost.RunFrames(8 * 30 - 1);
		Assert.Equal(4, hero.CurrentClick());
		Assert.False(buffs.DoesPowerExist(typeof(RegenPowerup)));
		EngineHost.RunFrames(75);
		Assert.Equal(4, hero.CurrentClick());

		regen = hero.gameObject.AddComponent<RegenPowerup>();
		hero.AddEffect(regen);
		regen.SetOutwitted(30);
		Assert.Equal(5f, buffs.AdjustHealTime(5f));
		LeapClimb leap = hero.gameObject.AddComponent<LeapClimb>();
		hero.AddEffect(leap);
		leap.SetOutwitted(30);
		Assert.False(buffs.IsRuleApplicable(null, PowerBase.Rule.IGNORE_HINDERING));
	}
}
