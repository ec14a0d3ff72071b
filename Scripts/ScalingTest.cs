/*
 * Switches two reference atlases between SD and HD replacements; it starts in SD, and ToggleAtlas
 * picks SD when checked and HD when unchecked.
 */
using UnityEngine;

public class ScalingTest : MonoBehaviour
{
    public UIAtlas m_sd;
    public UIAtlas m_hd;

    public UIAtlas m_hdBackground;
    public UIAtlas m_sdBackground;

    public UIAtlas m_refAtlas;
    public UIAtlas m_refBGAtlas;

    void Start()
    {
        UseSD();
    }

    void Update()
    {

    }

    private void UseHD()
    {
        m_refAtlas.replacement = m_hd;
        m_refBGAtlas.replacement = m_hdBackground;
    }

    private void UseSD()
    {
        m_refAtlas.replacement = m_sd;
        m_refBGAtlas.replacement = m_sdBackground;
    }


    /* UI Callbacks */

    public void ToggleAtlas(bool bChecked)
    {
        if (bChecked)
            UseSD();
        else
            UseHD();
    }
}
