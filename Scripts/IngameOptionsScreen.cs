/*
 * Binds three volume sliders to saved settings. Start loads each one from PlayerPrefs, using 0.5
 * when no value is saved. Each change handler saves the new value and pushes it to SoundManager
 * when one exists, and Back writes the settings to disk before leaving.
 */
using UnityEngine;

public class IngameOptionsScreen : PauseScreen
{
    #region Variables

    public UISlider m_musicVolume;
    public UISlider m_effectsVolume;
    public UISlider m_ambientVolume;

    #endregion

    #region Unity Functions

    // Use this for initialization
    void Start()
    {
        m_musicVolume.sliderValue = PlayerPrefs.GetFloat("option.volume.music", 0.5f);
        m_effectsVolume.sliderValue = PlayerPrefs.GetFloat("option.volume.effects", 0.5f);
        m_ambientVolume.sliderValue = PlayerPrefs.GetFloat("option.volume.ambient", 0.5f);
    }

    #endregion

    #region Value Change Functions

    /// <summary>
    /// The value is saved even when no SoundManager exists, so Start still picks it up next time.
    /// </summary>
    public void OnMusicChange(float fValue)
    {
        PlayerPrefs.SetFloat("option.volume.music", fValue);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.MusicVolume = fValue;
        }
    }

    public void OnEffectsChange(float fValue)
    {
        PlayerPrefs.SetFloat("option.volume.effects", fValue);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.FxVolume = fValue;
        }
    }

    public void OnAmbientChange(float fValue)
    {
        PlayerPrefs.SetFloat("option.volume.ambient", fValue);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.AmbientVolume = fValue;
        }
    }

    #endregion

    #region Menu Overrides

    public override void Back()
    {
        // Save writes the handlers' values to disk; without it they stay in memory until Unity
        // writes them on its own.
        PlayerPrefs.Save();
        base.Back();
    }

    #endregion
}
