/*
 * One row in a map list. Assigning ScenarioDefine stores the scenario, looks up its store item
 * when it has a store id, and refreshes the name, image, lock icon and purchase panel. A map with
 * no store item counts as purchased. Clicks are sent to the parent SelectMap, and PurchaseMap asks
 * StoreManager to call OnPurchaseSuccess or OnPurchaseFailure by name on this object.
 */
using UnityEngine;

public class MapListItem : MonoBehaviour
{
    private const string MAP_PREFIX = "scenario.purchased.";


    public UILabel m_name;
    public UITexture m_image;
    public UISprite m_lockIcon;

    public UIPanel m_purchasePanel;


    protected Scenario m_scenario;

    protected StoreItemPersistant m_store;

    private void Start()
    {
        UIButtonMessage msg = GetComponent<UIButtonMessage>();
        if( msg )
        {
            // Routes the button message to the enclosing SelectMap, which must exist among the
            // parents.
            msg.target = NGUITools.FindInParents<SelectMap>( this.gameObject ).gameObject;
        }
        else
        {
            Debug.LogWarning( "MapListItem UICheckbox not found" );
        }
    }

    private void UpdateDisplay()
    {
        if( m_scenario == null )
        {
            return;
        }
        m_name.text = m_scenario.m_sScenarioName;
        if( m_image )
        {
            // The image is loaded from Resources under Map Images, named after the scenario's
            // first scene.
            m_image.mainTexture = Resources.Load( "Map Images/" + m_scenario.m_sFirstScene ) as Texture;
        }

        if( m_purchasePanel != null )
        {
            if( IsMapPurchased() )
            {
                NGUITools.SetActive( m_purchasePanel.gameObject, false );
                NGUITools.SetActive(m_lockIcon.gameObject, false);
                m_image.color = Color.white;
            }
            else
            {
                NGUITools.SetActive( m_purchasePanel.gameObject, true );
                NGUITools.SetActive(m_lockIcon.gameObject, true);
                m_image.color = Color.gray;
            }
        }

        // This block runs last and decides the lock icon. An unlocked but unpurchased map ends
        // with its icon hidden but its image still gray, and only locked maps lose their collider.
        if( m_lockIcon != null )
        {
            if( !IsMapUnlocked() )
            {
                m_image.color = Color.gray;
                NGUITools.SetActive( m_lockIcon.gameObject, true );
                GetComponent<Collider>().enabled = false;
            }
            else
            {
                NGUITools.SetActive( m_lockIcon.gameObject, false );
                GetComponent<Collider>().enabled = true;
            }
        }
    }

    public Scenario ScenarioDefine
    {
        set
        {
            m_scenario = value;
            // A null or empty store id skips the lookup and leaves m_store unchanged.
            if( m_scenario.m_sStoreItemId != null && m_scenario.m_sStoreItemId.Length > 0 )
            {
                m_store= (StoreItemPersistant)StoreManager.Instance.GetStoreItem( m_scenario.m_sStoreItemId );
            }
            UpdateDisplay();
        }
        get
        {
            return m_scenario;
        }
    }

    public bool IsMapPurchased()
    {
        if( m_store == null )
        {
            return true;
        }

        return m_store.IsBought();
    }

    public bool IsMapUnlocked()
    {
        return m_scenario.IsUnlocked();
    }

    public void PurchaseMap()
    {
        StoreManager.Instance.Purchase( m_store.Id, this.gameObject, "OnPurchaseSuccess", "OnPurchaseFailure" );
    }

    /// <summary>
    /// Marks the item bought locally and redraws the row, which hides the purchase panel.
    /// </summary>
    private void OnPurchaseSuccess( StoreItemDetails details )
    {
        m_store.Bought();
        UpdateDisplay();
    }

    private void OnPurchaseFailure(string errorMsg )
    {
        NGUITools.FindInParents<SelectMap>( this.gameObject ).BuyError( errorMsg );
    }

    public void SetObjectiveNeed()
    {
    }
}
