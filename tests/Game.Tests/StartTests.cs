/*
 * Boots the game through typed commands and checks what startup leaves in PlayerPrefs and scenes:
 * the app-rating keys and use count across two boots, then the scene walk from Boot to MainMenu. A
 * store is built for the picked universe, and a second pick reuses the same store object with new
 * packs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void InitFirstFrameWritesRatingKeysAndASecondStartRaisesUseCount()
	{
		Scenes.Boot();
		EngineHost.RunFrame();
		Assert.True(PlayerPrefs.HasKey("appRating.firstusetime"));
		Assert.Equal(1, PlayerPrefs.GetInt("appRating.usecount"));

		// The second boot reads 2, so the count written by the first boot survives this reset.
		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		Scenes.Boot();
		EngineHost.RunFrame();
		Assert.Equal(2, PlayerPrefs.GetInt("appRating.usecount"));
	}

	/// <summary>
	/// Ids of the current store's token packs, in the order the store gives them.
	/// </summary>
	static string[] Tokens() { return StoreManager.Instance.GetTokenPacks().Select(t => t.Id).ToArray(); }

	// Boot -> property_check -> LoadScreen -> MainMenu, the splash's and the picker's tween
	// callbacks typed in; a later pick from the main menu rebuilds the same store for the new universe.
	[Fact]
	public void TypedStepsWalkFromBootToTheMainMenuAndARepickRebuildsTheStore()
	{
		Scenes.Boot();
		Program.Command("frames 30");
		Program.Command("send LogoSplash CDDone");
		Assert.Equal("property_check", Application.loadedLevelName);
		Program.Command("send PropertyScreen PlayMarvel");
		Assert.Equal(FigureInfo.UniverseType.MARVEL, Utils.CurrentProperty);
		Program.Command("send PropertyScreen GotoLoad");
		Assert.True(PlayerPrefs.HasKey("objective.MARVEL.slot0"));
		Program.Command("frames 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		StoreManager store = StoreManager.Instance;
		Assert.Equal(new[] { "tokens01_500" }, Tokens());

		Program.Command("load property_check");
		Program.Command("send PropertyScreen PlayDC");
		Program.Command("send PropertyScreen GotoLoad");
		Assert.Equal(new[] { "tokens02_500" }, Tokens());
		Program.Command("send " + store.name + " OnPurchaseSuccess com.quanezo.torderio.elite.02r_robin");
		Assert.DoesNotContain(EngineHost.AllPrefs(), p => p.Key.EndsWith("02r_robin"));
		Assert.True(PlayerPrefs.HasKey("objective.DC.slot0"));
		Program.Command("frames 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// Same object, not a new one, so the repick rebuilds this store rather than replacing it.
		Assert.Same(store, StoreManager.Instance);
	}
}
