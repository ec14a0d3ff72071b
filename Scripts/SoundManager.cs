/*
 * A scene singleton that manages the ambient loop, background music, effect volume, an audio
 * listener that follows the player, and a cache of loaded clips. The first instance to Awake
 * becomes Instance and clears it on destroy. Update finishes setup on the first frame that has an
 * instance: it starts the ambient sound and places the listener. After that it moves the listener
 * above the player about every 1.1 seconds. Volumes use -1 to mean not yet read from PlayerPrefs,
 * and setters clamp music and effects volume to at most 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    public float m_fDrawSize = 1.5f;
    public string m_sIconName = "lordavia_logo.jpg";
    public bool m_bShowGizmo = true;

    private void Awake()
    {
        // Later instances do not replace the first, so Instance keeps pointing at the earliest
        // live manager.
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static, so destroying a duplicate leaves
        // Instance intact.
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    public void Update()
    {
        if (!m_bNeedInit)
        {
            // Once setup is done, only the listener is repositioned, and only after the timer
            // passes.
            if (m_bAddAudioListener && m_fListenerUpdateTimer < Time.time)
            {
                CreateAudioListener();
                m_fListenerUpdateTimer = Time.time + LISTENER_POSITION_UPDATE_INTERVAL;
            }
            return;
        }

        // Claims the singleton if the registered one was destroyed before this setup ran.
        if (m_instance == null)
        {
            m_instance = this;
        }
        if (Instance != null)
        {
            StartBgSounds();
            m_bNeedInit = false;
        }
        if (m_bAddAudioListener && m_bNeedListenerPos)
        {
            CreateAudioListener();
            m_bNeedListenerPos = false;
        }

        // The first timed repositioning happens one second after setup.
        m_fListenerUpdateTimer = Time.time + 1f;    
    }

    /// <summary>
    /// A cache entry: the clip, the time it was last requested, and whether a sweep may unload it.
    /// </summary>
    protected class CachedAudioClip
    {
        public AudioClip clip;
        public float LastUsed;
        public bool bUnloadOnSweep;
    }
    
    private const float LISTENER_POSITION_UPDATE_INTERVAL = 1.1f;
    private const float CACHE_SWEEP_FREQUENCY = 1f;
    private const float CACHE_EXPIRED_DELAY = 30f;
    /// <summary>
    /// -1 means the effects volume has not been read from PlayerPrefs yet.
    /// </summary>
    private float m_fFxVolume = -1;

    public string m_sAmbientSound = "ambient/bga_island_main";
    public float m_fAmbientSoundLevel = 1f;
    static private SoundManager m_instance;
    protected bool m_bNeedInit = true;
    private BackgroundMusic m_bgMusic;
    private AudioSource m_ambientPlayer;
    private Dictionary<string, CachedAudioClip> m_audioClipCache = null;
    /// <summary>
    /// -1 means the ambient volume has not been read from PlayerPrefs yet.
    /// </summary>
    private float m_fGlobalAmbient = -1;

    private GameObject m_audioListener = null;
    public bool m_bAddAudioListener = true;
    private float m_fListenerHeight = 9;
    private bool m_bNeedListenerPos = true;
    private float m_fListenerUpdateTimer = 0f;
    private float m_fPreviousDistance = 0f;

    public string m_sPathToSounds = "Sounds/";

    public static SoundManager Instance
    {
        get { return m_instance; }
    }

    public static void StartBgSounds()
    {
        Instance.StartAmbientSound();
    }

    public void StartAmbientSound()
    {
        if (GetAmbientSoundPlayer() != null)
        {
            if (AmbientVolume * m_fAmbientSoundLevel > 0)
            {
                // The ambient clip bypasses the cache, so no sweep can unload it while it plays.
                AudioClip clip = Instance.LoadSound(m_sAmbientSound, false, true);

                if (clip)
                {
                    GetAmbientSoundPlayer().clip = clip;
                    GetAmbientSoundPlayer().volume = AmbientVolume * m_fAmbientSoundLevel;
                    GetAmbientSoundPlayer().loop = true;
                    GetAmbientSoundPlayer().Play();
                }
            }
        }
    }

    // make sure listener is assigned
    protected void CreateAudioListener()
    {
        if (GetAudioListener() != null)
        {
            GameState gs;
            Utils.GetGameState(out gs);
            // The listener is placed m_fListenerHeight units above the player character. With no
            // game state or player it stays where it is.
            if (gs != null && gs.PlayerChar != null)
            {
                Vector3 v3ListenerPos = gs.PlayerChar.transform.position;              
                v3ListenerPos.y += m_fListenerHeight;
                GetAudioListener().transform.position = v3ListenerPos;                
            }
        }
    }

    public GameObject GetAudioListener()
    {
        // On creation, an AudioListener on the main camera is destroyed so that only this listener
        // remains. The new listener is parented to the camera with no local rotation.
        if (m_audioListener == null)
        {
            // make sure there isn't already an audio listener somewhere - if so delete it
            AudioListener oListen = Camera.main.GetComponent<AudioListener>();
            if (oListen)
            {
                Object.Destroy(oListen);
                oListen = null;
            }

            if (oListen == null)
            {
                m_audioListener = new GameObject("Listener");
                m_audioListener.AddComponent<AudioListener>();
                m_audioListener.transform.parent = Camera.main.transform;
                m_audioListener.transform.localRotation = Quaternion.identity;
            }
        }

        return m_audioListener;
    }

    public AudioClip LoadSound(string sFilename, bool bUnload = true, bool bDontCache = false)
    {
        if (m_audioClipCache == null)
        {
            m_audioClipCache = new Dictionary<string, CachedAudioClip>();
        }

        // A cache hit updates LastUsed, which delays the sweep from expiring that clip.
        if (m_audioClipCache.ContainsKey(sFilename) == true)
        {
            m_audioClipCache[sFilename].LastUsed = Time.time;
            return m_audioClipCache[sFilename].clip;
        }
        else
        {
            // Uncached loads go straight to Resources every time and are never swept.
            if (bDontCache == true)
            {
                // We're not caching it so there's no sense in assigning it to the local variable.
                return Resources.Load(m_sPathToSounds + sFilename) as AudioClip;
            }

            CachedAudioClip item = new CachedAudioClip();
            item.bUnloadOnSweep = bUnload;
            item.LastUsed = Time.time;
            item.clip = Resources.Load(m_sPathToSounds + sFilename) as AudioClip;

            // A clip that fails to load is not cached, so a later call tries Resources again.
            if (item.clip == null)
            {
                return null;
            }

            m_audioClipCache[sFilename] = item;
            return m_audioClipCache[sFilename].clip;
        }       
    }

    private IEnumerator SweepForUnusedAudioClips()
    {
        // Each pass unloads at most one expired entry whose bUnloadOnSweep is set, then waits
        // CACHE_SWEEP_FREQUENCY. The loop ends if the cache is set to null.
        while(m_audioClipCache != null)
        {
            // An entry unused for more than 30 seconds counts as expired.
            var expiredTime = Time.time - CACHE_EXPIRED_DELAY;
            var enumerator = m_audioClipCache.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.LastUsed < expiredTime)
                {
                    if (enumerator.Current.Value.bUnloadOnSweep == true)
                    {
                        Resources.UnloadAsset(enumerator.Current.Value.clip);
                        enumerator.Current.Value.clip = null;
                        Debug.Log("SweepForUnusedAudioClips: Removed " + enumerator.Current.Key);
                        m_audioClipCache.Remove(enumerator.Current.Key);
                        // The dictionary was just changed, so the enumerator can no longer be
                        // used. Breaking out leaves the other expired entries for later passes.
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(CACHE_SWEEP_FREQUENCY);
        }
    }

    public float FxVolume
    {
        get
        {
            if (m_fFxVolume == -1)
            {
                // The first read loads the stored value (default 0.5) through the setter, which
                // also pushes it to NGUITools.
                FxVolume = PlayerPrefs.GetFloat("option.volume.effects", 0.5f);
            }
            return m_fFxVolume;
        }
        set
        {
            float v = value;

            // Clamps to 0 to 1, so setting 1.4 stores 1 and setting -0.2 stores 0.
            if (v > 1.0f)
            {
                v = 1.0f;
            }
            else if (v < 0.0f)
            {
                v = 0.0f;
            }

            PlayerPrefs.SetFloat("option.volume.effects", v);

            m_fFxVolume = v;
            NGUITools.soundVolume = v;
        }
    }

    /// <summary>
    /// The ambient AudioSource is created on demand on this GameObject.
    /// </summary>
    private AudioSource GetAmbientSoundPlayer()
    {
        if (!m_ambientPlayer)
        {
            m_ambientPlayer = gameObject.AddComponent<AudioSource>();
        }

        return m_ambientPlayer;
    }

    ///////////////////////////////////////////////////////////
    // BACKGROUND MUSIC
    ///////////////////////////////////////////////////////////
    public void StartBgMusic()
    {
        // Sends the player's own volume through the setter, which clamps it and may start the
        // music itself.
        MusicVolume = GetMusicPlayer().MusicVolume;

        if (MusicVolume > 0)
        {
            GetMusicPlayer().StartMusic();
        }
    }

    private BackgroundMusic GetMusicPlayer()
    {
        // Reuses any BackgroundMusic in the scene, and creates a GameObject with one only when
        // none is found.
        if (!m_bgMusic)
        {
            m_bgMusic = (BackgroundMusic)FindObjectOfType(typeof(BackgroundMusic));
        }

        if (m_bgMusic == null)
        {
            // create one >:)
            GameObject gameObj = new GameObject("Background Music");
            gameObj.AddComponent<BackgroundMusic>();
            m_bgMusic = gameObj.GetComponent<BackgroundMusic>();
        }

        return m_bgMusic;
    }

    public float MusicVolume
    {
        get
        {
            return GetMusicPlayer().MusicVolume;
        }
        set
        {
            float v = value;

            if (v > 1.0f)
            {
                v = 1.0f;
            }

            // Zero or negative volume stops the music and is stored as 0.
            if (v <= 0f)
            {
                GetMusicPlayer().StopMusic();
                v = 0f;
            }
            else
            {
                // Turning the music on while it is silent sets the volume first and raises a
                // global listener volume of 0 to 1 so the music can be heard.
                if (!GetMusicPlayer().IsMusicPlaying())
                {
                    GetMusicPlayer().MusicVolume = v;

                    // make sure the audio isn't off right now...
                    if (AudioListener.volume == 0)
                    {
                        AudioListener.volume = 1f;
                    }

                    GetMusicPlayer().StartMusic();
                }
            }

            GetMusicPlayer().MusicVolume = v;
        }
    }

    public bool HasMusicPlayer()
    {
        return GetMusicPlayer() != null;
    }

    public float AmbientVolume
    {
        get
        {
            // The first read loads the stored value (default 0.5) through the setter.
            if (m_fGlobalAmbient == -1)
            {
                AmbientVolume = PlayerPrefs.GetFloat("option.volume.ambient", 0.5f);
            }
            return m_fGlobalAmbient;
        }
        set
        {
            // Raising the volume from exactly 0 restarts the ambient sound, because
            // StartAmbientSound does not play at zero volume.
            if (m_fGlobalAmbient == 0)
            {
                m_fGlobalAmbient = value;
                StartAmbientSound();
            }
            else
            {
                m_fGlobalAmbient = value;
            }

            // The ambient source volume is the global ambient volume times this scene's
            // m_fAmbientSoundLevel.
            GetAmbientSoundPlayer().volume = AmbientVolume * m_fAmbientSoundLevel;
        }
    }

    // Render a gizmo in the scene view
    void OnDrawGizmos()
    {
        if (!m_bShowGizmo)
        {
            return;
        }
        
        Gizmos.color = Color.blue;
        // Draws a solid blue box 0.8 × 1.8 × 0.8 times m_fDrawSize, inside a red half-transparent
        // wire box 1 × 2 × 1 times m_fDrawSize.
        Gizmos.DrawCube(transform.position, new Vector3(m_fDrawSize * 0.8f, m_fDrawSize * 1.8f, m_fDrawSize * 0.8f));
        
        Gizmos.color = new Color(1,0,0,0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(m_fDrawSize, m_fDrawSize*2.0f, m_fDrawSize));
        
        // The icon is drawn only when an icon name is set.
        if (m_sIconName.Length > 0)
        {
            Gizmos.DrawIcon(transform.position, m_sIconName );
        }
    }
}
