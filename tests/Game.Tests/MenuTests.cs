using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	// The MainMenu scene's MenuManager with the camera, figure stands and screen names the scene
	// gives it, the main menu prefab and the store page prefab (tabs, scroll grid, an item tile).
	internal static MenuManager MainMenu()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		Built.Figures();
		Built.Prefab("UI Prefabs/Menu/MainMenu", null, typeof(MainMenuScreen));
		Built.Prefab("UI Prefabs/Menu/StoreItem", null, typeof(MenuStoreItem), typeof(UIDragPanelContents), typeof(UIButtonMessage));
		Built.Prefab("UI Prefabs/Menu/Store", store =>
		{
			StoreScreen s = store.GetComponent<StoreScreen>();
			s.m_powerupItemPrefab = EngineHost.Prefabs["UI Prefabs/Menu/StoreItem"];
			s.m_noItemsNotification = Built.Child<UILabel>(store, "No Items");
			Built.Child<UIGrid>(Built.Child<UIDraggablePanel>(store, "Scroll").gameObject, "Grid").gameObject.AddComponent<UICenterOnSpecific>();
		}, typeof(StoreScreen));
		MenuManager menu = Built.Menu();
		menu.m_mainMenu = "MainMenu";
		menu.m_store = "Store";
		EngineHost.RunFrames(2);
		return menu;
	}

	// The menu opens on the main menu; its store button closes the button bar, whose spring
	// then swipes the store page in and hides the figure stands; the store's Back returns.
	[Fact]
	public void StoreButtonSwipesToTheStoreAndBackReturnsToTheMainMenu()
	{
		MenuManager menu = MainMenu();
		MainMenuScreen main = Built.Find<MainMenuScreen>();
		Assert.Same(menu.transform, main.transform.parent);
		GameObject stands = FigureManager.Instance.gameObject;

		main.SendMessage("OpenStore", new GameObject("Store Button"));
		Assert.Null(Built.Find<StoreScreen>());
		EngineHost.RunFrame();
		StoreScreen store = Built.Find<StoreScreen>();
		Assert.Same(menu, store.Menu);
		Assert.True(store.transform.localPosition.x > 0f);
		Assert.Equal(Vector3.zero, main.transform.localPosition);
		Assert.False(stands.activeSelf);
		EngineHost.RunFrames(30);
		Assert.True(main == null);
		Assert.Equal(Vector3.zero, store.transform.localPosition);

		store.Back();
		EngineHost.RunFrame();
		Assert.True(store == null);
		Assert.NotNull(Built.Find<MainMenuScreen>());
		Assert.True(stands.activeSelf);
	}
}
