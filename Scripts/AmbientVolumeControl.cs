/*
 * Ties an AudioSource to SoundManager.Instance.AmbientVolume: Start sets the volume and plays
 * once, and Update copies the value again whenever it changes.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AmbientVolumeControl : MonoBehaviour
{
    private AudioSource m_audioSource;

// Use this for initialization
	void Start()
	{
		m_audioSource = GetComponent<AudioSource>();
		// Without a SoundManager at this point, Play is skipped and nothing later starts it.
		if (m_audioSource != null && SoundManager.Instance != null)
		{
			m_audioSource.volume = SoundManager.Instance.AmbientVolume;
			m_audioSource.Play();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_audioSource != null && SoundManager.Instance != null)
		{
			if (m_audioSource.volume != SoundManager.Instance.AmbientVolume)
			{
				m_audioSource.volume = SoundManager.Instance.AmbientVolume;
			}
		}
	}
}
