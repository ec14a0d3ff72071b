/*
 * Loads prefabs from Resources and hands out instances through static calls on one scene-wide
 * instance. Plain resources are loaded once, cached by path and freshly instantiated on every
 * request. Pooled and sound prefabs keep a free list and an active list per path: a request takes
 * the front of the free list, creating one more instance when it is empty, and moves it to the
 * active list. Coroutines wait for particles or audio to finish and then move the object back, and
 * ReturnToPool does the same on demand. Awake must run before any registration, since it sets the
 * instance and creates the maps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ResourceManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; several static entry points return false or null
	/// while it is null.
	/// </summary>
	private static ResourceManager m_instance = null;
	
	/// <summary>
	/// Idle pooled instances are parented here, and Despawn re-parents returned objects back under
	/// it.
	/// </summary>
	private static Transform m_transform = null;
	
	/// <summary>
	/// When set, a missed sound request and each first load in InstantiateResource append a line to
	/// a log file on disk.
	/// </summary>
	public bool m_loggingEnabled = false;
	
	private Dictionary<string, Resource> m_resources = null;
	
	/// <summary>
	/// Keyed by the registration path; RequestPooledResource looks here first and falls back to the
	/// sound map.
	/// </summary>
	private Dictionary<string, PooledResource> m_pooledResources = null;
	
	private Dictionary<string, SoundResource> m_soundResources = null;
	
	/// <summary>
	/// Each instance it creates sits in exactly one of freeList (inactive, under the manager) or
	/// activeList. poolSize counts instances created so far and is never decreased; it numbers
	/// their names.
	/// </summary>
	protected class SoundResource
	{
		public GameObject Prefab = null;
		
		public int poolSize = 0;
	
		public List<GameObject> freeList = null;
		public List<GameObject> activeList = null;
	}
	
	protected class PooledResource
	{
		public GameObject Prefab = null;
		
		public int poolSize = 0;
	
		/// <summary>
		/// Read from the prefab's root object at registration and used to decide whether a request
		/// starts the completion watcher.
		/// </summary>
		public bool hasAudio = false;
		public bool hasParticleSystem = false;

		public List<GameObject> freeList = null;
		public List<GameObject> activeList = null;
	}
	
	protected class Resource
	{
		public GameObject Prefab = null;

		public float LastUsed = 0f;
	}

	
	/// <summary>
	/// If two managers wake, the later one replaces the static instance and its transform.
	/// </summary>
	void Awake()
	{
		m_instance = this;
		
		m_transform = transform;
		
		m_resources = new Dictionary<string, Resource>();
		m_pooledResources = new Dictionary<string, PooledResource>();
		m_soundResources = new Dictionary<string, SoundResource>();
	}
	

	void Start()
	{
	}

	void OnDestroy()
	{
		m_instance = null;
	
		// Objects that are still waiting in a coroutine are never moved back to a free list once
		// it stops.
		StopAllCoroutines();
		
		m_pooledResources = null;
		m_soundResources = null;
	}
	
	/// <summary>
	/// Creates one inactive instance under the manager and adds it to the free list; returns null
	/// if instantiation fails.
	/// </summary>
	GameObject AddSoundInstance(SoundResource resource)
	{
		GameObject go = Instantiate(resource.Prefab) as GameObject;
		if (!go)
		{
			return null;
		}
			
		SoundEffect effect = go.GetComponent<SoundEffect>();
		if (effect)
		{
			effect.SkipStart();
		}

		go.SetActive(false);
		go.transform.parent = m_transform;
		resource.poolSize += 1;
		// For example, the third clone of a prefab named Boom becomes Sound_Boom(Clone)003, since
		// "#000" pads to three digits.
		go.name = "Sound_" + go.name + resource.poolSize.ToString("#000");
		
		// Registers the instance's own transform so OnParentDestroy can move it back under the
		// manager.
		ResourceUnparentOnDestroy unparent = go.gameObject.AddComponent<ResourceUnparentOnDestroy>();
		if (unparent)
		{
			unparent.RegisterTransform(go.transform);
		}
		
		resource.freeList.Add(go);
		return go;
	}
	
	/// <summary>
	/// Returns false without a manager, for a null, empty or "none" path, for a path already
	/// registered, or when loading fails. A later call for the same path does not grow the pool.
	/// </summary>
	public static bool RegisterSound(string sPath, int iCount = 1)
	{
		if (m_instance == null)
		{
			return false;
		}
		
		if (sPath == null || sPath == string.Empty || sPath == "none")
		{
			return false;
		}
		
		if (m_instance.m_soundResources.ContainsKey(sPath))
		{
			return false;
		}

		SoundResource resource = new SoundResource();
		resource.Prefab = Resources.Load(sPath) as GameObject;
		if (resource.Prefab == null)
		{
			return false;
		}
		resource.poolSize = 0;
		resource.freeList = new List<GameObject>();
		resource.activeList = new List<GameObject>();
		
		// Stored before prewarming, so the pool exists even if every instantiation fails.
		m_instance.m_soundResources[sPath] = resource;
		
		// Runs iCount times: 3 creates three instances, while 0 or less creates none and the pool
		// grows on first request.
		while (iCount-- > 0)
		{
			m_instance.AddSoundInstance(resource);
		}

		return true;
	}
	
	/// <summary>
	/// Asks the SoundManager to load every clip named by each sound prefab without playing it. It
	/// skips everything if no SoundManager exists or effects volume is zero, and skips any pool
	/// whose instances are all active.
	/// </summary>
	public static void PreloadRegistedAudioclips()
	{
		if (m_instance == null || m_instance.m_soundResources == null)
		{	// give up if there isn't a resource manager
			return;
		}
		
		SoundManager soundManager = FindObjectOfType(typeof(SoundManager)) as SoundManager;
		if (soundManager == null)
		{	// give up if there isn't a SoundManager
			return;
		}
		
		if (soundManager.FxVolume <= 0f)
		{	// no need to preload sounds if they are muted
			return;
		}
		
		Dictionary<string, SoundResource>.Enumerator enumerator = m_instance.m_soundResources.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SoundResource resource = enumerator.Current.Value;
			if (resource.freeList.Count > 0)
			{
				SoundEffect effect = resource.freeList[0].GetComponent<SoundEffect>();	// all items in the free list are the same prefab, just get the first one
				if (effect)
				{
					int count = effect.m_soundFileNames.Length;
					for (int j = 0; j < count; ++j)
					{
						soundManager.LoadSound(effect.m_soundFileNames[j], true, false);	// just preload clip, don't play it
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike RequestPooledResource, this reads the instance field without a null check.
	/// </summary>
	public static GameObject RequestSoundResource(string sPath, Vector3 vPosition, bool bSetRotation=true, bool bAttachToTransform = false, Transform tAttachTransform = null)
	{
		SoundResource resource;
		if (!m_instance.m_soundResources.TryGetValue(sPath, out resource))
		{
			if (m_instance.m_loggingEnabled)
			{
				System.IO.File.AppendAllText(@"c:\depot_unity\pooled.log", "RequestPooledResource: " + sPath + "\n");
			}
			
			return null;
		}

		GameObject gameobj = null;
		
		Vector3 vPos = vPosition;
		
		if (resource.freeList.Count == 0)
		{
			if (m_instance.AddSoundInstance(resource) == null)	// try to make another sound effect
			{
				return null;
			}
		}
			
		// Returned objects are appended at the back, so the instance idle the longest is reused
		// first.
		gameobj = resource.freeList[0];
		resource.freeList.RemoveAt(0);
		if (gameobj == null)
		{
			return null;
		}

		gameobj.transform.position = vPos;
		
		if (bSetRotation)
		{
			// LookRotation(Vector3.up) points the object's forward axis at world up.
			gameobj.transform.rotation = Quaternion.LookRotation(Vector3.up);
		}

		// Parenting happens only when both the flag and a transform are given; setting parent
		// keeps the world position just assigned.
		if (tAttachTransform && bAttachToTransform)
		{	// this is not my parent, attach me to my parent
			gameobj.transform.parent = tAttachTransform;
		}
		
		gameobj.SetActive(true);
		resource.activeList.Add(gameobj);
		
		SoundEffect effect = gameobj.GetComponent<SoundEffect>();
		if (effect == null)
		{
			Debug.Log("RequestSoundResource: " + sPath + " doesn't have a SoundEffect!");
		
			Destroy(gameobj);
			return null;
		}
		
		m_instance.StartCoroutine(m_instance.WaitForSoundComplete(gameobj, effect, resource));
		
		return gameobj;
	}
	
	/// <summary>
	/// Returns the instance to its pool once its audio stops.
	/// </summary>
	IEnumerator WaitForSoundComplete(GameObject go, SoundEffect effect, SoundResource resource)
	{
		string name = go.name;
		effect.Reset();	// restart it in case it was already on
		AudioSource audioSource = effect.GetAudioSource();
		
		// The quarter-second wait comes before isPlaying is first polled. A looping source leaves
		// the loop at once, so it is stopped and returned after 0.25 s.
		yield return new WaitForSeconds(0.25f);

		// spin until no sound or looping
		while (audioSource != null && audioSource.loop == false && audioSource.isPlaying == true)
		{
			yield return null;
		}
		
		// If the AudioSource was destroyed, the object is not despawned and stays in the active
		// list.
		if (audioSource)
		{
			audioSource.Stop();
			audioSource.clip = null;

			Despawn(go, resource);
		}
		else
		{
			Debug.Log("WaitForSoundComplete: Lost AudioSource " + name);
		}
	}
	
	/// <summary>
	/// The Remove guard makes a second return harmless: if ReturnToPool already moved the object,
	/// the watcher's later call finds it missing and the free list gets no duplicate.
	/// </summary>
	void Despawn(GameObject gameobj, SoundResource resource)
	{
		if (gameobj == null)
		{
			return;
		}

		if (!resource.activeList.Remove(gameobj))
		{
			return;
		}

		// Undoes any attachment made at request time.
		gameobj.transform.parent = m_transform;

		resource.freeList.Add(gameobj);
		
		gameobj.SetActive(false);
	}
	
	void Despawn(GameObject gameobj, PooledResource resource)
	{
		if (gameobj == null)
		{
			return;
		}

		if (!resource.activeList.Remove(gameobj))
		{
			return;
		}

		gameobj.transform.parent = m_transform;

		resource.freeList.Add(gameobj);
		
		gameobj.SetActive(false);
	}
	
	/// <summary>
	/// Scans every pool's active list, so the cost grows with the number of pools and active
	/// objects.
	/// </summary>
	PooledResource FindPoolInstance(GameObject gameobj)
	{
		Dictionary<string, PooledResource>.Enumerator enumerator = m_pooledResources.GetEnumerator();
		while(enumerator.MoveNext())
		{
			PooledResource resource = enumerator.Current.Value;
			if (resource.activeList.Contains(gameobj))
			{
				return resource;
			}
		}
		
		return null;
	}
	
	SoundResource FindSoundInstance(GameObject gameobj)
	{
		Dictionary<string, SoundResource>.Enumerator enumerator = m_soundResources.GetEnumerator();
		while(enumerator.MoveNext())
		{
			SoundResource resource = enumerator.Current.Value;
			if (resource.activeList.Contains(gameobj))
			{
				return resource;
			}
		}
		
		return null;
	}


	/// <summary>
	/// Pooled pools are checked before sound pools. An object found in neither is destroyed and
	/// false is returned.
	/// </summary>
	public static bool ReturnToPool(GameObject gameobj)
	{
		if (m_instance == null)
		{
			return false;
		}
		
		PooledResource resource = m_instance.FindPoolInstance(gameobj);
		if (resource == null)
		{
			SoundResource resource2 = m_instance.FindSoundInstance(gameobj);
			if (resource2 == null)
			{
				Destroy(gameobj);
				return false;
			}

			m_instance.Despawn(gameobj, resource2);
			return true;
		}

		m_instance.Despawn(gameobj, resource);
		return true;
	}
	
	/// <summary>
	/// If the object was returned during the wait, Despawn's active-list check turns this into a
	/// no-op.
	/// </summary>
	IEnumerator DespawnDelayed(GameObject gameobj, PooledResource resource, float seconds)
	{
		yield return new WaitForSeconds(seconds);

		Despawn(gameobj, resource);
	}
	

	IEnumerator DespawnDelayed(GameObject gameobj, SoundResource resource, float seconds)
	{
		yield return new WaitForSeconds(seconds);

		Despawn(gameobj, resource);
	}


	/// <summary>
	/// The owning pool is found now, not when the delay ends. An object belonging to no pool is
	/// destroyed after the same delay.
	/// </summary>
	public static bool ReturnToPoolDelayed(GameObject gameobj, float seconds)
	{
		PooledResource resource = m_instance.FindPoolInstance(gameobj);
		if (resource == null)
		{
			SoundResource resource2 = m_instance.FindSoundInstance(gameobj);
			if (resource2 == null)
			{
				Destroy(gameobj, seconds);
				return false;
			}
			
			m_instance.StartCoroutine(m_instance.DespawnDelayed(gameobj, resource2, seconds));
			return true;
		}
		
		m_instance.StartCoroutine(m_instance.DespawnDelayed(gameobj, resource, seconds));
		return true;
	}
	
	/// <summary>
	/// Strips auto-destruct components from the clone and its children so the effect stays alive
	/// for reuse. For example, the 12th clone of Spark is named Spark(Clone)012.
	/// </summary>
	GameObject AddPoolInstance(PooledResource resource)
	{
		GameObject go = Instantiate(resource.Prefab) as GameObject;
		if (!go)
		{
			return null;
		}
			
		// strip off the shuriken auto destruct script
		CFX_AutoDestructShuriken[] shurikens = go.GetComponentsInChildren<CFX_AutoDestructShuriken>();
		foreach (CFX_AutoDestructShuriken shuriken in shurikens)
		{
			Destroy(shuriken);
		}

		// strip off the legacy auto destruct script
		ParticleAutoDestruct[] legacyAutoDestructs = go.GetComponentsInChildren<ParticleAutoDestruct>();
		foreach (ParticleAutoDestruct legacyAutoDestruct in legacyAutoDestructs)
		{
			Destroy(legacyAutoDestruct);
		}

		go.SetActive(false);
		go.transform.parent = m_transform;
		
		resource.poolSize += 1;
		go.name += resource.poolSize.ToString("#000");

		ResourceUnparentOnDestroy unparent = go.gameObject.AddComponent<ResourceUnparentOnDestroy>();
		if (unparent)
		{
			unparent.RegisterTransform(go.transform);
		}
		
		resource.freeList.Add(go);
		
		return go;
	}
	
	/// <summary>
	/// An explicit prefab takes precedence over loading; the path is still the pool's key. The same
	/// failure cases as RegisterSound apply.
	/// </summary>
	public static bool RegisterPool(GameObject prefab, string sPath, int iCount = 1)
	{
		if (m_instance == null)
		{
			return false;
		}
		
		if (sPath == null || sPath == string.Empty || sPath == "none")
		{
			return false;
		}
		
		if (m_instance.m_pooledResources.ContainsKey(sPath))
		{
			return false;
		}

		PooledResource resource = new PooledResource();
		if (prefab == null)
		{
			resource.Prefab = Resources.Load(sPath) as GameObject;
		}
		else
		{
			resource.Prefab = prefab;
		}
		
		if (resource.Prefab == null)
		{
			return false;
		}
		resource.poolSize = 0;
		resource.freeList = new List<GameObject>();
		resource.activeList = new List<GameObject>();
		
		m_instance.m_pooledResources[sPath] = resource;
		
		// Only the root object is checked, so a particle system on a child leaves
		// hasParticleSystem false and starts no watcher.
		AudioSource audio = resource.Prefab.GetComponent<AudioSource>();
		resource.hasAudio = (audio != null);

		ParticleSystem particles = resource.Prefab.GetComponent<ParticleSystem>();
		resource.hasParticleSystem = (particles != null);
		
		while (iCount-- > 0)
		{
			m_instance.AddPoolInstance(resource);
		}

		return true;
	}
	
	public static bool RegisterPool(string sPath, int iCount = 1)
	{
		return RegisterPool(null, sPath, iCount);
	}
	
	public static bool IsPooled(string sPath)
	{
		return m_instance.m_pooledResources.ContainsKey(sPath);
	}

	/// <summary>
	/// Paths not registered as pools are passed on to RequestSoundResource.
	/// </summary>
	public static GameObject RequestPooledResource(string sPath, Vector3 vPosition, bool bSetRotation=true, bool bAttachToTransform = false, Transform tAttachTransform = null)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		PooledResource resource;
		if (!m_instance.m_pooledResources.TryGetValue(sPath, out resource))
		{
			return RequestSoundResource(sPath, vPosition, bSetRotation, bAttachToTransform, tAttachTransform);
		}

		GameObject gameobj = null;
		
		Vector3 vPos = vPosition;
		
		if (resource.freeList.Count == 0)
		{
			if (m_instance.AddPoolInstance(resource) == null)	// try to make another pooled effect
			{
				return null;
			}
		}
			
		gameobj = resource.freeList[0];
		resource.freeList.RemoveAt(0);
		if (gameobj == null)
		{
			return null;
		}

		gameobj.transform.position = vPos;
		
		if (bSetRotation)
		{
			gameobj.transform.rotation = Quaternion.LookRotation(Vector3.up);
		}

		if (tAttachTransform && bAttachToTransform)
		{	// this is not my parent, attach me to my parent
			gameobj.transform.parent = tAttachTransform;
		}
		
		gameobj.SetActive(true);
		resource.activeList.Add(gameobj);
		
		// Without a root particle system no watcher runs, and the object stays active until
		// ReturnToPool is called.
		if (resource.hasParticleSystem)
		{
			ParticleSystem emitter = gameobj.GetComponent<ParticleSystem>();
			if (emitter == null)
			{
				Debug.Log("RequestPooledResource: " + sPath + " is not a particle system!");
			
				Destroy(gameobj);
				return null;
			}
			
			m_instance.StartCoroutine(m_instance.WaitForParticlesComplete(emitter, resource));
		}

		return gameobj;
	}
	
	/// <summary>
	/// Waits out the emitter's start delay plus 0.25 s, polls each frame until all particles,
	/// including children, are dead, then waits for any audio to stop before returning the object.
	/// </summary>
	IEnumerator WaitForParticlesComplete(ParticleSystem emitter, PooledResource resource)
	{
		string name = emitter.gameObject.name;
		
		yield return new WaitForSeconds(emitter.startDelay + 0.25f);

		if (emitter == null)
		{
			Debug.Log(name + ": Lost the emitter???, Frame: " + Time.frameCount.ToString());
			yield break;
		}

		float safetimer = 0f;
		bool timedout = false;
		
		GameObject go = emitter.gameObject;
		AudioSource audioSource = null;
		if (resource.hasAudio)
		{
			audioSource = emitter.gameObject.GetComponent<AudioSource>();
		}

		// After 4.1 s of polling a warning is logged once in debug builds, but the wait continues
		// until the particles die.
		while (emitter.IsAlive(true) == true)
		{
			// A deactivated object is cleared and left in the active list, so it comes back only
			// through ReturnToPool.
			if (!go.activeInHierarchy)
			{	// somebody disabled this thing, go the heck away
				emitter.Clear(true);
				yield break;
			}
			
			safetimer += Time.deltaTime;
			if (!timedout && safetimer > 4.1f)
			{
				if(Debug.isDebugBuild)
				{
					Debug.LogWarning(go.name + ": Timed out while listening for all particles to die.");
				}	
				timedout = true;
			}

			yield return null;

			if (emitter == null)
			{
				Debug.Log(name + ": Lost the emitter???, Frame: " + Time.frameCount.ToString());
				yield break;
			}
		}
		
		// if there is no AudioSource, then we can just return now
		// if there is an audioSource, we want to spin until it is complete before
		// returning to our pool
		if (audioSource == null)
		{
			Despawn(go, resource);
			
			yield break;
		}
			
		// spin until no sound or looping
		while (audioSource != null && audioSource.loop == false && audioSource.isPlaying == true)
		{
			yield return null;
		}

		Despawn(go, resource);
	}

	
	/// <summary>
	/// Returns an unpooled instance that the caller owns, or null without a manager or when loading
	/// fails.
	/// </summary>
	public static GameObject RequestResource(string sPath)
	{
		if (m_instance != null)
		{
			return m_instance.InstantiateResource(sPath);
		}

		return null;
	}

	GameObject InstantiateResource(string sPath)
	{
		Resource resource;
		// A failed load is not cached, so the same path is loaded again on the next call.
		if (m_resources.ContainsKey(sPath))
		{
			resource = m_resources[sPath];
		}
		else
		{
			resource = new Resource();
			
			resource.Prefab = Resources.Load(sPath) as GameObject;
			if (m_instance.m_loggingEnabled)
			{
				System.IO.File.AppendAllText(@"c:\depot_unity\playeffect.log", "InstantiateResource: " + sPath + "\n");
			}

			if (resource.Prefab == null)
			{
				return null;
			}

			m_resources[sPath] = resource;
		}

		// The timestamp is refreshed on every request, cached or not.
		resource.LastUsed = Time.time;
		
		Object o = Instantiate(resource.Prefab);

		return o as GameObject;
	}
	
	/// <summary>
	/// Used by ResourceUnparentOnDestroy to reattach instances under the manager.
	/// </summary>
	public static Transform GetTransform()
	{
		return m_transform;
	}
	
	public static bool HasManager()
	{
		return (m_instance != null);
	}
}
