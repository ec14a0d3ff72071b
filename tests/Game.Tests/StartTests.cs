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

		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		Scenes.Boot();
		EngineHost.RunFrame();
		Assert.Equal(2, PlayerPrefs.GetInt("appRating.usecount"));
	}
}
