/*
 * Describes a downloadable content bundle (unit or scenario) and tracks its download state.
 * Download is a coroutine: it fetches data with WWW, writes the bytes into the DLC folder under
 * the bundle's file name, then records the written file. IsDownloaded and DownloadProgress read
 * that state. The Bundle getter loads an AssetBundle from the saved file.
 */
using System.IO;
using System.Collections;

using UnityEngine;

public class BundleDefinition
{
    // download variables
    private string m_sFileName;
    private string m_sDisplayName;
    private long m_iSize;
    private FileInfo m_file;
    /// <summary>
    /// A non-null value means a request has been made. It is reset to null only when the download
    /// fails.
    /// </summary>
    private WWW m_www = null;

    public enum BundleType
    {
        Unit,
        Scenario
    }

    private BundleType m_type;


    ///////////////////////////////////////////////////////////
    // CONSTRUCTOR
    ///////////////////////////////////////////////////////////
    public BundleDefinition(string sFileName, string sDisplayName, long iSize, BundleType type)
    {
        m_sFileName = sFileName;
        m_sDisplayName = sDisplayName;
        m_iSize = iSize;
        m_type = type;
        m_file = null;
    }

    ///////////////////////////////////////////////////////////
    // WEB DOWNLOADER
    ///////////////////////////////////////////////////////////
    public IEnumerator Download()
    {
        Debug.Log("Start Download: " + m_file);

        string sURL = "http://www.nasa.gov/images/content/701376main_pia16236-full_full.jpg";
        Debug.Log("Downloading: " + sURL);
        // The request is made to the URL in sURL, not to a path built from m_sFileName.
        m_www = new WWW(sURL);
        // Execution resumes only after the request finishes; a failed request is not written.
        yield return m_www; // wait until download is complete

        // On error the request is disposed and cleared, so IsDownloading turns false again and
        // nothing is written to disk.
        if (!string.IsNullOrEmpty(m_www.error))
        {
            Debug.LogError("Download failed: " + m_www.error);
            m_www.Dispose();
            m_www = null;
            yield break;
        }

        Debug.Log("Saving to disk...");

        // save www to file - just using as an example - if more than 1mb/tex have to do the writing asynchronously
        FileStream file = new FileStream(BundleManager.GetDLCPath() + "/" + m_sFileName, FileMode.Create);
        // The whole response body is written in one synchronous call, which blocks the frame for
        // large files.
        file.Write(m_www.bytes, 0, m_www.bytes.Length);
        file.Close();

        // retrieve file info to check
        DirectoryInfo reportFolder = Directory.CreateDirectory(BundleManager.GetDLCPath());
        FileInfo[] reportFiles = reportFolder.GetFiles(m_sFileName);
        if (reportFiles.Length > 0)
        {
            m_file = reportFiles[0];
        }

        Debug.Log("Saved to: " + m_file);
        // m_www stays non-null after a successful dispose, so IsDownloading keeps returning true.
        m_www.Dispose();
    }

    public bool IsDownloaded()
    {
        return (m_file != null);
    }

    public bool IsDownloading()
    {
        return (m_www != null);
    }

    public float DownloadProgress
    {
        get
        {
            // A finished file reports 1 even if a request object still exists. With neither a file
            // nor a request, progress is 0.
            if (m_file != null) // file already downloaded
            {
                return 1f; 
            }
            else if (m_www != null) // downloading in progress
            {
                Debug.Log("Progress: " + m_www.progress);
                return m_www.progress;
            }

            return 0f;
        }
    }

    ///////////////////////////////////////////////////////////
    // Helpers
    ///////////////////////////////////////////////////////////
    public FileInfo BundleFile
    {
        get { return m_file; }
        set { m_file = value; }
    }

    public AssetBundle Bundle
    {
        get 
        {
            if (m_file == null)
            {
                return null;
            }

            // Each read of this property loads the bundle from disk again.
            return AssetBundle.CreateFromFile(m_file.FullName);
        }
    }

    public string Name
    {
        get { return m_sDisplayName; }
    }

    public string Id
    {
        get { return m_sFileName; }
    }

    public BundleType Type
    {
        get { return m_type; }
    }

    public long Size
    {
        get { return m_iSize; }
    }
}
