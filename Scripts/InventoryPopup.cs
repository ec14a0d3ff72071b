/*
 * Slides an inventory panel into view, pauses the game and fills nine fixed buttons with the
 * current store items, marking each with its charge count and whether the target already carries
 * that buff. Open and Close drive a SpringPosition between the resting position and a point 800
 * units below it. The close spring calls OnCloseFinish, which clears the static IsOpen flag and
 * deactivates the object. UpdateDisplay picks the target: the first ally while the player waits
 * for one, otherwise the player. SelectInventory uses a tapped item on that target or, at zero
 * charges, closes and opens the store with that item preselected.
 */
using UnityEngine;

public class InventoryPopup : MonoBehaviour 
{
	public GameObject m_medkit;
	public GameObject m_revive;
	public GameObject m_orbitalStrike;
	public GameObject m_stunGrenade;
	public GameObject m_combatTraining;
	public GameObject m_selfDefense;
	public GameObject m_targetPractice;
	public GameObject m_upgradedWeaponry;
	public GameObject m_heroicFortitude;
	public Collider m_tapCollectCollider;

	public UILabel m_titleLabel;

	protected InventoryItem m_medkitItem;
	protected InventoryItem m_reviveItem;
	protected InventoryItem m_orbitalStrikeItem;
	protected InventoryItem m_stunGrenadeItem;
	protected InventoryItem m_combatTrainingItem;
	protected InventoryItem m_selfDefenseItem;
	protected InventoryItem m_targetPracticeItem;
	protected InventoryItem m_upgradedWeaponryItem;
	protected InventoryItem m_heroicFortitudeItem;


	protected Vector3 m_vOpenPos;
	protected Vector3 m_vClosePos;

	protected GameState m_state;
	
	protected FigureBase m_targetUnit;
	protected FigureBase m_otherUnit;

	// Use this for initialization
	void Start()
	{
		// Start must run before Open can do anything, since Open returns early while m_state is
		// null.
		m_state = (GameState)FindObjectOfType(typeof(GameState));

		m_vOpenPos = transform.localPosition;
		// The scene placement is the open position; for example, an open y of 0 gives a closed y
		// of -800.
		m_vClosePos = m_vOpenPos - new Vector3(0.0f, 800.0f, 0.0f);
		transform.localPosition = m_vClosePos;
		// Close also unpauses the game and disables the tap collider, so the panel starts hidden
		// and inert.
		Close();
	
		NGUITools.SetActive(gameObject, false);
	}


	/// <summary>
	/// Static, so it reflects the last popup opened or closed; it stays true until the close spring
	/// finishes.
	/// </summary>
	public static bool IsOpen = false;
	public void Open()
	{
		if (m_state == null)
		{
			return;
		}

		IsOpen = true;

		SpringPosition sp = SpringPosition.Begin(this.gameObject, m_vOpenPos, 15.0f);
		// Clears the receiver set by Close so an open spring does not trigger OnCloseFinish.
		sp.eventReceiver = null;

		m_tapCollectCollider.enabled = true;

		m_state.PauseGame(true, true, 0.3f);

		// update store items
		UpdateDisplay();
	}
	
	public void Close()
	{
		SpringPosition sp = SpringPosition.Begin(this.gameObject, m_vClosePos, 15.0f);
		// The close spring runs on real time, independent of the game's time scale.
		sp.ignoreTimeScale = true;
		sp.eventReceiver = this.gameObject;
		sp.callWhenFinished = "OnCloseFinish";

		m_tapCollectCollider.enabled = false;

		if (m_state != null)
		{
			m_state.PauseGame(false, false, 0.3f);
		}
	}

	private void OnCloseFinish()
	{
		IsOpen = false;

		NGUITools.SetActive(this.gameObject, false);
	}

	private void UpdateDisplay()
	{
		InventoryItem[] currentItems = StoreInventory.GetItems();

		bool bInInventory = false;
		GameObject[] foundPlayers = Utils.GetPlayers();
		player_ai player = foundPlayers[0].GetComponent<FigureBase>() as player_ai;
		if (player.IsWaitingForAlly())
		{
			m_targetUnit = null;
			GameObject[] allies = Utils.GetAllies();
			if (allies != null && allies.Length > 0)
			{
				m_targetUnit = allies[0].GetComponent<FigureBase>();
			}

			m_otherUnit = player;
			m_titleLabel.text = FigureManager.Instance.AllyFigure.Name;
			// With no ally to target, the popup closes and no buttons are updated.
			if (m_targetUnit == null)
			{
				Close();
				return;
			}
		}
		else
		{
			m_targetUnit = player;
			m_otherUnit = null;

			GameObject[] allies = Utils.GetAllies();
			if (allies != null && allies.Length > 0)
			{
				m_otherUnit = allies[0].GetComponent<FigureBase>();
			}
			
			m_titleLabel.text = FigureManager.Instance.MainFigure.Name;
		}

		if (m_state == null)
		{
			return;
		}

		foreach (InventoryItem item in currentItems)
		{
			// An item counts as active when the target already has a buff of the item's power
			// type.
			bInInventory = (m_targetUnit.GetBuffManager().GetBuffByType(item.PowerType) != null);
			// Items whose PowerName matches none of these cases get no button.
			switch (item.PowerName)
			{
			case "MedkitItem":
				SetupPower(m_medkit, item, bInInventory);
				m_medkitItem = item;
				break;
			case "ReviveItem":
				SetupPower(m_revive, item, bInInventory);
				m_reviveItem = item;
				break;
			case "OrbitalStrikeComm":
				SetupPower(m_orbitalStrike, item, bInInventory);
				m_orbitalStrikeItem = item;
				break;
			case "StunGrenade":
				SetupPower(m_stunGrenade, item, bInInventory);
				m_stunGrenadeItem = item;
				break;
			case "CombatTraining":
				SetupPower(m_combatTraining, item, bInInventory);
				m_combatTrainingItem = item;
				break;
			case "SelfDefenseTraining":
				SetupPower(m_selfDefense, item, bInInventory);
				m_selfDefenseItem = item;
				break;
			case "TargetPractice":
				SetupPower(m_targetPractice, item, bInInventory);
				m_targetPracticeItem = item;
				break;
			case "UpgradedWeaponry":
				SetupPower(m_upgradedWeaponry, item, bInInventory);
				m_upgradedWeaponryItem = item;
				break;
			case "HeroicFortitude":
				SetupPower(m_heroicFortitude, item, bInInventory);
				m_heroicFortitudeItem = item;
				break;
			}
		}
	}
	
	void SetupPower(GameObject button, InventoryItem item, bool bInInventory)
	{
		InventoryPopupItem popupItem = button.GetComponent<InventoryPopupItem>();
		if (popupItem == null)
		{
			// Buttons without the helper component get one on first display, so later taps can
			// find their item.
			popupItem = button.AddComponent<InventoryPopupItem>();
		}

		if (popupItem != null)
		{
			popupItem.Item = item;
			popupItem.IsActive = bInInventory;
		}

		SetupPower(popupItem);
	}
	
	void SetupPower(InventoryPopupItem popupItem)
	{
		SetItemCount(popupItem.gameObject, popupItem.Item.Charges);
		// Passive items show only the count colour; others turn green over it when their buff is
		// present.
		if (popupItem.Item.Activation != SpecialPowerBase.Type.PASSIVE)
		{
			SetActive(popupItem.gameObject, popupItem.IsActive);
		}
	}

	void SetItemCount(GameObject button, int iCount)
	{
		UILabel label = button.GetComponentInChildren<UILabel>();
		label.text = iCount.ToString();
		// Zero or negative counts colour the sprite red, the same case in which SelectInventory
		// opens the store.
		if (iCount <= 0)
		{
			button.GetComponentInChildren<UISprite>().color = Color.red;
		}
		else
		{
			button.GetComponentInChildren<UISprite>().color = Color.white;
		}
	}

	void SetActive(GameObject button, bool bActive)
	{
		if (bActive)
		{
			button.GetComponentInChildren<UISprite>().color = Color.green;
		}
	}

	protected void SelectInventory(GameObject button)
	{
		InventoryPopupItem popupItem = button.GetComponent<InventoryPopupItem>();
		if (popupItem == null)
		{
			return;
		}

		// An empty item sends the player to the store with that item preselected instead of being
		// used.
		if (popupItem.Item.Charges <= 0)
		{
			CallOpenStore(popupItem.Item);
			return;
		}
		
		// activate
		if (popupItem.Item.Activation != SpecialPowerBase.Type.PASSIVE &&
			!popupItem.IsActive)
		{
			// A non-passive item that is not yet active is handed to GameState before it is used.
			m_state.AddInventory(popupItem.Item);
		}

		// A non-null power from Use marks the item active, and the button is then recoloured to
		// match.
		popupItem.IsActive = (popupItem.Item.Use(m_targetUnit, m_otherUnit) != null);
		SetupPower(popupItem);
	}

	protected void OpenStore()
	{
		CallOpenStore(null);
	}

	protected void CallOpenStore(InventoryItem defaultItem = null)
	{
		// Closing first also unpauses the game before the store is shown.
		Close();
		IngameUI.Instance.OpenStore(defaultItem);
	}
}
