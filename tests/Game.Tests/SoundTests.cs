using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
	// In the MainMenu the SoundManager starts the music (on MenuManager's first frame) and
	// the ambient player at the kept option.volume.* values; the options page's sliders, typed as
	// the messages NGUI's sliders send, keep each new value and apply it at once.
	[Fact]
	public void TheMenuPlaysAtTheKeptVolumesAndTheOptionsKeepAndApplyNewOnes()
	{
		PlayerPrefs.SetFloat("option.volume.music", 0.3f);
		PlayerPrefs.SetFloat("option.volume.effects", 0.8f);
		PlayerPrefs.SetFloat("option.volume.ambient", 0.2f);
		Scenes.Boot();
		Program.Command("load MainMenu");
		Program.Command("frames 2");
		SoundManager sound = SoundManager.Instance;
		BackgroundMusic music = (BackgroundMusic)Object.FindObjectOfType(typeof(BackgroundMusic));
		AudioSource ambient = sound.GetComponent<AudioSource>();
		Assert.True(music.IsMusicPlaying());
		Assert.Equal(0.3f, music.GetComponent<AudioSource>().volume);
		Assert.Equal(0.2f, ambient.volume);
		Assert.Equal(0.8f, sound.FxVolume);
		Assert.Equal(0.8f, NGUITools.soundVolume);

		// The options page as its prefab holds it.
		IngameOptionsScreen options = Add<IngameOptionsScreen>("Options");
		options.m_musicVolume = NGUITools.AddChild(options.gameObject).AddComponent<UISlider>();
		options.m_effectsVolume = NGUITools.AddChild(options.gameObject).AddComponent<UISlider>();
		options.m_ambientVolume = NGUITools.AddChild(options.gameObject).AddComponent<UISlider>();
		Program.Command("frames 1");
		Assert.Equal(0.3f, options.m_musicVolume.sliderValue);

		Program.Command("send Options OnMusicChange 0.0");
		Assert.False(music.IsMusicPlaying());
		Program.Command("send Options OnMusicChange 0.6");
		Assert.True(music.IsMusicPlaying());
		Assert.Equal(0.6f, music.GetComponent<AudioSource>().volume);
		Program.Command("send Options OnEffectsChange 1.5");
		Program.Command("send Options OnAmbientChange 0.0");
		Program.Command("send Options OnAmbientChange 0.4");
		Assert.Equal(0.4f, ambient.volume);
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("option.volume.music"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("option.volume.effects"));
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("option.volume.ambient"));
	}

	// Music above 1 plays at 1, and raising it from silence unmutes a muted listener; effects are
	// held to 0..1 for the NGUI sounds too.
	[Fact]
	public void MusicIsCappedAndUnmutesTheListenerAndEffectsStayInRange()
	{
		SoundManager sound = Add<SoundManager>();
		sound.MusicVolume = 1.5f;
		Assert.Equal(1f, sound.MusicVolume);
		sound.MusicVolume = 0f;
		AudioListener.volume = 0f;
		sound.MusicVolume = 0.5f;
		Assert.Equal(1f, AudioListener.volume);
		Assert.True(((BackgroundMusic)Object.FindObjectOfType(typeof(BackgroundMusic))).IsMusicPlaying());

		sound.FxVolume = -0.2f;
		Assert.Equal(0f, NGUITools.soundVolume);
		sound.FxVolume = 1.4f;
		Assert.Equal(1f, PlayerPrefs.GetFloat("option.volume.effects"));
	}
}
