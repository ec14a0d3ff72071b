/*
 * Sends daily-reward and in-game offer requests to a fixed host, putting the app's bundle
 * identifier into each URL. Both request methods build a URL, turn its spaces into underscores and
 * pass a WWW to StartRequest. StartRequest runs SendRequest as a coroutine on a hidden game object
 * that is created on first use. A successful response with a non-empty body goes to every
 * subscriber of OfferCallBack. Errors are only logged, and only in debug builds.
 */
using System;
using System.Collections;
using UnityEngine;

public static class OfferManager
{
    public static string HOST = "http://cmd.example/";
    public delegate void CallBack(string result);

    public static event CallBack OfferCallBack;

    public static void UpdateMysteryBox()
    {
        string cbId = BundleInfo.Identifier();
        string sUrl = HOST + string.Format("RequestDailyReward.php?app={0}", cbId);
        sUrl = sUrl.Replace(" ", "_");
        WWW www = new WWW(sUrl);
        OfferManager.StartRequest(www);
    }

    public static void RequestIngameOffer()
    {
        string cbId = BundleInfo.Identifier();
        string sUrl = HOST + string.Format("RequestIngameOffer.php?app={0}", cbId);
        sUrl = sUrl.Replace(" ", "_");
        WWW www = new WWW(sUrl);
        OfferManager.StartRequest(www);
    }

    /// <summary>
    /// Created once, on the first read of StatDummy, and reused for later requests.
    /// </summary>
    private static StatTrackerDummy m_dummy = null;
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

    public static void StartRequest(WWW www)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("www " + www.url);
        }

        // Uses Unity's object truthiness, so a destroyed dummy counts as false and the request is
        // not started.
        if (StatDummy)
        {
            StatDummy.StartCoroutine(SendRequest(www));
        }
    }

    public static IEnumerator SendRequest(WWW www)
    {
        // Suspends the coroutine until the WWW download ends, whether it succeeds or fails.
        yield return www;
        if (www.error == null)
        {
            // Empty bodies are dropped, so subscribers never get an empty string.
            if (www.text != string.Empty)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("OfferManager::SendRequest response: " + www.text);
                if (OfferCallBack != null)
                {
                    OfferCallBack(www.text);
                }
            }
        }
        else if (Debug.isDebugBuild)
        {
            Debug.Log("OfferManager::SendRequest error: " + www.error);
        }
    }
}
