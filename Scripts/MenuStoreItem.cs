/*
 * Shows one store entry's name, cost, icon or map image, owned state and charge count, and wires
 * itself into a radio group under its grid. The display can be filled in Start or whenever Item is
 * assigned, whichever comes last, so it works whether the item is set before or after Start runs.
 */
using UnityEngine;

public class MenuStoreItem : MonoBehaviour
{
	
	public UISprite m_sprite;
    public UITexture m_mapTexture;
    public UISprite m_background;
    public UISprite m_moneyIcon;
    public UILabel m_label;
	public UILabel m_cost;
    public UILabel m_invCount;
    public UILabel m_description;

    public UILabel m_countLabel;
    public GameObject m_countContainer;

    public UISprite[] m_groupIcons = null;

	private StoreItemDetails m_item;

    private bool m_bInit = false;
    /// <summary>
    /// -1 means not yet captured; the sprite's first height is kept so later rescaling always
    /// scales from the original size instead of from an already changed scale.
    /// </summary>
    private float m_fHeight = -1.0f;

	void Start(){
		UICheckbox check = GetComponent<UICheckbox>();
		if(check != null)
		{
			// Radio grouping comes from the parent grid, and checkbox events go to the enclosing
			// StoreScreen; both parents must exist when a checkbox is present.
			check.radioButtonRoot = NGUITools.FindInParents<UIGrid>(gameObject).gameObject.transform;
			check.eventReceiver = NGUITools.FindInParents<StoreScreen>(gameObject).gameObject;
		}

        if (m_item != null)
        { UpdateDisplay(); }

        m_bInit = true;
	}

	public void UpdateDisplay()
	{

        if (m_sprite != null && m_fHeight == -1.0f)
        {
            m_fHeight = m_sprite.transform.localScale.y;
        }

		string sDisplayName = string.Empty;
		// Keeps the text before the first '(' (including any trailing space); Split always returns
		// at least one element, so a name without '(' is kept whole.
		string[] names = m_item.Name.Split(new char[]{'('});
		if(names.Length >= 1)
			sDisplayName = names[0];

        if (m_label != null)
        {
		    m_label.text = sDisplayName;
		}
		
        if (m_cost != null)
        {
            m_cost.text = m_item.Price.ToString();
        }

        if (m_invCount != null)
        {
            m_invCount.text = m_item.Charges.ToString();
        }

        if (m_description != null)
        {
            m_description.text = m_item.Description;
        }

		// Also renames this GameObject to the display name.
		name = sDisplayName;

		if(m_groupIcons !=null && m_groupIcons.Length > 0)
		{
			Object gObject = Resources.Load("VillainPacks/" + m_item.StoreIcon, typeof(VillainSetDescriptor));
			VillainSetDescriptor gIcons = gObject as VillainSetDescriptor;

			for(int v = 0; v < m_groupIcons.Length; v++)
			{
				// Takes icon names by index, so the descriptor needs at least as many icons as
				// there are group sprites.
				m_groupIcons[v].spriteName = gIcons.VillanIcons[v];
			}
		}
        else if (m_sprite != null)
        {
		AtlasManager.DetermineAtlasVersion(AtlasManager.GetAtlas("Figure Portraits"));
		    m_sprite.spriteName = m_item.StoreIcon;

            UIAtlas.Sprite spriteData = m_sprite.GetAtlasSprite();
            if (spriteData != null)
            {
                // New size proportional to the height
                float x = m_fHeight / (spriteData.inner.height * m_sprite.atlas.pixelSize);

                // Sets scale to match our original height and width ratio while scaling to desired size
                m_sprite.transform.localScale = new Vector3(spriteData.inner.width * m_sprite.atlas.pixelSize * x, spriteData.inner.height * m_sprite.atlas.pixelSize * x, 1.0f);
            }

			if(m_item is StoreItemPersistant)
			{
				if((m_item as StoreItemPersistant).IsBought())
				{
					m_sprite.color = Color.grey;
				}
				else
				{
					m_sprite.color = Color.white;
				}
			}
        }
        else if (m_mapTexture != null)
        {
            m_mapTexture.mainTexture = Resources.Load("Map Images/" + m_item.StoreIcon) as Texture;
        }
		
		// Overwrites the numeric price set above; this part expects m_moneyIcon and m_cost to be
		// assigned. Owned persistent items show "Own", real-money prices hide the currency icon,
		// and soft-currency prices show it.
		if(m_item is StoreItemPersistant)
		{
			if((m_item as StoreItemPersistant).IsBought())
			{
	            NGUITools.SetActive(m_moneyIcon.gameObject, false);
    	        m_cost.text = "Own";
			}
			else
			{
	            if (m_item.RealMoney)
	            {
    	            NGUITools.SetActive(m_moneyIcon.gameObject, false);
    	            m_cost.text = m_item.DisplayPrice;
    	        }
    	        else
    	        {
    	            NGUITools.SetActive(m_moneyIcon.gameObject, true);
    	            m_cost.text = m_item.DisplayPrice;
    	        }
			}
		}
		else
		{
	        if (m_item.RealMoney)
	        {
    	        NGUITools.SetActive(m_moneyIcon.gameObject, false);
    	        m_cost.text = m_item.DisplayPrice;
    	    }
    	    else
    	    {
    	        NGUITools.SetActive(m_moneyIcon.gameObject, true);
    	        m_cost.text = m_item.DisplayPrice;
    	    }
    	}

        if (m_countContainer != null)
        {
            // A charge count of -1 or lower hides the count container; otherwise it shows the
            // count.
            if (m_item.Charges > -1)
            {
                m_countLabel.text = m_item.Charges.ToString();
            }
            else
            {
                NGUITools.SetActive(m_countContainer.gameObject, false);
            }
        }
	}

	public StoreItemDetails Item
	{
		get{return m_item;}
		// Refreshes only after Start has run; before that, Start does the refresh.
		set{ m_item = value; if (m_bInit) { UpdateDisplay(); } }
	}
}
