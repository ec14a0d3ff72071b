/*
 * Shows one figure as a store tile. Assigning Unit fills the portrait icon, the background colour
 * and the price from the figure's store item. Callers can then ask IsBought or GetStoreItem, hide
 * the price with ClearPrice, or highlight the tile with SetObjectiveNeed.
 */
using UnityEngine;

public class DigitalUnitItem : MonoBehaviour
{
    public UISprite m_icon;
    public UILabel m_priceLabel;
    public GameObject m_priceContainer;
    public UISprite m_colorBG;
    public UISprite m_mask;
    public UISprite m_objectiveIcon;

    private FigureInfo m_unit;
    private StoreItemPersistant m_store;

    private void Awake()
    {
        // The objective marker starts hidden; only SetObjectiveNeed turns it on.
        NGUITools.SetActive(m_objectiveIcon.gameObject, false);
    }

    // Prevent this items from being blurry
    private void Update()
    {
        Vector3 p = m_mask.transform.localPosition;
        // Snaps x and y to whole units every frame and leaves z as it is.
        p.x = Mathf.Round(p.x);
        p.y = Mathf.Round(p.y);
        m_mask.transform.localPosition = p;
    }
    
    public FigureInfo Unit
    {
        get { return m_unit; }
        set
        {
            m_unit = value;

            AtlasManager.DetermineAtlasVersion(AtlasManager.GetAtlas("Figure Portraits"), string.Empty, string.Empty);
            m_icon.spriteName = m_unit.IconName;

            if (m_unit.StoreId != null)
            {
                m_store = (StoreItemPersistant) StoreManager.Instance.GetStoreItem(m_unit.StoreId);
            }

            // The price shows only for a store item that is not bought; with no store item the
            // price container is hidden.
            if (m_store != null && !m_store.IsBought())
            {
                m_priceLabel.text = m_store.DisplayPrice;
            }
            else
            {
                NGUITools.SetActive(m_priceContainer, false);
            }

            m_colorBG.color = Utils.UniverseColor(m_unit.Universe);
        }
    }

    public bool IsBought()
    {
        // A figure with no store item counts as owned.
        if (m_store == null)
        {
            return true;
        }

        return m_store.IsBought();
    }

    public StoreItemPersistant GetStoreItem()
    {
        return m_store;
    }

    public void ClearPrice()
    {
        NGUITools.SetActive(m_priceContainer, false);
    }

    public void SetObjectiveNeed()
    {
        // Tweens the background to yellow over one second, and PingPong keeps it swinging back and
        // forth.
        TweenColor tweenC = TweenColor.Begin(m_colorBG.gameObject, 1.0f, Color.yellow);
        tweenC.style = UITweener.Style.PingPong;

        NGUITools.SetActive(m_objectiveIcon.gameObject, true);
    }
}
