/*
 * Sends text shares to Facebook and Twitter through the UniShare singletons, and to e-mail through
 * a mailto URL. A share first stores the platform and message body, then asks that platform to
 * authorize. The authorization callback posts the stored body, requests the user's profile and
 * reports the share to StatTracker. Result callbacks open a result popup or raise OnShareResponse.
 * Profile responses are parsed at most once per share and passed to PlayerIdentifier. The static
 * entry points forward to the instance stored in Start, so Start must run before any of them is
 * called.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using UniShare;

public class SharingManager : MonoBehaviour 
{
	/// <summary>
	/// Receives whether a result succeeded and which platform sent it; ResultCallBack raises it
	/// only when no result popup could be opened.
	/// </summary>
	public delegate void ShareResponse(bool bSuccess, PlatformType platform);
	
	public enum ShareType
	{
		NONE,
		APP_LOVE,
		HIGH_SCORE,
		ACHIEVEMENT,
		NEW_CHARACTER,
		LEVEL_UNLOCK
	}
	
	/// <summary>
	/// SMS has no case in InitiateSharing, so choosing it only closes the popup.
	/// </summary>
	public enum Methods
	{
 		FACEBOOK,
		TWITTER,
		EMAIL,
		SMS
	}
 	
	/// <summary>
	/// Set in Start; each static entry point calls through it.
	/// </summary>
	private static SharingManager 							m_instance;
	/// <summary>
	/// Set by OnFacebookShare or OnTwitterShare; both services' OAuth callbacks reach the same
	/// handler, and this value alone decides which service AuthorizationCallBack posts to.
	/// </summary>
	private	PlatformType 									m_pendingPlatform;
	/// <summary>
	/// Used only as the e-mail subject; loaded from the localizer in Start.
	/// </summary>
	private string											m_sPendingMessageTitle		= string.Empty;
	/// <summary>
	/// Filled by OnOpenSharing or a direct share call, and set to null once AuthorizationCallBack
	/// has posted it.
	/// </summary>
	private string											m_sPendingMessageBody		= string.Empty;
	/// <summary>
	/// Static because the static GetStringFromShareType sets it; a post is reported to StatTracker
	/// only while it is not NONE, and posting resets it.
	/// </summary>
	private static ShareType								m_pendingMessageType;
	
	public GameObject 										m_sharingOptionsPopup;
	public GameObject										m_sharingResultPopup;
	
	/// <summary>
	/// Parent for popups; OpenPopup does nothing while this is null, so no popup appears before
	/// OpenSharing has supplied a target.
	/// </summary>
	protected GameObject 									m_popupTarget;
	/// <summary>
	/// While non-null, ResultCallBack ignores incoming results; ClosePopup clears it.
	/// </summary>
	protected SharingPopup									m_activePopup;
	
	public static event ShareResponse 						OnShareResponse;
	
	/// <summary>
	/// Per-platform guards so a profile is recorded once per share; each share call sets its
	/// platform's flag back to false.
	/// </summary>
	private bool											m_bRecordedFbInfo			= false;
	private bool											m_bRecordedTwitterInfo		= false;
	
	private void Start()
	{
		m_instance = this;
		
		// Both services report into the same two handlers; OnDestroy removes exactly these
		// subscriptions so the singletons stop calling into a destroyed component.
		Facebook.instance.OnOauthCallBack 	+= AuthorizationCallBack;
		Twitter.instance.OnOauthCallBack 	+= AuthorizationCallBack;
		
		Facebook.instance.OnCallBack 		+= ResultCallBack;
		Twitter.instance.OnCallBack 		+= ResultCallBack;
		
		m_sPendingMessageTitle = Localizer.GetString( "inventory" , 100 ).GetCurrentLocalization();
	}
	
	private void OnDestroy()
	{
		Facebook.instance.OnOauthCallBack 	-= AuthorizationCallBack;
		Twitter.instance.OnOauthCallBack 	-= AuthorizationCallBack;
		
		Facebook.instance.OnCallBack 		-= ResultCallBack;
		Twitter.instance.OnCallBack 		-= ResultCallBack;
	}
	
	/// <summary>
	/// Runs after Authorize succeeds: posts the pending body on the pending platform, then asks for
	/// the user profile, whose answer comes back through ResultCallBack.
	/// </summary>
	protected void AuthorizationCallBack() 
	{
		switch( m_pendingPlatform )
		{
		case PlatformType.FaceBook:
			{
				Facebook.instance.Share( m_sPendingMessageBody );
				Facebook.instance.GetUserInfo();
				
				if( m_pendingMessageType != ShareType.NONE )
				{
					StatTracker.ReportSocialShare( PlatformType.FaceBook.ToString() , m_pendingMessageType.ToString() );	
				}
				
				// Clearing here means a second authorization callback posts a null body and is not
				// reported again.
				m_sPendingMessageBody 	= null;
				m_pendingMessageType 	= ShareType.NONE;
			}
			break;
			
		case PlatformType.Twitter:
			{
				Twitter.instance.Share( m_sPendingMessageBody );
				Twitter.instance.GetUserInfo();
				
				if( m_pendingMessageType != ShareType.NONE )
				{
					StatTracker.ReportSocialShare( PlatformType.Twitter.ToString() , m_pendingMessageType.ToString() );	
				}
                
				m_sPendingMessageBody 	= null;
				m_pendingMessageType 	= ShareType.NONE;
			}
			break;
		}
	}
	
	/// <summary>
	/// Handles both share results and profile results, since both arrive on the same OnCallBack
	/// events.
	/// </summary>
	protected void ResultCallBack( ResponseResult res ) 
	{
		// While a popup is open the whole result is dropped, so the profile parsing below runs
		// only when no popup is open.
		if( m_activePopup != null )
		{
			return;
		}
		
		// Without a result popup (no prefab or target), the screens listening to OnShareResponse
		// show the answer instead.
		OpenPopup( m_sharingResultPopup  );
		if( m_activePopup == null && OnShareResponse != null )
		{
			OnShareResponse( res.returnType == ReturnType.Success , res.platformType );
		}
		
		// The command type tells profile responses apart: METHOD_ME goes to the Facebook parser,
		// VERIFY_CREDENTIALS to the Twitter parser, and any other success is a plain share result.
		if( res.returnType == ReturnType.Success )
		{
			if( res.commandType == Facebook.instance.METHOD_ME )
			{
				ProcessFbResult( res );
			}
			else if( res.commandType == Twitter.instance.VERIFY_CREDENTIALS )
			{
				ProcessTwitterResult( res );	
			}
			
			if( m_activePopup != null )
			{
				// Any platform other than FaceBook is labelled Twitter.
				m_activePopup.ShowMessage( "Successfully shared to " + ( res.platformType == PlatformType.FaceBook ? "Facebook" : "Twitter" ) );
			}
		}
		else if( m_activePopup != null )
		{
			m_activePopup.ShowMessage( "Unable to share. Please try again." );
		}
    }
	
    /// <summary>
    /// Entry point that shows the options popup under the given target; the message is kept for the
    /// method the user later picks in InitiateSharing.
    /// </summary>
    public static void OpenSharing( GameObject target , string sMessage )
	{
		// On iOS 6 or 7 the call returns without doing anything; the same check guards
		// FacebookShare and TwitterShare.
		if( SystemInfo.operatingSystem.Contains( "iPhone OS 6" ) ||
			SystemInfo.operatingSystem.Contains( "iPhone OS 7" ) )
		{
			return;
		}
		
		m_instance.OnOpenSharing( target , sMessage );
	}
	
	protected void OnOpenSharing( GameObject target , string sMessage )
	{
		m_popupTarget 			= target;
		m_sPendingMessageBody 	= sMessage;
		
		OpenPopup( m_sharingOptionsPopup );
	}
	
	public static void FacebookShare( string sText )
	{
		if( SystemInfo.operatingSystem.Contains( "iPhone OS 6" ) ||
			SystemInfo.operatingSystem.Contains( "iPhone OS 7" ) )
		{
			return;
		}
		
		m_instance.OnFacebookShare( sText );
	}
	
	/// <summary>
	/// Only stores the request and starts authorization; the actual post happens in
	/// AuthorizationCallBack.
	/// </summary>
	protected void OnFacebookShare( string sText )
	{
		m_pendingPlatform 		= PlatformType.FaceBook;
		m_sPendingMessageBody 	= sText;
		
		// Lets the next METHOD_ME result be recorded again for this share.
		m_bRecordedFbInfo		= false;
		
		Facebook.instance.Authorize();
	}
	
	public static void TwitterShare( string sText )
	{
		if( SystemInfo.operatingSystem.Contains( "iPhone OS 6" ) ||
			SystemInfo.operatingSystem.Contains( "iPhone OS 7" ) )
		{
			return;
		}
		
		m_instance.OnTwitterShare( sText );
	}
	
	protected void OnTwitterShare( string sText )
	{
		m_pendingPlatform		= PlatformType.Twitter;
		m_sPendingMessageBody 	= sText;
		
		m_bRecordedTwitterInfo	= false;
		
		Twitter.instance.Authorize();
 	}
	
	/// <summary>
	/// Called from the options popup with the chosen method; each branch reuses the body stored by
	/// OnOpenSharing, and the popup is closed whichever method was chosen.
	/// </summary>
	public void InitiateSharing( Methods method )
	{
		switch( method )
		{
		case Methods.FACEBOOK:
			{
				OnFacebookShare( m_sPendingMessageBody );
			}
			break;
			
		case Methods.TWITTER:
			{
				OnTwitterShare( m_sPendingMessageBody );
			}
			break;
			
		case Methods.EMAIL:
			{
				// Title and body are concatenated into the URL as they are.
				Application.OpenURL( "mailto://?subject=" + m_sPendingMessageTitle + "&body=" + m_sPendingMessageBody );
			}
			break;
		}
		
		// Closing here clears m_activePopup, which ResultCallBack needs before it will accept the
		// share result.
		ClosePopup();
	}
	
	/// <summary>
	/// Creates the prefab as a child of m_popupTarget with NGUITools and keeps its SharingPopup; a
	/// null prefab or target leaves m_activePopup unchanged.
	/// </summary>
	protected void OpenPopup( GameObject prefab )
	{
		if( prefab == null || m_popupTarget == null )
		{
			return;
		}
		
		GameObject inst	= NGUITools.AddChild( m_popupTarget , prefab );
		
		m_activePopup 			= inst.GetComponent<SharingPopup>();
		// Gives the popup a reference back to this manager.
		m_activePopup.Manager	= this;
	}
	
	public void ClosePopup()
	{
		if( m_activePopup == null )
		{
			return;
		}
		
		// Destroys the whole popup object, not just the component.
		Destroy( m_activePopup.gameObject );
		
		m_activePopup 			= null;
	}
	
	/// <summary>
	/// Extracts the profile fields from the JSON in result.description and records them once; the
	/// guard makes repeated METHOD_ME results for the same share return early.
	/// </summary>
	public void ProcessFbResult( ResponseResult result )
	{
		if( m_bRecordedFbInfo )
		{
			return;
		}
		
		// Set before parsing so later results are skipped even while this one is handled.
		m_bRecordedFbInfo = true;
		
		Dictionary<string,object> infoList = Json.JsonReader.Deserialize<Dictionary<string, object>>( result.description );
		
		if( infoList != null )
		{
			string userId 			= string.Empty;
			string firstName 		= string.Empty;
			string lastName 		= string.Empty;
			string gender 			= string.Empty;
			string locationString 	= string.Empty;
			
			if( !infoList.ContainsKey( "id" ) )
			{
				// Without an id nothing is recorded and the guard is released, so a later
				// METHOD_ME result can try again.
				m_bRecordedFbInfo = false;
				
				return;
			}
			
			userId = infoList[ "id" ].ToString();
			
			if( infoList.ContainsKey( "first_name" ) )
			{
				firstName = infoList[ "first_name" ].ToString();
			}
			
			if( infoList.ContainsKey( "last_name" ) )
			{
				lastName = infoList[ "last_name" ].ToString();
			}
			
			// When last_name is absent, the full name field is stored as the last name.
			if( lastName == string.Empty && infoList.ContainsKey( "name" ) )
			{
				lastName = infoList[ "name" ].ToString();
			}
			
			if( infoList.ContainsKey( "gender" ) )
			{
				gender = infoList[ "gender" ].ToString();
			}
			
			// A location object wins; otherwise locale plus timezone is used, e.g. locale "fr_FR"
			// and timezone 1 give "fr_FR 1".
			if( infoList.ContainsKey( "location" ) )
			{
				Dictionary<string,object> temp = (Dictionary<string,object>)infoList[ "location" ];
				
				if( temp != null && temp.ContainsKey( "name" ) )
				{
					locationString = temp[ "name" ].ToString();
				}
			}
			else if( infoList.ContainsKey( "locale" ) )
			{
				locationString = infoList[ "locale" ].ToString();
				
				if( infoList.ContainsKey( "timezone" ) )
				{
					locationString += " " + infoList[ "timezone" ].ToString();
				}
			}
			
			PlayerIdentifier.RecordUserFacebookInfo( userId , firstName , lastName , gender , locationString );
		}
	}
	
	/// <summary>
	/// Same once-per-share pattern as ProcessFbResult, for VERIFY_CREDENTIALS responses; a missing
	/// id releases the guard.
	/// </summary>
	public void ProcessTwitterResult( ResponseResult result )
	{
		if( m_bRecordedTwitterInfo )
		{
			return;
		}
		
		m_bRecordedTwitterInfo = true;
		
		Dictionary<string,object> infoList = Json.JsonReader.Deserialize<Dictionary<string, object>>( result.description );
		
		if( infoList != null )
		{
			string userId 			= string.Empty;
			string fullName 		= string.Empty;
			string screenName 		= string.Empty;
			// Stays "0" when the response has no followers_count.
			string followersCount 	= "0";
			string locationString 	= string.Empty;
			
			if( !infoList.ContainsKey( "id" ) )
			{
				m_bRecordedTwitterInfo = false;
				
				return;
			}
			
			userId = infoList[ "id" ].ToString();
			
			if( infoList.ContainsKey( "name" ) )
			{
				fullName = infoList[ "name" ].ToString();
			}
			
			if( infoList.ContainsKey( "screen_name" ) )
			{
				screenName = infoList[ "screen_name" ].ToString();
			}
			
			if( infoList.ContainsKey( "followers_count" ) )
			{
				followersCount = infoList[ "followers_count" ].ToString();
			}
			
			// A location key holding null is treated as absent, so the string stays empty.
			if( infoList.ContainsKey( "location" ) && infoList[ "location" ] != null )
			{
				locationString = infoList[ "location" ].ToString();
			}
			
			PlayerIdentifier.RecordUserTwitterInfo( userId , fullName , screenName , followersCount , locationString );
		}
	}
	
	/// <summary>
	/// Returns the share text for a type and, as a side effect, records that type as the one
	/// AuthorizationCallBack will report; a share made later in the session is therefore counted
	/// under the last type requested here.
	/// </summary>
	public static string GetStringFromShareType( ShareType type )
	{
		// Set even for NONE, which turns off reporting for the next post.
		m_pendingMessageType = type;
		
		string msg = "none";
		
		switch( type )
		{
		case ShareType.APP_LOVE:
		case ShareType.HIGH_SCORE:
		case ShareType.ACHIEVEMENT:
		case ShareType.NEW_CHARACTER:
		case ShareType.LEVEL_UNLOCK:
			{
				// All five non-NONE types yield the same text; only the current property's
				// universe type picks among the three localized strings, and NONE returns "none".
				if( Utils.CurrentProperty == FigureInfo.UniverseType.DC )
				{
					msg = Localizer.GetString( "inventory" , 101 ).GetCurrentLocalization();
				}
				else
				if( Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL )
				{
					msg = Localizer.GetString( "inventory" , 102 ).GetCurrentLocalization();
				}
				else
				{
					msg = Localizer.GetString( "inventory" , 103 ).GetCurrentLocalization();
				}
			}
			break;
		}
		
		return msg;
	}
}
