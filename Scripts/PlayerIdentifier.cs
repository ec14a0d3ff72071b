/*
 * Gets a numeric player id and sends account-info requests tagged with it. The id comes from
 * PlayerPrefs, or from a server request in LoadIdentifier if none is stored. GetMyIdentifier
 * starts that load as a coroutine on a hidden object created on first use, and returns 0 until the
 * load finishes. Each Record method and the login method builds a GET URL from HostName, turns
 * spaces into underscores and passes it to StatDummy.StartRequest.
 */
using System;
using System.Collections;
using UnityEngine;

public static class PlayerIdentifier
{
    public const string PLAYER_ID = "PLAYER_UNIQUE_ID";
    private static StatTrackerDummy m_dummy = null;
    private static bool m_bUpdateLastSeen = false;
    private static bool m_bLoading = false;

    /// <summary>
    /// 0 means the id is not known yet.
    /// </summary>
    public static int m_iMyIdentifier = 0;

    public static int GetMyIdentifier()
    {
        // The first call returns 0 and starts the load. m_bLoading keeps calls made during that
        // load from starting a second one.
        if (m_iMyIdentifier == 0 && !m_bLoading)
        {
            m_bLoading = true;
            StatDummy.StartCoroutine(LoadIdentifier());
        }
        return m_iMyIdentifier;
    }

    public static IEnumerator LoadIdentifier()
    {
        if (m_iMyIdentifier == 0)
        {
            // A stored id is reused without any network request.
            m_iMyIdentifier = PlayerPrefs.GetInt(PLAYER_ID, 0);

            if (m_iMyIdentifier == 0)
            {
                string sUrl = HostName + "PlayerIdGenerator.php";

                WWW www = new WWW(sUrl);

                yield return www;

                // On an error, or a body that is not an integer, the id stays 0, so the next
                // GetMyIdentifier call starts a new load.
                if (www.error == null)
                {
                    int iIdentifier;
                    if (int.TryParse(www.text, out iIdentifier))
                    {
                        m_iMyIdentifier = iIdentifier;
                        PlayerPrefs.SetInt(PLAYER_ID, m_iMyIdentifier);
                        // Saved right away so the id survives a restart.
                        PlayerPrefs.Save();
                    }
                }
                else
                {
                    Debug.Log("StatTracker::LoadIdentifier error: " + www.error);
                }
            }
            else if (m_bUpdateLastSeen)
            {
                string sUrl = HostName + "UpdateLastSeen.php?playerid=" + m_iMyIdentifier;

                WWW www = new WWW(sUrl);

                yield return www;
            }
        }
        // Cleared whatever the outcome, so a failed load can be retried.
        m_bLoading = false;
    }

    public static void RecordUserFacebookInfo(string sFacebookId,
                                                string sFirstName,
                                                string sLastName,
                                                string sGender,
                                                string sLocation)
    {
        // Read once. If the load is still pending, the request carries 0.
        int iMyId = GetMyIdentifier();

        string sUrl = HostName +
            string.Format("RecordUserFacebookInfo.php?playerid={0}&facebookid={1}&firstname={2}&lastname={3}&gender={4}&location={5}",
                iMyId,
                sFacebookId,
                sFirstName,
                sLastName,
                sGender,
                sLocation
                );
        // Spaces become underscores, so values with spaces arrive with underscores.
        sUrl = sUrl.Replace(" ", "_");

        WWW www = new WWW(sUrl);

        StatDummy.StartRequest(www);
    }

    public static void RecordUserGameCenterInfo(string sId,
                                                string sAlias,
                                                string sDisplayName)
    {
        int iMyId = GetMyIdentifier();

        string sUrl = HostName +
            string.Format("RecordUserGameCenterInfo.php?playerid={0}&gamecenterid={1}&alias={2}&display_name={3}",
                iMyId,
                sId,
                sAlias,
                sDisplayName
                );
        sUrl = sUrl.Replace(" ", "_");

        WWW www = new WWW(sUrl);

        StatDummy.StartRequest(www);
    }

    public static void RecordUserTwitterInfo(string sTwitterId,
                                                string sName,
                                                string sScreenName,
                                                string sFollowers,
                                                string sLocation)
    {
        int iMyId = GetMyIdentifier();

        string sUrl = HostName +
            string.Format("RecordUserTwitterInfo.php?playerid={0}&twitterid={1}&name1={2}&name2={3}&followers={4}&location={5}",
                iMyId,
                sTwitterId,
                sName,
                sScreenName,
                sFollowers,
                sLocation
                );
        sUrl = sUrl.Replace(" ", "_");

        WWW www = new WWW(sUrl);

        StatDummy.StartRequest(www);
    }

    public static void FacebookLogin(string sFbToken)
    {
        int iMyId = GetMyIdentifier();

        string sUrl = HostName +
            string.Format("login.php?playerid={0}&fbToken={1}",
                iMyId,
                sFbToken
            );
        sUrl = sUrl.Replace(" ", "_");

        WWW www = new WWW(sUrl);

        StatDummy.StartRequest(www);
    }

    public static StatTrackerDummy StatDummy
    {
        get
        {
            if (m_dummy == null)
            {
                GameObject go = new GameObject("StatDummy");
                m_dummy = go.AddComponent<StatTrackerDummy>();
            }
            return m_dummy;
        }
    }

    /// <summary>
    /// Taken from the shared StatTrackerDummy, which also starts all the requests.
    /// </summary>
    public static string HostName { get { return StatDummy.HostName; } }
}
