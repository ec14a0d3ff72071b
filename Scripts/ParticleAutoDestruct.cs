/*
 * Destroys its game object once the particle system and all its children have finished. The only
 * thing that holds it back is an attached audio source still playing a non-looping sound.
 */
using UnityEngine;


    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleAutoDestruct : MonoBehaviour
    {
        private const bool PAD_INCLUDE_CHILDREN = true;

        private AudioSource m_audioSource;

        void Update()
        {
            if (!particleSystem.IsAlive(PAD_INCLUDE_CHILDREN))
            {
                // Auto destruct particles if finished
                // and sound is looping or done
                if (m_audioSource == null)
                {
                    // Looked up only after the particles die, and retried each frame while none is
                    // found.
                    m_audioSource = GetComponent<AudioSource>();
                }

                if (m_audioSource == null
                    || m_audioSource.loop == true
                    || m_audioSource.isPlaying == false)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
