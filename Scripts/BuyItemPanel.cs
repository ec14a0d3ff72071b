/*
 * A store panel that shows one item's name, description, price, charge count and icon, slides
 * between an open and a closed position, and hands a purchase to a listener object. Start records
 * the open position from where the panel sits, and derives the closed one by replacing y with
 * m_closeOffset. The Open variants choose which sprite is visible and make it m_targetIcon. They
 * then call UpdateInfo to fill the labels and scale that sprite, store the listener and callback
 * name, and enable or grey out the buy button. Purchase sends the stored item to that listener, so
 * an Open call must come first.
 */
using UnityEngine;

public class BuyItemPanel : MonoBehaviour {
	public UILabel m_itemLabel;
	public UIImageButton m_buyButton;
	public UILabel m_descriptionLabel;
	public UILabel m_priceLabel;
	public UILabel m_countLabel;
	public UISprite m_icon;
	public UISprite[] m_groupIcons;
	public UISprite m_figureIcon;
	private UISprite m_targetIcon;
	public UITexture m_texture;
	public UISprite m_tokenIcon;
	private Vector3 m_openPosition;
	private Vector3 m_closePosition;
	private Vector3 m_iconMiddlePos;
	public GameObject m_countContainer;
	public UILabel m_playerMoenyLabel;
	
	/// <summary>
	/// Local y the panel moves to when closed; x and z keep their open values.
	/// </summary>
	public float m_closeOffset = -600f;
	public bool m_bAutoClose = true;			// Is this panel closed when it's created?
	public bool m_bSpringOpen = true;			// move N using spring, or simply set 
	
	GameObject m_listener;
	string m_sCallback;
	private StoreItemDetails m_details;
	
	/// <summary>
	/// -1 means the icon height has not been measured yet; Start normally replaces it with the
	/// icon's scale, or with 0 when there is no m_icon.
	/// </summary>
	private float m_fBaseIconHeight = -1;
	
	// Use this for initialization
	void Start () {
		m_openPosition = transform.localPosition;
		m_closePosition = transform.localPosition;
		m_closePosition.y = m_closeOffset;
		
		if (m_icon != null)
		{
			m_fBaseIconHeight = m_icon.transform.localScale.y;
			// A non-zero value means UpdateInfo already recorded it; reading the icon again could
			// pick up the 25-unit count offset.
			if (m_iconMiddlePos == Vector3.zero)
			{
				m_iconMiddlePos = m_icon.transform.localPosition;
			}
		}
		else
		{
			m_fBaseIconHeight = 0.0f;
		}
		
		if (m_bAutoClose)
		{
			// The panel starts hidden, and its button cannot be clicked until Open re-enables the
			// collider.
			transform.localPosition = m_closePosition;
			if (m_buyButton != null)
			{
				m_buyButton.collider.enabled = false;
			}
		}
	}
	
	public void Open(string sName, string sCost, GameObject listener, string sCallback)
	{
		m_listener = listener;
		m_sCallback = sCallback;
		
		// This overload shows name and cost on two lines and does not touch the icons or
		// m_details.
		m_itemLabel.text = sName + "\n" + sCost;
		
		// SpringPosition animates toward the target with strength 15; otherwise the panel snaps
		// there at once.
		if (m_bSpringOpen) {SpringPosition.Begin( gameObject, m_openPosition, 15.0f );}
		else 			  {transform.localPosition = m_openPosition;}
		
		if (m_buyButton)
		{
			// Button must be enabled when opening this panel.
			m_buyButton.collider.enabled = true;
		}
	}
	
	public void Open(StoreItemDetails item, GameObject listener, string sCallback)
	{
		NGUITools.SetActive(gameObject, true);		// In case we had a villain pack open
		
		if (m_icon != null)
			NGUITools.SetActive( m_icon.gameObject, true );
		
		if (m_figureIcon != null)
			NGUITools.SetActive( m_figureIcon.gameObject, false );

		if(m_groupIcons != null)
		{
		foreach(var groups in m_groupIcons)
		{
			NGUITools.SetActive( groups.gameObject, false );
		}
		}
		// UpdateInfo scales and positions m_targetIcon, so it must be chosen before the call.
		m_targetIcon = m_icon;
		UpdateInfo(item);
		
		m_listener = listener;
		m_sCallback = sCallback;
		
		if (m_bSpringOpen) {SpringPosition.Begin( gameObject, m_openPosition, 15.0f );}
		else 			  {transform.localPosition = m_openPosition;}
		
		if (m_buyButton)
		{

			// Only a persistent item reporting IsBought gets a disabled, grey button; every other
			// item re-enables it in white.
			if (item is StoreItemPersistant && ((StoreItemPersistant)item).IsBought())
			{
				// Don't let the user buy the same thing twice!
				m_buyButton.collider.enabled = false;
				m_buyButton.GetComponentInChildren<UISprite>().color = Color.gray;
				if (m_icon != null)
				{
					m_icon.color = Color.gray;
				}
			}
			else
			{
				m_buyButton.collider.enabled = true;
				m_buyButton.GetComponentInChildren<UISprite>().color = Color.white;
				if (m_icon != null)
				{
					m_icon.color = Color.white;
				}
			}
		}
	}
	public void OpenFigure(StoreItemDetails item, GameObject listener, string sCallback)
	{
		NGUITools.SetActive(gameObject, true);		// In case we had a villain pack open
		
		if (m_icon != null)
			NGUITools.SetActive( m_icon.gameObject, false );
		
		if (m_figureIcon != null)
			NGUITools.SetActive( m_figureIcon.gameObject, true );

		if(m_groupIcons != null)
		{
		foreach(var groups in m_groupIcons)
		{
			NGUITools.SetActive( groups.gameObject, false );
		}
		}
		m_targetIcon = m_figureIcon;
		UpdateInfo(item);
		
		m_listener = listener;
		m_sCallback = sCallback;
		
		if (m_bSpringOpen) {SpringPosition.Begin( gameObject, m_openPosition, 15.0f );}
		else 			  {transform.localPosition = m_openPosition;}
		
		if (m_buyButton)
		{
			
			if (item is StoreItemPersistant && ((StoreItemPersistant)item).IsBought())
			{
				// Don't let the user buy the same thing twice!
				m_buyButton.collider.enabled = false;
				m_buyButton.GetComponentInChildren<UISprite>().color = Color.gray;
				if (m_figureIcon != null)
				{
					m_figureIcon.color = Color.gray;
				}
			}
			else
			{
				m_buyButton.collider.enabled = true;
				m_buyButton.GetComponentInChildren<UISprite>().color = Color.white;
				if (m_figureIcon != null)
				{
					m_figureIcon.color = Color.white;
				}
			}
		}
	}
	
	public void OpenVillains(StoreItemDetails item, GameObject listener, string sCallback)
	{
		// Open fills the details and button state first; the icons it enabled are then swapped for
		// the group icons.
		Open(item, listener, sCallback);
		
		// Villain packs have 3 small bust icons, instead of the normal icon
		if (m_icon != null)
			NGUITools.SetActive( m_icon.gameObject, false );
		
		if (m_figureIcon != null)
			NGUITools.SetActive( m_figureIcon.gameObject, false );

		
		if(m_groupIcons != null)
		{
			foreach(var groups in m_groupIcons)
			{
				NGUITools.SetActive( groups.gameObject, true );
			}
		}
		
		
		
		var desc_obj = Resources.Load ("VillainPacks/" + item.StoreIcon, typeof(VillainSetDescriptor));
		VillainSetDescriptor villainDescriptor = desc_obj as VillainSetDescriptor;
		
		// Sprite names are taken by index, so the descriptor loaded for StoreIcon needs at least
		// as many VillanIcons entries as there are group icons.
		for (int i =0; i < m_groupIcons.Length ; ++i)
		{
			m_groupIcons[i].spriteName = villainDescriptor.VillanIcons[i];
		}
		
		// This replaces the item name that UpdateInfo wrote.
		m_itemLabel.text = "Villain Pack"; //override name for villains thanks to time 
	}
	
	/// <summary>
	/// Redraws the last shown item, including the player's money label; it does nothing if no item
	/// has been shown.
	/// </summary>
	public void UpdateInfo()
	{
		if (m_details == null)
			return;
		UpdateInfo(m_details);
	}
	
	public void UpdateInfo(StoreItemDetails item)
	{
		if (m_targetIcon == null)
		{
			m_targetIcon = m_icon;
		}
		
		m_details = item;
		string nameString = string.Empty;
		// Only the text before the first '(' is shown, e.g. "Potion (x3)" becomes "Potion ".
		string[] padding = m_details.Name.Split('(');
		if(padding.Length >= 1)
			nameString = padding[0];
		
		m_itemLabel.text = nameString;
		
		if(m_descriptionLabel != null)
		{
			m_descriptionLabel.text = m_details.Description;
		}
		
		// Both branches show DisplayPrice; only the token icon differs, hidden for real-money
		// items.
		if (m_details.RealMoney)
		{
			m_priceLabel.text = m_details.DisplayPrice;
			if(m_tokenIcon != null)
			{
				NGUITools.SetActive(m_tokenIcon.gameObject, false);
			}
		}
		else
		{
			m_priceLabel.text = m_details.DisplayPrice;
			if(m_tokenIcon != null)
			{
				NGUITools.SetActive(m_tokenIcon.gameObject, true);
			}
		}
		
		
		
		if (m_targetIcon != null)
		{
			m_targetIcon.spriteName = m_details.StoreIcon;
			if (m_fBaseIconHeight == -1)
			{
				m_fBaseIconHeight = m_targetIcon.transform.localScale.y;
				m_iconMiddlePos = m_targetIcon.transform.localPosition;
			}
	
			UIAtlas.Sprite sp = m_targetIcon.GetAtlasSprite();
			if (sp != null)
			{
				// Height is held at the base height while width follows the sprite's aspect ratio,
				// e.g. base 100, inner 50x25, pixelSize 1 gives scale 4 and localScale (200, 100,
				// 1).
				float scale = m_fBaseIconHeight/(sp.inner.height * m_targetIcon.atlas.pixelSize);
				m_targetIcon.transform.localScale = new Vector3(sp.inner.width * m_targetIcon.atlas.pixelSize * scale, sp.inner.height * m_targetIcon.atlas.pixelSize * scale, 1 );
			}
			
			// Charges of -1 or below mean no count is shown; otherwise the icon moves 25 left of
			// its middle position.
			if (m_details.Charges > -1)
			{
				// offset the image so there's room for the count
				m_targetIcon.transform.localPosition = m_iconMiddlePos - new Vector3(25,0,0);
			}
			else
			{
				m_targetIcon.transform.localPosition = m_iconMiddlePos;
			}
		}
		
		if (m_texture != null)
		{
			// The texture is loaded from the "Map Images" resources under the same name as the
			// icon sprite.
			m_texture.mainTexture = Resources.Load("Map Images/"+m_details.StoreIcon) as Texture;
		}
		
		if (m_countContainer != null)
		{
			if (m_details.Charges > -1)
			{
				NGUITools.SetActive(m_countContainer.gameObject,true);
				m_countLabel.text = m_details.Charges.ToString();
			}
			else
			{
				NGUITools.SetActive(m_countContainer.gameObject,false);
			}
		}
		
		if(m_playerMoenyLabel != null)
		{	
			m_playerMoenyLabel.text = (CurrencyManager.GetSoftMoney()).ToString();
		}
	}
	
	public StoreItemDetails Item 
	{
		get {
			return m_details;
		}
	}
	
	public void Close()
	{
		// Mirrors Open; the button's collider is turned off so clicks during or after closing do
		// nothing.
		if (m_bSpringOpen) {SpringPosition.Begin( gameObject, m_closePosition, 15.0f );}
		else 			  {transform.localPosition = m_closePosition;}
		
		if (m_buyButton)
		{
			// Make sure playing with this button doesn't do anything.
			m_buyButton.collider.enabled = false;
		}
	}
	
	protected void Purchase()
	{
		// DontRequireReceiver means no error is raised if the listener has no method with this
		// name.
		m_listener.SendMessage(m_sCallback, m_details, SendMessageOptions.DontRequireReceiver);
	}
}
