using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Job 29: effects played through a power's EffectManager, pooled or not, the muzzle flash's flicker,
// the legacy particles' self-destruct, the off-screen pointer and the stat floater.
public class EffectsTests : GameTest
{
	// An effect prefab with legacy particles that destroy themselves (ParticleSystem comes with
	// ParticleAutoDestruct); a flash also flickers.
	static void Effect(string sPath, bool bFlash = false)
	{
		LevelRig.Prefab(sPath, go =>
		{
			go.AddComponent<ParticleAutoDestruct>();
			if (bFlash)
				go.AddComponent<MuzzleFlashAnimate>();
		});
	}

	// Job 29: the hero's basic attack hits and its power plays the hit effects at the thug: the
	// pooled flash at the chest (pooled as InitLevel pools the hero's effects), riding along and
	// flickering, back in its pool when its particles end; the unpooled ring at the feet destroys
	// itself.
	[Fact]
	public void AHitPlaysThePowersEffectsAtTheTargetAndTheyClearAway()
	{
		Add<ResourceManager>();
		Effect("Hits/Flash", true);
		Effect("Hits/Ring");
		ResourceManager.RegisterPool("Hits/Flash", 1);
		Add<GameState>().AutoAttack = false;
		player_ai p = Figures.Make<player_ai>("Hero", Figures.Tile(0, 0));
		minion_ai m = Figures.Make<minion_ai>("Thug", Figures.Tile(1, 0), Figures.Dial(4, 8, 0));
		m.MyChanceToBeKB = 0;
		PowerBase basic = p.gameObject.AddComponent<PowerBase>();
		basic.m_effectManager.m_sChestHitEffect = "Hits/Flash";
		basic.m_effectManager.m_sFloorHitEffect = "Hits/Ring";
		p.m_basicAttack = basic;
		EngineHost.RunFrame();

		UnityEngine.Random.seed = 1;
		p.PlayerAttackTargetAt(m.gameObject, IsometricController.GestureType.TAP);
		Assert.Equal(1, m.CurrentClick());
		MuzzleFlashAnimate flash = m.GetComponentInChildren<MuzzleFlashAnimate>();
		Assert.Equal(m.GetChestPosition(), flash.transform.position);
		GameObject ring = GameObject.Find("Ring(Clone)");
		Assert.Equal(m.GetPosition(), ring.transform.position);

		EngineHost.RunFrame();
		Assert.True(ring == null);
		Vector3 vScale = flash.transform.localScale;
		Assert.InRange(vScale.x, 0.5f, 3f);
		Assert.Equal(Vector3.one * vScale.x, vScale);
		EngineHost.RunFrame();
		Assert.NotEqual(vScale, flash.transform.localScale);
		EngineHost.RunFrames(10);
		Assert.False(flash.gameObject.activeSelf);
		Assert.Same(((Component)Object.FindObjectOfType(typeof(ResourceManager))).transform, flash.transform.parent);
	}

	// The stat floater prefab (IngameUI.m_playerFloaterPrefab): ability icons, value labels and the
	// two attack token sliders.
	static GameObject FloaterPrefab()
	{
		return LevelRig.Prefab("UI Prefabs/Ingame/StatFloater", go =>
		{
			StatFloater f = go.AddComponent<StatFloater>();
			f.m_attackIcon = LevelRig.Child<UISprite>(go, "Attack Icon");
			f.m_defenseIcon = LevelRig.Child<UISprite>(go, "Defense Icon");
			f.m_damageIcon = LevelRig.Child<UISprite>(go, "Damage Icon");
			f.m_attackLabel = LevelRig.Child<UILabel>(go, "Attack");
			f.m_defenseLabel = LevelRig.Child<UILabel>(go, "Defense");
			f.m_damageLabel = LevelRig.Child<UILabel>(go, "Damage");
			f.m_token1Slider = LevelRig.Child<UISlider>(go, "Token 1");
			f.m_token2Slider = LevelRig.Child<UISlider>(go, "Token 2");
		});
	}

	// On a level's HUD, seen by a camera 72 pixels to the unit: a thug's stat floater follows it;
	// the power-up pointer, set up as LootTable sets up its prefab, keeps a green arrow at the
	// screen's right edge turned toward loot off to the right, parks it off the HUD while the loot
	// is on screen, and goes with its arrow once the loot is taken.
	[Fact]
	public void HudMarkersFollowTheirTargets()
	{
		LevelRig.Prefab("Items/Arena/OffscreenPointer", go => go.AddComponent<OffscreenPointer>());
		LevelRig.Prefab("Atlases/UI Atlas Master", go => go.AddComponent<UIAtlas>().spriteList.Add(
			new UIAtlas.Sprite { name = "arrow_green_small", outer = new Rect(0, 0, 32, 32) }));
		Level.Load();
		Camera.main.transform.position = Vector3.zero;
		Camera.main.orthographicSize = 5;
		IngameUI ui = Level.Find<IngameUI>();
		ui.m_allyStats = LevelRig.Child<PlayerStatDisplay>(ui.gameObject, "Ally Stats");
		ui.m_playerFloaterPrefab = FloaterPrefab();
		minion_ai thug = Figures.Make<minion_ai>("Thug", new Vector3(1, 0, 10), Figures.Dial(4, 8, 10, 2));
		EngineHost.RunFrames(3);

		StatFloater floater = ui.RequestStatFloater(thug);
		EngineHost.RunFrame();
		Assert.Equal(new[] { "fist", "shield", "damage" }, new[] { floater.m_attackIcon.spriteName, floater.m_defenseIcon.spriteName, floater.m_damageIcon.spriteName });
		Assert.Equal(new[] { "8", "10", "2" }, new[] { floater.m_attackLabel.text, floater.m_defenseLabel.text, floater.m_damageLabel.text });
		Assert.Equal(thug.GetPosition().x * 72f, floater.transform.localPosition.x, 2);
		thug.transform.position += Vector3.right;
		EngineHost.RunFrame();
		Assert.Equal(thug.GetPosition().x * 72f, floater.transform.localPosition.x, 2);

		var loot = new GameObject("PowerupHealth");
		loot.transform.position = new Vector3(20, 0, 10);
		GameObject goPointer = ResourceManager.RequestResource("Items/Arena/OffscreenPointer");
		OffscreenPointer pointer = goPointer.GetComponent<OffscreenPointer>();
		pointer.m_myTarget = loot.transform;
		pointer.m_markerType = OffscreenPointer.MarkerType.POWERUP;
		pointer.Text = "POWERUP";
		EngineHost.RunFrames(60);
		Transform arrow = ui.m_floaters.transform.Find("marker_2_arrow_green_small");
		Assert.Equal((0.999f - 0.5f) * 768f * Screen.width / Screen.height, arrow.localPosition.x, 2);
		Assert.Equal(270f, arrow.localEulerAngles.z, 0);
		Assert.Equal("POWERUP", goPointer.GetComponent<GUIText>().text);

		loot.transform.position = new Vector3(0, 0, 10);
		EngineHost.RunFrame();
		Assert.True(arrow.localPosition.x < -1000f);
		Object.Destroy(loot);
		EngineHost.RunFrames(5);
		Assert.True(goPointer == null);
		Assert.True(arrow == null);
	}
}
