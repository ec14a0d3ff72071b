/*
 * Universe-select screen showing two logos and each universe's soft-currency balance. PlayMarvel
 * and PlayDC record the chosen universe in Utils.CurrentProperty, then Transition eases the chosen
 * logo to x 0 at its base height and grows it 1.25 times over 0.75 s, while the other logo and
 * both currency panels fade out. Both colliders are disabled so a second pick can't start, and
 * when the move ends GotoLoad refreshes atlases, store and objectives and loads "LoadScreen"
 * asynchronously.
 */
using UnityEngine;

public class PropertyScreen : MonoBehaviour
{
    private const float m_fTweenTime = 0.75f;

    public GameObject m_marvel;
    public GameObject m_dc;

    public UILabel m_dcCurrencyLabel;
    public UILabel m_marvelCurrencyLabel;
    public UIPanel m_dcCurrencyPanel;
    public UIPanel m_marvelCurrencyPanel;

    protected Vector3 m_baseScale;
    protected float m_fBaseY;

    void Start()
    {
        // Both base values come from the Marvel logo and are used for whichever logo is chosen.
        m_baseScale = m_marvel.transform.localScale;
        m_fBaseY = m_marvel.transform.localPosition.y;

        if (m_dcCurrencyLabel != null)
            m_dcCurrencyLabel.text = CurrencyManager.GetSoftMoney(FigureInfo.UniverseType.DC).ToString();

        if (m_marvelCurrencyLabel != null)
            m_marvelCurrencyLabel.text = CurrencyManager.GetSoftMoney(FigureInfo.UniverseType.MARVEL).ToString();

    }

    protected void PlayMarvel()
    {
        Utils.CurrentProperty = FigureInfo.UniverseType.MARVEL;
        Transition(m_marvel, m_dc);
    }

    protected void PlayDC()
    {
        Utils.CurrentProperty = FigureInfo.UniverseType.DC;
        Transition(m_dc, m_marvel);
    }

    protected void Transition(GameObject target, GameObject hide)
    {
        TweenPosition tp = TweenPosition.Begin(target, m_fTweenTime, new Vector3(0, m_fBaseY, 0));
        tp.method = UITweener.Method.EaseIn;
        tp.eventReceiver = gameObject;
        tp.callWhenFinished = "GotoLoad";

        TweenScale ts = TweenScale.Begin(target, m_fTweenTime, m_baseScale * 1.25f);
        ts.method = UITweener.Method.EaseIn;
        //only make opacity go away if we are transitioning to a different bg logo
        TweenAlpha ta = TweenAlpha.Begin(hide, 0.25f, 0);
        target.GetComponent<Collider>().enabled = false;
        hide.GetComponent<Collider>().enabled = false;

        TweenAlpha.Begin(m_dcCurrencyPanel.gameObject, 0.25f, 0);
        TweenAlpha.Begin(m_marvelCurrencyPanel.gameObject, 0.25f, 0);
    }

    protected void GotoLoad()
    {
        AtlasManager.UpdateAtlases();
        StoreManager.LoadNewProperty();
        ObjectiveManager.NewProperty();
        Application.LoadLevelAsync("LoadScreen");
    }

}
