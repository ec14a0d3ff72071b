/*
 * Extras menu screen. Start hooks it into the navigation bar with Next disabled and picks the HD
 * or SD atlas, OnDestroy clears that atlas replacement, and Redeem opens the host's bonus page.
 */
using UnityEngine;

public class ExtrasScreen : MenuScreen
{
    // INSPECTOR PROPERTIES
    public ConfigNavigation m_navigation;
    public UIAtlas m_atlas;

    private void Start()
    {
        m_navigation.ScreenPage = this;
        m_navigation.EnableNext(false);

        AtlasManager.DetermineAtlasVersion(m_atlas, "HD/Extras HD", "SD/Extras SD");
    }

    private void OnDestroy()
    {
        m_atlas.replacement = null;
    }


    public void Redeem()
    {
        Menu.PlayMenuButtonSound();
        Application.OpenURL(StatTracker.HostName + "bonus/");
    }
}
