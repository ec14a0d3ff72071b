using UnityEngine;
using System;

public class PushNotificationManager : MonoBehaviour
{
	public string[] m_sGoogleApiId;

   string m_sText = string.Empty;
	
	// Use this for initialization
	void Start()
	{
        GCM.Initialize();

        // A saved registration id is reused, so Register runs only when none exists and the
        // registered callback may not fire this session.
        if(GCM.IsRegistered() == false) //if not using the saved registered id
        {
            GCM.Register(m_sGoogleApiId);
        }

        //used to debug errors in plugin
        GCM.SetErrorCallback( (errorId) => {
            m_sText = "GcmManager Error: " + errorId;
            GCM.HandleMessage(m_sText);
        });
        
        //used to handle the gcm messages
        GCM.SetMessageCallback( (table) => {
            // This header is overwritten below, so only title and body reach HandleMessage.
            m_sText = "GcmManager Message: " + Environment.NewLine;
            string strContentTitle = "default title";
            string strMessageBody = "default body";
            // Keys match without regard to case; a missing key keeps its default text, and a
            // repeated match keeps the last one seen.
            foreach(string key in table.Keys)
            {
                if(key.Equals("content_title", StringComparison.InvariantCultureIgnoreCase))
                {
                    strContentTitle = table[key] + Environment.NewLine;
                }
                else if(key.Equals("content_text", StringComparison.InvariantCultureIgnoreCase))
                {
                    strMessageBody = table[key] + Environment.NewLine;
                }
            }
            m_sText = strContentTitle + strMessageBody;
            GCM.HandleMessage(m_sText);
        });

        //used to handle the device registeration
        GCM.SetRegisteredCallback( (registrationId) => {
            // The new registration id is recorded before any message is shown.
            StatTracker.RecordPushIdentifier(registrationId);
            m_sText = "GcmManager Register: " + registrationId;
            GCM.HandleMessage(m_sText);
        });

        //used to handle the device unregisteration
        GCM.SetUnregisteredCallback( (registrationId) => {
            m_sText = "GcmManager Unregister: " + registrationId;
            GCM.HandleMessage(m_sText);
        });

        //used to handle the deletion of messages that were not able to be received on the device
        //for more info : https://developers.google.com/cloud-messaging/gcm#delete
        GCM.SetDeleteMessagesCallback( (total) => {
            m_sText = "GcmManager DeleteMessages: " + total;
            GCM.HandleMessage(m_sText);
        });
        
        // Kept across scene loads so the callbacks set above stay live.
        DontDestroyOnLoad(gameObject);
    }
	
	// Update is called once per frame
	void Update()
	{
	}

}
