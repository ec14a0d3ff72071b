/*
 * Measures frame rate over half-second intervals, smooths it over the last five intervals, and
 * shows current, highest and lowest values in three GUIText objects. Awake turns measurement on
 * and looks up an object named FPS, Start replaces that text with three it creates, Update
 * accumulates frames and publishes at the end of each interval, and DisableFPS stops the work and
 * hides the texts.
 */
using UnityEngine;

public class FPSManager : MonoBehaviour
{
    #region public_variables
    /// <summary>
    /// Set true in Awake; Start and Update do nothing once it is false.
    /// </summary>
    public bool m_bCalculateFPS;
    #endregion

    #region private_variables
    /// <summary>
    /// Starts high so the first eligible average becomes the minimum; the maximum starts at 0 for
    /// the same reason.
    /// </summary>
    private float m_fMinFPS = 1000f;
    private float m_fFPS;
    private float m_fMaxFPS;
    private float m_fFPS_accum;
    private int m_iFPS_frames;
    private float m_fFPS_timeleft;

    /// <summary>
    /// Per-interval averages with the oldest at index 0; it starts all zero, so the first four
    /// smoothed values are pulled down.
    /// </summary>
    private float[] m_aLastFPS = new float[5];

    //guitexts needed for fps calculation
    private GUIText m_textFPS = null;
    private GUIText m_textMaxFPS = null;
    private GUIText m_textMinFPS = null;

    private string m_strMaxFPS = string.Empty;
    private string m_strMinFPS = string.Empty;

    // Update interval in seconds for FPS.
	private float m_fFPS_updateInterval = 0.5f;
    #endregion

    #region unity_methods
    void Awake()
    {
        m_bCalculateFPS = true;
        m_fFPS_timeleft = m_fFPS_updateInterval;

        GameObject fpsObject = GameObject.Find("FPS");

        if (fpsObject)
        {
            m_textFPS = fpsObject.GetComponent<GUIText>();
        }
    }

    void Start()
    {
        //initial variables
        if (m_bCalculateFPS == false)
        {
            return;
        }

        //fps current
        GameObject goFPS = new GameObject("fps_curr");
        // Replaces the text found in Awake; GUIText is placed by its transform in viewport units,
        // so these offsets line the three texts up along the top edge of the screen.
        m_textFPS = goFPS.AddComponent("GUIText") as GUIText;
        m_textFPS.transform.Translate(0.004f, 0.97f, 0f);
        m_textFPS.anchor = TextAnchor.UpperLeft;

        //fps max
        GameObject goMaxFPS = new GameObject("fpx_max");
        m_textMaxFPS = goMaxFPS.AddComponent("GUIText") as GUIText;
        m_textMaxFPS.transform.Translate(0.124f, 0.97f, 0f);

        //fps min
        GameObject goMinFPS = new GameObject("fps_min");
        m_textMinFPS = goMinFPS.AddComponent("GUIText") as GUIText;
        m_textMinFPS.transform.Translate(0.285f, 0.97f, 0f);
    }

    void Update()
    {
        if (m_bCalculateFPS == false)
            return;

        m_fFPS_timeleft -= Time.deltaTime;
        // Adds this frame's rate scaled by time scale; e.g. 30 frames at deltaTime 1/60 with
        // timeScale 1 sum to 1800, which later divides by 30 to give 60.
        m_fFPS_accum += Time.timeScale / Time.deltaTime;
        ++m_iFPS_frames;

        // Interval ended - update GUI text and start new interval
        if (m_fFPS_timeleft <= 0.0)
        {
            //get last five items in array
            float fLast5Avg=0;

            // Shifts indices 1 to 4 down one slot, dropping the oldest, and sums the four kept
            // values; the new interval's average is then stored at index 4.
            for (int i = 0; i < 4; i++)
            {
                m_aLastFPS[i] = m_aLastFPS[i + 1];
                fLast5Avg += m_aLastFPS[i];
            }

            m_aLastFPS[4] = m_fFPS_accum / m_iFPS_frames;
            fLast5Avg+=m_aLastFPS[4];


            // Nothing is shown for the first 50 frames; e.g. slots 58, 60, 62, 59 and 61 give 300
            // / 5 = 60, shown as "FPS: 60".
            if (Time.frameCount > 50)
            {
                m_fFPS = fLast5Avg/5;
                if (m_textFPS)
                {
                    m_textFPS.text = "FPS: " + (int)m_fFPS;
                }

                //find max fps
                if (m_fFPS > m_fMaxFPS)
                {
                    m_fMaxFPS = m_fFPS;
                    m_strMaxFPS = "Max FPS: " + (int)(m_fMaxFPS);

                    if (m_textMaxFPS)
                    {
                        m_textMaxFPS.text = m_strMaxFPS;
                    }
                }

                //find min fps, rising over 120 frames to prevent loading wait time skewing the results
                if (m_fFPS < m_fMinFPS && (Time.frameCount > 120))
                {
                    // Only updated after 120 frames, so slow startup frames do not set the
                    // minimum.
                    m_fMinFPS = m_fFPS;
                    m_strMinFPS = "Min FPS: " + (int)(m_fMinFPS);
                    if (m_textMinFPS)
                    {
                        m_textMinFPS.text = m_strMinFPS;
                    }
                }
            }

            // Resets the accumulators for the next interval, whether or not anything was shown.
            m_fFPS_timeleft = m_fFPS_updateInterval;
            m_fFPS_accum = 0f;
            m_iFPS_frames = 0;
        }
    }
    #endregion

    /// <summary>
    /// Hides the texts without destroying their game objects; Update stops because the flag is now
    /// false.
    /// </summary>
    public void DisableFPS()
    {
        if (m_bCalculateFPS)
        {
            if (m_bCalculateFPS)
            {
                m_bCalculateFPS = false;
            }

            //disable the gui text game objects too
            if (m_textFPS)
            {
                m_textFPS.enabled = false;
            }

            if (m_textMaxFPS)
            {
                m_textMaxFPS.enabled = false;
            }

            if (m_textMinFPS)
            {
                m_textMinFPS.enabled = false;
            }
        }
    }
}
