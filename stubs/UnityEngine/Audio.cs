// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, Microphone), written for this build: no sound is made.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int samples { get; internal set; }
		public int channels { get; internal set; } = 1;
		public int frequency { get; internal set; } = 44100;
		public bool isReadyToPlay { get { return true; } }
		internal float[] m_Data;
		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null) return false;
			Array.Clear(data, 0, data.Length);
			if (m_Data == null) return false;
			for (int i = 0; i < data.Length && i < m_Data.Length; i++) data[i] = m_Data[(offsetSamples + i) % m_Data.Length];
			return true;
		}
		public bool SetData(float[] data, int offsetSamples) { return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float panLevel { get; set; } = 1f;
		public float time { get; set; }
		public float priority { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Play(ulong delay) { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { }
		public void Pause() { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public static class Microphone
	{
		static AudioClip s_Clip;
		static float s_fStart;
		static int s_iHeard;
		// A microphone is there only while a test lays the sound it hears (EngineHost.MicrophoneSound).
		public static string[] devices { get { return EngineHost.MicrophoneSound == null ? new string[0] : new[] { "stand-in" }; } }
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
