/*
 * Plays sound effects through a pool of 16 audio sources on one persistent manager, created lazily
 * from a resource prefab. Play finds the SoundPack child for the effect type. It skips the sound
 * when the volume is low, the camera is missing or the emitter is beyond maxDist, then takes a
 * free source or the quietest busy one. Looped sounds are tied to their emitter, and Update moves
 * each such source with it until it stops. Fades run as coroutines on the manager.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
    public GameObject source;
    SoundPack[] soundPack;
    AudioSource[] sources;
    Transform[] followTargets;
	
	public static SoundManager instance = null;
	static bool destroyed = false;
	
	public void OnDestroy()
	{
	}

	public static bool IsDestroyed()
	{
		return destroyed;
	}

	public static void Init()
	{
		if(instance != null)
		{
			return;
		}
		
		if(IsDestroyed())
		{
			Debug.LogError("SoundManager.Init called after destroyed");
			return;
		}

		// The prefab needs a SoundManager component and SoundPack children; DontDestroyOnLoad
		// keeps the pool across scene loads.
		GameObject go = Instantiate(Resources.Load("_PARAMETERS/SoundManager") as GameObject);
		DontDestroyOnLoad(go);
		instance = go.GetComponent<SoundManager>();
		instance.InitLocal();
	}
    
    void InitLocal()
    {
        // Counts direct SoundPack children first to size the array, then fills it in a second
        // pass.
        int sounds = 0;
        foreach(Transform t in transform)
        {        
            if(t.GetComponent<SoundPack>() != null)
            {
                ++sounds;
            }
        }
        if(sounds == 0)
        {
            Debug.LogError("Missing SoundPack  children in SoundManager object");
        }
        soundPack = new SoundPack[sounds];
        
        sounds = 0;
        foreach(Transform t in transform)
        {
            if(t.GetComponent<SoundPack>() != null)
            {
                soundPack[sounds] = t.GetComponent<SoundPack>();
                ++sounds;
            }
        }
        
        followTargets = new Transform[16];
        sources = new AudioSource[16];
        sources[0] = source.GetComponent<AudioSource>();
        
        // Each pool slot gets a fresh copy of source, parented under the manager.
        for(int i = 0; i < 16; ++i)
        {
            GameObject go = Instantiate(instance.source);
            sources[i] = go.GetComponent<AudioSource>();
            go.transform.parent = transform;
        }
    }
    
    static public AudioSource Play(eSoundFX type, GameObject go)
    {
		if(instance == null)
		{
			Init();
		}
        return instance.Play(type, go, false);
    }
    
    static public AudioSource PlayLooped(eSoundFX type, GameObject go)
    {
		if(instance == null)
		{
			Init();
		}
        return instance.Play(type, go, true);
    }

    AudioSource Play(eSoundFX type, GameObject go, bool looped)
    {
        // Below 0.1 sound volume nothing plays and null is returned, as on every other early exit
        // here.
        if(MUI_data.GetFloat(eSlider.SoundVolume) < 0.1f || type == eSoundFX.fxnone)
        {
            return null;
        }

        if(go == null)
        {
            return null;
        }
        
        if(PlaneCamera.t == null)
        {
            return null;
        }

        SoundPack pack = instance.FindSoundPack(type);
        if(pack == null)
        {
            Debug.LogError("soundpack  not found: " + type.ToString());
            return null;
        }

        // Compares squared distances: with maxDist 700, an emitter 701 units from the camera is
        // not played.
        if((PlaneCamera.t.position - go.transform.position).sqrMagnitude > pack.maxDist * pack.maxDist)
        {
            return null;
        }

        AudioSource source = instance.FindSource();
        if(source == null)
        {
            Debug.LogError("Free Audio Source not found!");
            return null;
        }
		
		AudioClip clip = pack.GetClip();
		if(clip == null)
		{
			Debug.LogError("sound clip  not found: " + type.ToString());
			return null;
		}
		
        source.clip = clip;
        source.transform.position = go.transform.position;
        source.volume = MUI_data.GetFloat(eSlider.SoundVolume) * pack.volumeMul;
		source.maxDistance = pack.maxDist;
        if(pack.pitchVariationInPercent > 0)
        {
            // With 10 percent variation the pitch is random between 0.9 and 1.1.
            source.pitch = 1.0f + 0.01f * (pack.pitchVariationInPercent * Random.Range(-1.0f, 1.0f));
        }
        else
        {
            source.pitch = 1.0f;
        }

        if(looped == true)
        {
            Follow(source, go.transform);
            // Looped sounds start at a random point in their first second, so loops started
            // together are offset.
            source.time = Random.Range(0.0f, 1.0f);
        }
        else
        {
            source.time = 0.0f;
        }
        source.loop = looped;
        source.Play();
        
        return source;
    }

	/// <summary>
	/// Prefers an idle source; when all are busy it takes the one with the lowest volume, which
	/// Play then restarts with the new clip. The start of 1.1 is above the 0 to 1 volume range, so
	/// any source can win.
	/// </summary>
	public AudioSource FindSource()
    {
        foreach(AudioSource s in sources)
        {
            if(s != null && s.isPlaying == false)
            {
                return s;
            }
        }

        AudioSource r = null;
        float minv = 1.1f;
        foreach(AudioSource s in sources)
        {
            if(s != null && minv > s.volume)
            {
                minv = s.volume;
                r = s;
            }
        }
        return r;
    }
    
    public SoundPack FindSoundPack(eSoundFX type)
    {
        foreach(SoundPack pack in soundPack)
        {
            if(pack != null && pack.type == type)
            {
                return pack;
            }
        }
        return null;
    }

    // Fade out audio source and stop it.
    static public void FadeOutDelayed(AudioSource sound, float time, float delay)
    {
        instance.FadeOutStart(sound, time, delay);
    }
	
    static public void FadeOut(AudioSource sound, float time)
    {
        instance.FadeOutStart(sound, time, 0.0f);
    }

    /// <summary>
    /// The fade coroutine runs on the manager, so it continues even if the caller's object is
    /// destroyed.
    /// </summary>
    public void FadeOutStart(AudioSource sound, float time, float delay)
    {
        StartCoroutine(FadeOutCO(sound, time, delay));
    }
    
    public IEnumerator FadeOutCO(AudioSource sound, float time, float delay)
    {
        if(delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if(sound == null)
        {
            yield break;
        }

        // Fades shorter than 0.05 seconds stop at once.
        if(time < 0.05f)
        {
            sound.Stop();
            yield break;
        }
        
        float vol = sound.volume;
        // Linear fade: volume 0.8 over 2 seconds drops by 0.4 per second. Below 0.05 the volume is
        // set to 0, and the loop ends once vol reaches zero.
        float volDec = vol / time;
        
        while(vol > 0.0f)
        {
            vol -= Time.deltaTime * volDec;
            sound.volume = vol > 0.05f ? vol : 0.0f;
            yield return null;
        }
        
        sound.Stop();
    }

    /// <summary>
    /// Stores the target in the slot matching the source's index in the pool.
    /// </summary>
    void Follow(AudioSource source, Transform target)
    {
        for(int i = 0; i < sources.Length; ++i)
        {
            if(sources[i] == source)
            {
                followTargets[i] = target;
                return;
            }
        }
    }
    
    void Update()
    {
        for(int i = 0; i < sources.Length; ++i)
        {
            // A follow target is released once its source stops playing.
            if(followTargets[i] != null)
            {
                if(sources[i].isPlaying == true)
                {
                    sources[i].transform.position = followTargets[i].position;
                }
                else
                {
                    followTargets[i] = null;
                }
            }
        }
    }
}
