using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The tutorial and the credits as menu screens (prefabs under UI Prefabs/Menu/, named by the
// MenuManager's inspector strings), and the hero's timed hints on the HUD.
public class HintsTests : GameTest
{
	static void Atlas(string sPath) { EngineHost.AddPrefab(sPath, Add<UIAtlas>(sPath).gameObject); }

	// The tutorial prefab: three pages, the page count, forward, back and home buttons.
	static void TutorialPrefab()
	{
		Built.Prefab("UI Prefabs/Menu/Tutorial", go =>
		{
			TutorialScreen t = go.GetComponent<TutorialScreen>();
			t.m_tutorialPages = new GameObject[3];
			for (int i = 0; i < 3; i++)
				t.m_tutorialPages[i] = Built.Child<UIPanel>(go, "Page" + i).gameObject;
		}, typeof(TutorialScreen));
		Atlas("Atlases/Tutorial Master");
		Atlas("Atlases/SD/Tutorial SD");
		Atlas("Atlases/HD/Tutorial HD");
	}

	// The about prefab and the credit item it places.
	static void AboutPrefab()
	{
		GameObject item = Built.Prefab("UI Prefabs/Menu/CreditItem", null, typeof(CreditItem));
		Built.Prefab("UI Prefabs/Menu/About", a => a.GetComponent<AboutScreen>().m_creditsItem = item, typeof(AboutScreen));
	}

	// The main menu as the host lays it, with the camera, button sound and screen names of its inspector.
	static void MainMenu()
	{
		Scenes.Lay("MainMenu");
		MenuManager menu = (MenuManager)Object.FindObjectOfType(typeof(MenuManager));
		menu.m_mainCamera = Camera.main;
		menu.gameObject.AddComponent<AudioSource>();
		menu.m_help = "Tutorial";
		menu.m_about = "About";
		Program.Command("frames 2");
	}

	[Fact]
	public void HelpPagesThroughTheTutorial()
	{
		TutorialPrefab();
		MainMenu();
		Program.Command("send MenuManager OpenHelp false");
		TutorialScreen t = (TutorialScreen)Object.FindObjectOfType(typeof(TutorialScreen));
		GameObject[] pages = t.m_tutorialPages;
		Assert.Same(Resources.Load("Atlases/SD/Tutorial SD", typeof(UIAtlas)), ((UIAtlas)Resources.Load("Atlases/Tutorial Master", typeof(UIAtlas))).replacement);
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(pages, p => p.activeSelf));
		Assert.Equal("1 of 3", t.m_pageCount.text);
		Assert.False(t.m_homeButton.gameObject.activeSelf);

		// The forward button slides the next page in; the old one is hidden when it has left.
		t.SendMessage("NextPage");
		Assert.Equal("2 of 3", t.m_pageCount.text);
		Assert.True(t.m_homeButton.gameObject.activeSelf);
		Program.Command("frames 120");
		Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(pages, p => p.activeSelf));
		Assert.Equal(Vector3.zero, pages[1].transform.localPosition);
		t.SendMessage("NextPage");
		t.SendMessage("NextPage");
		Assert.Equal("3 of 3", t.m_pageCount.text);
		Assert.False(t.m_forwardButton.GetComponent<Collider>().enabled);
		Assert.Equal("ForwardBTN_OFF", t.m_forwardButton.GetComponentInChildren<UISprite>().spriteName);

		// Back from the first page leaves for the main menu.
		t.SendMessage("PreviousPage");
		t.SendMessage("PreviousPage");
		Assert.Equal("1 of 3", t.m_pageCount.text);
		t.SendMessage("PreviousPage");
		Program.Command("frames 1");
		Assert.True(t == null);
	}

	[Fact]
	public void AboutShowsTheVersionAndTheUniversesCredits()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.MARVEL;
		PlayerPrefs.SetInt(PlayerIdentifier.PLAYER_ID, 7);
		AboutPrefab();
		MainMenu();
		Program.Command("send MenuManager OpenAbout false");
		AboutScreen a = (AboutScreen)Object.FindObjectOfType(typeof(AboutScreen));
		Assert.Equal("Version 70041701 (7)", a.m_versionLabel.text);
		Assert.False(a.m_dcLogo.gameObject.activeSelf);
		Assert.True(a.m_marvelLogo.gameObject.activeSelf);
		Assert.Equal("Copyright notice (MARVEL), about screen.", a.m_copyrightLabel.text);
		CreditItem credit = a.GetComponentInChildren<CreditItem>();
		Assert.Equal("Credits", a.m_sectionLabel.text);
		Assert.Equal("Team", credit.m_titleLabel.text);
		Assert.Equal("Placeholder Name", credit.m_nameLabel.text);
	}

	// The HUD's main stat panel as the level scene holds it: power buttons, passive and ability
	// icons (on an atlas holding their sprites) and the portrait.
	static PlayerStatDisplay Stats(GameObject hud)
	{
		UIAtlas atlas = Add<UIAtlas>("Icons");
		foreach (string sName in new[] { "foot", "fist", "shield", "damage" })
			atlas.spriteList.Add(new UIAtlas.Sprite { name = sName });
		PlayerStatDisplay d = Child<PlayerStatDisplay>(hud, "Main Stats");
		GameObject go = d.gameObject;
		d.m_attackActive = Button(go, "Attack");
		d.m_damageActive = Button(go, "Damage");
		d.m_attackHidden = Button(go, "Attack Hidden");
		d.m_damageHidden = Button(go, "Damage Hidden");
		d.m_speedPassive = Child<UISprite>(go, "Speed");
		d.m_defensePassive = Child<UISprite>(go, "Defense");
		d.m_portrait = Child<UISprite>(go, "Portrait");
		d.m_attackTimer = Child<UISlider>(go, "Attack Timer");
		d.m_damageTimer = Child<UISlider>(go, "Damage Timer");
		d.m_particleClickDown = d.m_particleClickUp = "MFV/Particles/marker1";
		UISprite[] icons = new UISprite[4];
		for (int i = 0; i < 4; i++)
			(icons[i] = Child<UISprite>(go, "Ability" + i)).atlas = atlas;
		d.m_speedAbilityIcon = icons[0];
		d.m_attackAbilityIcon = icons[1];
		d.m_defenseAbilityIcon = icons[2];
		d.m_damageAbilityIcon = icons[3];
		return d;
	}

	static void Seconds(float f) { EngineHost.RunFrames((int)(f / EngineHost.FrameStep)); }

	// The hero's helper: the attack hint after 15 s and the move hint after 45 s, each for 3 s;
	// low health is told in between.
	[Fact]
	public void TheHerosHintsComeInTurnOnTheHud()
	{
		foreach (FieldInfo f in typeof(PlayerHelper).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			f.SetValue(null, f.Name == "m_bDisplayLowHealthMsg");
		Level.Load();
		IngameUI ui = Level.Find<IngameUI>();
		ui.m_mainStats = Stats(ui.gameObject);
		ui.m_allyStats = Child<PlayerStatDisplay>(ui.gameObject, "Ally Stats");
		player_ai hero = Figures.Make<player_ai>("Hero", Figures.Tile(2, 2), Figures.Dial(6));
		hero.DontSpawnClickRing = false;
		Seconds(14);
		Assert.Same(hero, ui.m_mainStats.Unit);
		Assert.False(ui.DisplayingMessage());
		Seconds(2);
		Assert.True(ui.DisplayingMessage());
		Assert.Equal("Tap on a enemy to attack.", ui.m_countdownTimerDesc.text);
		Seconds(4);
		Assert.False(ui.DisplayingMessage());

		hero.TakeDamage(5, null);
		EngineHost.RunFrame();
		Assert.Equal("Find or buy a Med Kit to heal yourself!", ui.m_countdownTimerDesc.text);
		Seconds(26);
		Assert.Equal("Tap on a empty square to move.", ui.m_countdownTimerDesc.text);
	}
}
