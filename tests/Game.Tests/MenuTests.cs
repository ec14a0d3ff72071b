using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	// Job 2: the MainMenu scene as the host lays it; typed taps reach MenuManager's Open* calls.
	// No menu prefab is written, so each screen loads as null and no page is ever placed.
	[Fact]
	public void OpenCallsSwapToNullScreensAndHideOrShowTheFigureStands()
	{
		Scenes.Boot();
		Program.Command("load MainMenu");
		Program.Command("frames 2");
		MenuManager menu = (MenuManager)Object.FindObjectOfType(typeof(MenuManager));
		GameObject stands = FigureManager.Instance.gameObject;

		Program.Command("send MenuManager OpenStore false");
		Assert.False(menu.HasScreen());
		Assert.False(stands.activeSelf);

		Program.Command("send MenuManager OpenAbout true");
		Assert.False(menu.HasScreen());
		Assert.True(stands.activeSelf);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	sealed class Pages : ScreenManager
	{
		public GameObject Set(GameObject prefab) { return SetCurrent(prefab); }
		public GameObject Swipe(GameObject prefab, bool bReverse) { return SwipeCurrent(prefab, bReverse ? Direction.Reverse : Direction.Normal); }
	}

	// The paging MenuManager rests on: the first page appears in place, a swipe brings the next in
	// from one side while the old one leaves the other way and is destroyed once the new one settles.
	[Theory]
	[InlineData(false, 1f)]
	[InlineData(true, -1f)]
	public void SwipeSlidesTheNewPageInAndDropsTheOldOneWhenItSettles(bool bReverse, float fSide)
	{
		Pages pages = Add<Pages>();
		GameObject prefab = new GameObject("Page");
		prefab.AddComponent<ScreenPage>();

		GameObject first = pages.Swipe(prefab, bReverse);
		Assert.Same(pages, first.GetComponent<ScreenPage>().Menu);
		Assert.Same(pages.transform, first.transform.parent);
		Assert.Equal(Vector3.zero, first.transform.localPosition);

		GameObject second = pages.Swipe(prefab, bReverse);
		float fWidth = 768f * Screen.width / Screen.height;
		Assert.Equal(fSide * fWidth, second.transform.localPosition.x, 3);
		EngineHost.RunFrame();
		Assert.True(first != null);
		EngineHost.RunFrames(120);
		Assert.True(first == null);
		Assert.Equal(Vector3.zero, second.transform.localPosition);

		Assert.Null(pages.Set(null));
		EngineHost.RunFrame();
		Assert.True(second == null);
		Assert.False(pages.HasScreen());
	}
}
