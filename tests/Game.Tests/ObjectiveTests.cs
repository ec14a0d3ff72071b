using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectiveTests : GameTest
{
	public ObjectiveTests()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
	}

	// An objective as the inspector lists it: 30 glory, skipped for 50.
	static ObjectiveDesc Desc(int iUid, ObjectiveType type, string[] data,
		FigureInfo.UniverseType property = FigureInfo.UniverseType.ALL, bool bPremium = false)
	{
		return new ObjectiveDesc { UniqueId = iUid, Name = "Objective " + iUid, Description = "", Type = type, GenericData = data,
			Property = property, IsPremium = bPremium, CompletionPoints = 1, SkipCost = 50,
			Reward = new BonusEntry { Type = BonusPrizeType.GLORY, Amount = 30 } };
	}

	// Knock out iGoal minions, or bosses (any map, any difficulty, any villain).
	static ObjectiveDesc KOs(int iUid, int iGoal, ObjectiveType type = ObjectiveType.Total_Minion_KO,
		FigureInfo.UniverseType property = FigureInfo.UniverseType.ALL, bool bPremium = false)
	{
		return Desc(iUid, type, new[] { iGoal.ToString(), "", "Any", "", "" }, property, bPremium);
	}

	// The boot scene's ObjectiveManager with its inspector lists filled; it starts on the next frame.
	static ObjectiveManager Manager(IEnumerable<int> chain, params ObjectiveDesc[] objectives)
	{
		GameObject go = new GameObject("ObjectiveManager");
		go.SetActive(false);
		ObjectiveManager manager = go.AddComponent<ObjectiveManager>();
		manager.m_objectives = objectives.ToList();
		manager.m_objectiveChain = chain.ToList();
		go.SetActive(true);
		EngineHost.RunFrame();
		return manager;
	}

	static int[] Slots()
	{
		return ObjectiveManager.GetCurrentObjectives().Select(o => o == null ? -1 : o.Parameters.UniqueId).ToArray();
	}

	// A level where the hero is in: the ArenaManager begins the objectives' session.
	static void StartMatch()
	{
		LevelRig.Achievements();
		LevelRig.Match();
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		Utils.GetGameState().PlayerChar = hero;
		EngineHost.RunFrames(2);
	}

	// Boot's manager fills its slots from the chain when the universe is picked; in a won match the
	// hero's KOs complete the first, whose reward is paid at the end as the next in the chain
	// takes its slot.
	[Fact]
	public void ObjectivesFillSlotsFromTheChainCountKOsAndPayTheirReward()
	{
		Manager(new[] { 1, 2, 3, 4 }, KOs(1, 2), KOs(2, 5), Desc(3, ObjectiveType.Store_Ingame_Buy, new[] { "1" }), KOs(4, 3));
		ObjectiveManager.NewProperty();
		Assert.Equal(new[] { 1, 2, 3 }, Slots());
		Assert.Equal(2, PlayerPrefs.GetInt("objective.DC.slot1"));

		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug", 2)) });
		LevelRig.SetMoney(100);
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 2, 300);
		arena.GetMinions()[0].GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Assert.Equal(0.5f, ObjectiveManager.GetCurrentObjectives()[0].GetProgress());
		arena.GetMinions()[1].GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Assert.True(ObjectiveManager.GetCurrentObjectives()[0].IsCompleted);
		Assert.Equal(2, ObjectiveManager.GetCurrentObjectives()[1].GetAmount());

		Level.Until(() => Level.Find<GameOverScreen>() != null, 900);
		Assert.Equal(130, CurrencyManager.GetSoftMoney());
		Assert.Equal(new[] { 4, 2, 3 }, Slots());
		Assert.Equal("1,", PlayerPrefs.GetString("objective.DC.all"));
		Assert.Equal(2, PlayerPrefs.GetInt("objective.DC.slot1.data"));
		Assert.Equal(new[] { 1 }, ObjectiveManager.GetCompletedList().Select(d => d.UniqueId));
	}

	// The slots' objectives and counts are saved per universe and loaded again at the next start.
	[Fact]
	public void SlotsAndTheirCountsComeBackAfterARestart()
	{
		ObjectiveDesc[] list = { KOs(1, 3), KOs(2, 3), KOs(3, 3), KOs(4, 3) };
		Manager(new[] { 1, 2, 3, 4 }, list);
		ObjectiveManager.NewProperty();
		StartMatch();
		EnemyKOObj.SendData("Thug(Clone)", false, false);
		ObjectiveManager.EndSession(false);

		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		Manager(new[] { 1, 2, 3, 4 }, list);
		ObjectiveManager.NewProperty();
		Assert.Equal(new[] { 1, 2, 3 }, Slots());
		Assert.Equal(1, ObjectiveManager.GetCurrentObjectives()[0].GetAmount());
	}

	// Past the chain, slots are drawn at random from this universe's (or any universe's)
	// objectives not yet held, with at most one premium objective at a time.
	[Fact]
	public void PicksAfterTheChainKeepToTheUniverseAndOnePremium()
	{
		const ObjectiveType BOSS = ObjectiveType.Total_Boss_KO;
		Manager(new[] { 1 }, KOs(1, 3), KOs(2, 1, BOSS, FigureInfo.UniverseType.MARVEL),
			KOs(3, 1, BOSS, FigureInfo.UniverseType.DC, true), KOs(4, 1, BOSS, FigureInfo.UniverseType.ALL, true), KOs(5, 1, BOSS));
		ObjectiveManager.NewProperty();

		int[] slots = Slots();
		Assert.Equal(1, slots[0]);
		Assert.DoesNotContain(2, slots);
		Assert.Contains(5, slots);
		Assert.Single(ObjectiveManager.GetCurrentObjectives(), o => o.IsPremium);
	}

	// A reward is glory (soft money), charges of an item, or a store figure marked bought.
	[Theory]
	[InlineData(BonusPrizeType.GLORY, "", 30, "currency.soft", 130)]
	[InlineData(BonusPrizeType.ITEM, "item1", 2, "power.item1", 2)]
	[InlineData(BonusPrizeType.FIGURE, "com.quanezo.torderio.elite.02r_flash", 1, "com.quanezo.torderio.elite.02r_flash", 1)]
	public void ACompletedObjectivePaysItsKindOfReward(BonusPrizeType type, string sValue, int iAmount, string sKey, int iExpected)
	{
		// The menu's store and item list (counts read from this player's prefs).
		PlayerPrefs.SetInt("power.item1", 0);
		StoreInventory.Initialize();
		Add<StoreManager>();
		ObjectiveDesc desc = KOs(1, 1);
		desc.Reward = new BonusEntry { Type = type, Value = sValue, Amount = iAmount };
		Manager(new[] { 1, 2, 3 }, desc, KOs(2, 5), KOs(3, 5));
		ObjectiveManager.NewProperty();
		StartMatch();
		LevelRig.SetMoney(100);

		EnemyKOObj.SendData("Thug(Clone)", false, false);
		ObjectiveManager.EndSession(true);
		Assert.Equal(iExpected, PlayerPrefs.GetInt(sKey));
	}

	// The pause screen's objective cards: skipping one costs its SkipCost, refused without the money.
	[Theory]
	[InlineData(80, true)]
	[InlineData(30, false)]
	public void PausedPlayerPaysTheSkipCostToCompleteAnObjective(int iMoney, bool bSkipped)
	{
		Manager(new[] { 1, 2, 3, 4 }, KOs(1, 5), KOs(2, 5), KOs(3, 5), KOs(4, 5));
		ObjectiveManager.NewProperty();
		StartMatch();
		IngameUI hud = LevelRig.Hud();
		LevelRig.PauseScreen();
		EngineHost.RunFrames(2);
		LevelRig.SetMoney(iMoney);

		hud.OpenPauseMenu(null);
		EngineHost.RunFrame();
		MainPauseScreen pause = Object.FindObjectOfType(typeof(MainPauseScreen)) as MainPauseScreen;
		// The second card's skip button, then the popup's confirm button.
		pause.Purchase(pause.m_cards[1].m_skipButton);
		Assert.Equal("50", pause.m_objectiveCostLabel.text);
		pause.SendMessage("ConfirmPurchase");

		Assert.Equal(bSkipped ? iMoney - 50 : iMoney, CurrencyManager.GetSoftMoney());
		Assert.Equal(bSkipped, ObjectiveManager.GetCurrentObjectives()[1].IsCompleted);
		Assert.Equal(!bSkipped, pause.m_errorPopup.activeSelf);
		Assert.Equal(!bSkipped, pause.m_cards[1].m_skipButton.activeSelf);

		// At the match's end the skipped objective pays and is replaced.
		ObjectiveManager.EndSession(true);
		Assert.Equal(bSkipped ? new[] { 1, 4, 3 } : new[] { 1, 2, 3 }, Slots());
		Assert.Equal(bSkipped ? iMoney - 50 + 30 : iMoney, CurrencyManager.GetSoftMoney());
	}

	// With fewer objectives than slots the last slot stays empty, and a match still starts.
	[Fact]
	public void WithTwoObjectivesTheThirdSlotStaysEmptyAndAMatchStarts()
	{
		Manager(new[] { 1, 2 }, KOs(1, 3), KOs(2, 3));
		ObjectiveManager.NewProperty();
		Assert.Equal(new[] { 1, 2, -1 }, Slots());

		StartMatch();
		Assert.Null(ObjectiveManager.GetSessionSnapshot()[2]);
	}
}
