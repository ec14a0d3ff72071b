using System.Reflection;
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

	// Heroic fortitude (equipment) becomes a buff that turns one KO into a heal, then
	// expires and leaves the match inventory.
	[Fact]
	public void HeroicFortitudeSavesOneKOThenLeavesTheInventory()
	{
		GameState state = Add<GameState>();
		player_ai hero = Hero();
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

	// The HUD's inventory popup (a button per item: count and icon) as the hero uses it. A
	// medkit does nothing for an unhurt hero, heals a hurt one for a (saved) charge, and with none
	// left sends the player to the store (its page here holds no widgets).
	[Fact]
	public void TheInventoryPopupUsesAMedkitForAChargeAndSendsToTheStoreWithout()
	{
		StoreInventory.Initialize();
		LevelRig.Achievements();
		LevelRig.Match();
		Add<FigureManager>().MainFigIndex = 6;
		IngameUI hud = LevelRig.Hud();
		LevelRig.Prefab("UI Prefabs/Ingame/Store", go => go.AddComponent<IngameStore>());
		InventoryPopup popup = EngineHost.Prefabs["UI Prefabs/InventoryPopup"].GetComponent<InventoryPopup>();
		popup.m_titleLabel = LevelRig.Child<UILabel>(popup.gameObject, "Title");
		foreach (FieldInfo field in typeof(InventoryPopup).GetFields())
		{
			if (field.FieldType != typeof(GameObject))
				continue;
			GameObject button = LevelRig.Child(popup.gameObject, field.Name);
			LevelRig.Child<UILabel>(button, "Count");
			LevelRig.Child<UISprite>(button, "Icon");
			field.SetValue(popup, button);
		}
		player_ai hero = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0), Figures.Dial(8));
		EngineHost.RunFrames(2);
		InventoryItem medkit = StoreInventory.GetInventoryItemByClassName("MedkitItem");
		medkit.AddCharges(1);
		hud.OpenInventoryPopup();
		popup = (InventoryPopup)Object.FindObjectOfType(typeof(InventoryPopup));

		popup.SendMessage("SelectInventory", popup.m_medkit);
		Assert.Equal(1, medkit.Charges);
		hero.TakeDamage(2, null);
		popup.SendMessage("SelectInventory", popup.m_medkit);
		Assert.Equal(0, hero.CurrentClick());
		Assert.Equal(0, StoreInventory.GetItemByClassName("MedkitItem").Charges);
		Assert.Null(Object.FindObjectOfType(typeof(IngameStore)));
		popup.SendMessage("SelectInventory", popup.m_medkit);
		Assert.NotNull(Object.FindObjectOfType(typeof(IngameStore)));
	}

	// A thug's dial as the assets hold it ("Dials/Dial_3Clicks": a segment per click and a
	// blob shadow). Spent clicks go black, the last left red; a heal gives them back; a KO takes
	// the dial away.
	[Fact]
	public void TheClickRingFollowsDamageHealAndKO()
	{
		LevelRig.Prefab("Dials/Dial_3Clicks", go =>
		{
			for (int i = 1; i <= 3; i++)
				LevelRig.Child<MeshRenderer>(go, "Click_" + i);
			LevelRig.Child<MeshRenderer>(go, "blob_shadow");
		});
		player_ai hero = Hero();
		minion_ai thug = Figures.Make<minion_ai>("Thug", Figures.Tile(1, 0), Figures.Dial(3));
		thug.DontSpawnClickRing = false;
		EngineHost.RunFrame();
		Transform ring = thug.m_ClickBase.GetMyTransform();
		Color Segment(int i) => ring.Find("Click_" + i).renderer.material.color;

		thug.TakeDamage(2, hero.gameObject);
		Assert.Equal(new[] { Color.black, Color.black, Color.red }, new[] { Segment(1), Segment(2), Segment(3) });
		thug.ApplyRegen(2, hero.gameObject, true);
		Assert.Equal(Segment(3), Segment(1));
		Assert.NotEqual(Color.black, Segment(1));
		thug.TakeDamage(3, hero.gameObject);
		Assert.False(ring.gameObject.activeSelf);
	}

	// Rocket boots give the figure leap/climb for 30 s: hindering terrain and breakaway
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

	// A regeneration buff (passive) halves the hero's next heal interval (5 s) through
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
