using System.Linq;
using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
	// MenuManager.Start loads the "copyright" table, whose text the main menu shows, and
	// StoreManager.Start the "inventory" table, which names the store's items, in English.
	[Fact]
	public void MainMenuAndStoreShowTextsFromTheLoadedTables()
	{
		MenuManager menu = MenuTests.MainMenu();
		Assert.Equal("Copyright notice (DC).", Built.Find<MainMenuScreen>().m_copyrightLabel.text);

		menu.OpenStore();
		EngineHost.RunFrames(160);
		MenuStoreItem[] items = Built.Find<StoreScreen>().GetComponentsInChildren<MenuStoreItem>();
		Assert.Contains("Medkit", items.Select(i => i.m_label.text));
	}
}
