/*
 * Plays one clip picked at random from m_soundFileNames, using SoundManager's effects volume and
 * the configured distance and rolloff. Start calls Reset unless SkipStart ran first, which leaves
 * playback to an explicit Reset call. With m_bDestroyOnDone set, the object is destroyed at once
 * when effects volume is zero or the clip fails to load. Otherwise it is destroyed after the clip
 * ends.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffect : MonoBehaviour
{
	AudioSource m_audioSource;
	public float m_fMinDistance = 10f;
	public float m_fMaxDistance = 20f;
	public AudioRolloffMode m_rolloffMode = AudioRolloffMode.Linear;
	public float m_fDelay;
	public bool m_bDestroyOnDone;
	public string[] m_soundFileNames;
	bool bAutoStart = true;

	// Use this for initialization
	void Start()
	{
		if(bAutoStart)
		{
			Reset();
		}
	}

	public void SkipStart()
	{
		bAutoStart = false;
	}
	
	public void Reset()
	{
		string sSoundEffect = SelectSoundEffect();

		if (sSoundEffect == null || sSoundEffect == string.Empty || SoundManager.Instance == null)
		{
			return;
		}

		if (SoundManager.Instance.FxVolume <= 0f)
		{
			if (m_bDestroyOnDone)
			{
				Destroy(gameObject);
			}
			return;
		}
		
		AudioClip audioClip = SoundManager.Instance.LoadSound (sSoundEffect, true, false);
		if (!audioClip)
		{
			Debug.LogWarning ("SoundEffect::Reset unable to load " + sSoundEffect + " for prefab " + name);
			if (m_bDestroyOnDone)
			{
				Destroy(gameObject);
			}
			return;
		}

		if (GetAudioSource())
		{
			GetAudioSource().clip = audioClip;
			GetAudioSource().volume = SoundManager.Instance.FxVolume;
			GetAudioSource().minDistance = m_fMinDistance;
			GetAudioSource().maxDistance = m_fMaxDistance;
			GetAudioSource().rolloffMode = m_rolloffMode;
			// Play's delay argument counts samples at 44100 Hz, so an m_fDelay of 0.5 s becomes
			// 22050 samples.
			ulong del = (ulong)(m_fDelay * 44100f);
			GetAudioSource ().Play(del);
			
			if (m_bDestroyOnDone)
			{
				// The delay and a 0.1 s margin let the clip finish before the object is destroyed.
				Destroy(gameObject, m_fDelay + audioClip.length + 0.1f);
			}
		}
		else
		{
			Debug.LogWarning ("SoundEffect::Reset unable to get audio source " + name);
		}
	}

	public float SoundLength()
	{
		if (GetAudioSource() && GetAudioSource().clip)
		{
			return GetAudioSource().clip.length;
		}
		else
		{
			return 0f;
		}
	}

	public string SelectSoundEffect()
	{
		// An empty array yields string.Empty, which Reset treats as nothing to play.
		if (m_soundFileNames.Length < 1)
		{
			Debug.LogWarning (" SoundEffect::SelectSoundEffect No sound file names assigned to " + gameObject.name);
			return string.Empty;
		}
		// Random.Range with int arguments excludes the upper bound, so each index from 0 to
		// Length-1 can be chosen.
		return m_soundFileNames[Random.Range(0, m_soundFileNames.Length)];
	}

	public AudioSource GetAudioSource()
	{
		if (m_audioSource == null)
		{
			m_audioSource = gameObject.GetComponent<AudioSource>();
		}
		return m_audioSource;
	}
}
