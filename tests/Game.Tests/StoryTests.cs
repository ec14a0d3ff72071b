using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
	// A story tile as a level holds it: the trigger, and the event it fires with its dialog lines.
	static StoryTrigger StoryTile(params DialogItem[] lines)
	{
		GameObject tile = new GameObject("StoryTile");
		tile.AddComponent<BoxCollider>().isTrigger = true;
		StoryEvent story = new GameObject("StoryEvent").AddComponent<StoryEvent>();
		story.m_dialogItems = lines;
		StoryTrigger trigger = tile.AddComponent<StoryTrigger>();
		trigger.m_myEvent = story;
		return trigger;
	}

	// A figure whose collider sits on a child, as a hero prefab's model does.
	static Collider Figure(string sTag)
	{
		GameObject unit = new GameObject(sTag + "Unit");
		unit.tag = sTag;
		GameObject model = new GameObject("model");
		model.transform.parent = unit.transform;
		return model.AddComponent<CapsuleCollider>();
	}

	static DialogItem Line(string sText)
	{
		return new DialogItem { m_sText = sText, m_bUseTimeout = true, m_fTimeout = 1f };
	}

	[Fact]
	public void HeroSteppingOnStoryTileShowsItsLinesInTurnThenTheEventGoes()
	{
		StoryTrigger trigger = StoryTile(Line("Welcome"), Line("Fight on"));
		StoryEvent story = (StoryEvent)trigger.m_myEvent;
		EngineHost.RunFrame();

		// The physics engine's part: the hero's collider enters the trigger.
		trigger.SendMessage("OnTriggerEnter", Figure("Player"));
		Assert.True(story.Activated);
		Assert.Equal("Welcome", GameObject.Find("dialogItem_0").GetComponent<GUIText>().text);
		Assert.Null(GameObject.Find("dialogItem_1"));

		EngineHost.RunFrames(31);
		Assert.Equal("Fight on", GameObject.Find("dialogItem_1").GetComponent<GUIText>().text);
		Assert.True(GameObject.Find("dialogItem_1").transform.position.y < GameObject.Find("dialogItem_0").transform.position.y);

		EngineHost.RunFrames(300);
		Assert.Null(GameObject.Find("dialogItem_0"));
		Assert.Null(GameObject.Find("dialogItem_1"));
		Assert.True(story == null);
	}

	[Theory]
	[InlineData("Player", false, true, true)]
	[InlineData("Enemy", false, true, false)]
	[InlineData("Enemy", false, false, true)]
	[InlineData("Player", true, true, false)]
	public void StoryTriggerFiltersWhoMayStartIt(string sTag, bool bIgnoreHeroes, bool bIgnoreVillains, bool bStarts)
	{
		StoryTrigger trigger = StoryTile(Line("Hello"));
		trigger.m_bIgnoreHeroes = bIgnoreHeroes;
		trigger.m_bIgnoreVillains = bIgnoreVillains;
		EngineHost.RunFrame();

		trigger.SendMessage("OnTriggerEnter", Figure(sTag));
		Assert.Equal(bStarts, trigger.m_myEvent.Activated);
		Assert.Equal(bStarts, trigger.Activator != null);
	}

	// A line with a button waits for it; the next line shows once it is pressed.
	[Fact]
	public void ALineWithAButtonWaitsForItsButton()
	{
		StoryTrigger trigger = StoryTile(new DialogItem { m_sText = "Welcome", m_bShowButton = true, m_sButtonText = "Next" }, Line("Fight on"));
		EngineHost.RunFrame();
		trigger.SendMessage("OnTriggerEnter", Figure("Player"));
		EngineHost.RunFrames(60);
		Assert.Null(GameObject.Find("dialogItem_1"));

		EngineHost.GUIClick = "Next";
		EngineHost.RunFrames(2);
		Assert.Equal("Fight on", GameObject.Find("dialogItem_1").GetComponent<GUIText>().text);
	}
}
