// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, Microphone), written for this build: no sound is made.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Linear = 1 }

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int samples { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		internal float[] m_Data;
		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null) return false;
			Array.Clear(data, 0, data.Length);
			if (m_Data == null) return false;
			for (int i = 0; i < data.Length && i < m_Data.Length; i++) data[i] = m_Data[(offsetSamples + i) % m_Data.Length];
			return true;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Play(ulong delay) { }
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public static class Microphone
	{
		static AudioClip s_Clip;
		static float s_fStart;
		static int s_iHeard;
		// A microphone is there only while a test lays the sound it hears (EngineHost.MicrophoneSound).
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (EngineHost.MicrophoneSound == null) return null;
			s_Clip = new AudioClip { samples = lengthSec * frequency, frequency = frequency, length = lengthSec, m_Data = new float[lengthSec * frequency] };
			s_fStart = Time.time;
			s_iHeard = 0;
			return s_Clip;
		}
		public static void End(string deviceName) { s_Clip = null; }
		public static bool IsRecording(string deviceName) { return s_Clip != null; }
		// The looping clip is written as game time passes; past the end of the sound it hears silence.
		public static int GetPosition(string deviceName)
		{
			if (s_Clip == null) return 0;
			float[] sound = EngineHost.MicrophoneSound ?? new float[0];
			for (int iNow = (int)((Time.time - s_fStart) * s_Clip.frequency); s_iHeard < iNow; s_iHeard++)
				s_Clip.m_Data[s_iHeard % s_Clip.samples] = s_iHeard < sound.Length ? sound[s_iHeard] : 0f;
			return s_iHeard % s_Clip.samples;
		}
	}
}
