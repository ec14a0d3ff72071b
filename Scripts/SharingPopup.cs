/*
 * Forwards share-button presses to a SharingManager as a sharing method, shows text in a label and
 * asks the manager to close the popup; each handler uses m_manager, so Manager must be set first.
 */
using UnityEngine;

/// <summary>
/// Pops up the sharing menu.
/// </summary>
public class SharingPopup : MonoBehaviour
{
	public UILabel	m_messageLabel;
	
	protected SharingManager	m_manager;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	
	/// <summary>
	/// Write-only, so callers can assign the manager but cannot read it back.
	/// </summary>
	public SharingManager Manager
	{
		set
		{
			m_manager = value;
		}
	}
	
	


	protected void ShareFacebook()
	{
		m_manager.InitiateSharing(SharingManager.Methods.FACEBOOK);
	}
	
	protected void ShareTwitter()
	{
		m_manager.InitiateSharing(SharingManager.Methods.TWITTER);
	}
	
	protected void ShareEmail()
	{
		m_manager.InitiateSharing(SharingManager.Methods.EMAIL);
	}
	
	protected void ShareSMS()
	{
		m_manager.InitiateSharing(SharingManager.Methods.SMS);
	}
	
	public void ShowMessage(string sMessage)
	{
		m_messageLabel.text = sMessage;
	}
	
	protected void Close()
	{
		m_manager.ClosePopup();
	}
}
