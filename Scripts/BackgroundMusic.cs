/*
 * Plays a looping background track from Resources through the required AudioSource, at a music
 * volume read lazily from PlayerPrefs. GetAudioSource fetches the AudioSource on first use and
 * loads the default track. Until that source exists, or while volume is not positive, SetBgMusic
 * only stores the filename. The MusicVolume setter later loads the stored track once volume rises
 * above zero.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour
{
	bool m_bMusicPlaying;
	string m_sBgMusic;
	public string m_sDefaultBgMusic = "outdoors_bgm";
	public float m_fMusicVolume;
	AudioSource m_audioSource;
	
	void Awake()
	{
		// The value -1 marks the volume as unread, so the MusicVolume getter loads it from
		// PlayerPrefs (default 0.5) on first access.
		m_fMusicVolume = -1f;
	}

	// Set background music
	public bool SetBgMusic(string filename)
	{
		bool bResult = false;
		
		if (m_audioSource && MusicVolume > 0f)
		{
			AudioClip clip;
			clip = (AudioClip)Resources.Load(filename);
			if (clip)
			{
				m_audioSource.clip = clip;
				bResult = true;
				m_audioSource.loop = true;
			}
		}
		else
		{
			m_sBgMusic = filename;
		}
		
		return bResult;
	}

	public AudioSource GetAudioSource()
	{
		if (!m_audioSource)
		{
			m_audioSource = gameObject.GetComponent<AudioSource>();
			SetBgMusic(m_sDefaultBgMusic);
			m_audioSource.volume = m_fMusicVolume;
		}
		return m_audioSource;
	}

	public void StartMusic()
	{
		if (!IsMusicPlaying() && AudioListener.volume > 0f)
		{
			GetAudioSource().Play();
			m_bMusicPlaying = true;
		}
	}

	public void StopMusic()
	{
		if (IsMusicPlaying())
		{
			GetAudioSource().Stop();
			m_bMusicPlaying = false;
		}
	}

	public bool IsMusicPlaying()
	{
		return m_bMusicPlaying;
	}

	public float MusicVolume
	{
		get
		{
			if (m_fMusicVolume == -1f)
			{
				MusicVolume = PlayerPrefs.GetFloat ("option.volume.music", 0.5f);
			}
			return m_fMusicVolume;
		}
		set
		{
			m_fMusicVolume = value;
			if (m_audioSource)
			{
				m_audioSource.volume = m_fMusicVolume;
				// Load the stored track once the music is audible again.
				if (m_fMusicVolume > 0f && !m_audioSource.clip && m_sBgMusic != null && SetBgMusic(m_sBgMusic) && m_bMusicPlaying)
				{
					m_audioSource.Play();
				}
			}
		}
	}
}
