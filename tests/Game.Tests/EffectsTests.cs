using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Effects played through a power's EffectManager, pooled or not, the muzzle flash's flicker,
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

	// The hero's basic attack hits and its power plays the hit effects at the thug: the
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

	// On a level's HUD, seen by a camera 72 pixels to the unit, a thug (with its click ring, unlike a
	// hologram) gets through FigureBase its stat
	// floater, which follows it, a damage floater when hurt, and its off-screen pointer: a red arrow at
	// the screen's right edge turned toward it while it is off to the right, parked off the HUD while
	// it is on screen (the thug held still); floater, pointer and arrow go with the thug.
	[Fact]
	public void HudMarkersFollowTheirTargets()
	{
		Level.Load();
		Camera.main.transform.position = Vector3.zero;
		Camera.main.orthographicSize = 5;
		IngameUI ui = Level.Find<IngameUI>();
		ui.m_allyStats = LevelRig.Child<PlayerStatDisplay>(ui.gameObject, "Ally Stats");
		ui.m_playerFloaterPrefab = FloaterPrefab();
		minion_ai thug = Figures.Make<minion_ai>("Thug", new Vector3(1, 0, 10), Figures.Dial(4, 8, 10, 2));
		thug.DontSpawnClickRing = false;
		EngineHost.RunFrames(3);

		StatFloater floater = ui.m_floaters.GetComponentsInChildren<StatFloater>(true)[0];
		Assert.Same(thug, floater.Unit);
		Assert.Equal(new[] { "fist", "shield", "damage" }, new[] { floater.m_attackIcon.spriteName, floater.m_defenseIcon.spriteName, floater.m_damageIcon.spriteName });
		Assert.Equal(new[] { "8", "10", "2" }, new[] { floater.m_attackLabel.text, floater.m_defenseLabel.text, floater.m_damageLabel.text });
		Assert.Equal(thug.GetPosition().x * 72f, floater.transform.localPosition.x, 2);
		thug.TakeDamage(3, null);
		Assert.Contains(ui.m_floaters.GetComponentsInChildren<UILabel>(), l => l.text == "3");

		thug.enabled = false;
		thug.transform.position = new Vector3(20, 0, 10);
		EngineHost.RunFrames(60);
		Assert.Equal(thug.GetPosition().x * 72f, floater.transform.localPosition.x, 2);
		Transform arrow = System.Array.Find(ui.m_floaters.GetComponentsInChildren<Transform>(), t => t.name.EndsWith("arrow_red_small"));
		Assert.Equal((0.999f - 0.5f) * 768f * Screen.width / Screen.height, arrow.localPosition.x, 2);
		Assert.Equal(270f, arrow.localEulerAngles.z, 0);
		thug.transform.position = new Vector3(0, 0, 10);
		EngineHost.RunFrame();
		Assert.True(arrow.localPosition.x < -1000f);
		Object.Destroy(thug.gameObject);
		EngineHost.RunFrames(5);
		Assert.True(floater == null);
		Assert.True(arrow == null);
	}

	// An effect handed back before its particles end goes back to its pool once, not again when
	// they end, so two requests get two instances.
	[Fact]
	public void AnEffectHandedBackEarlyIsPooledOnce()
	{
		Add<ResourceManager>();
		Effect("Hits/Spark");
		ResourceManager.RegisterPool("Hits/Spark", 1);
		GameObject spark = ResourceManager.RequestPooledResource("Hits/Spark", Vector3.zero);
		ResourceManager.ReturnToPool(spark);
		EngineHost.RunFrames(30);

		Assert.NotSame(ResourceManager.RequestPooledResource("Hits/Spark", Vector3.zero),
			ResourceManager.RequestPooledResource("Hits/Spark", Vector3.zero));
	}
}
