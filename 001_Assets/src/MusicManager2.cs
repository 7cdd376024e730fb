/*
 * Keeps a single music player alive across scene loads. It picks songs by category, chains each
 * song to one from its next category, and fades volume on a coroutine. A duplicate created in a
 * later scene passes its category to the surviving instance through nextTypeAfterLoad and destroys
 * itself, and PlayFade queues a category the same way. Idle polls every 0.05 s. It fades out when
 * a change is pending or the song's loop time has passed, then starts the pending category or the
 * next song and fades back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager2 : MonoBehaviour
{	
	public eMusic type;
	public Song[] clips;
	static MusicManager2 instance;	
	AudioSource audios;
	Song currentSong;
	
	float volMul;
	bool fadeIn = true;
	bool fadeOut;
	float time;
	
	/// <summary>
	/// eMusic.num means no category change is pending.
	/// </summary>
	eMusic nextTypeAfterLoad = eMusic.num;

	public void Awake()
	{
		if(instance!=null)
		{
			if(instance.currentSong!=null)
			if(instance.currentSong.type!=type)
			{
				instance.nextTypeAfterLoad = type;
			}
		
			Destroy(gameObject);
			return;

		}

		audios = GetComponent<AudioSource>();	

		instance = this;
		
		Play(type);		
		DontDestroyOnLoad(gameObject);
	}


	public static void PlayFade(eMusic t)
	{
		if(instance!= null)
		if(instance.currentSong != null)
		if(instance.currentSong.type == t)
		{
			return;
		}


		if(instance!= null)
		{
			instance.nextTypeAfterLoad = t;
		}
	}

	public void Start()
	{		
		StartCoroutine(Idle());
	}
	
	/// <summary>
	/// Returns clips[0] when nothing matches and the single match when there is one; otherwise it
	/// picks uniformly among the matches. With three matches and rnd 1, the first match takes rnd
	/// to 0 and the second takes it to -1, so the second is returned.
	/// </summary>
	Song FindSong(eMusic t)
	{
		Song ret = null;
		int count = 0;

		foreach(var s in clips)
		if(s.type==t)
		{
			ret = s;
			count++;
		}

		if(count==0)
		return clips[0];

		if(count==1)
		return ret;

		int rnd = Random.Range(0,count);

		foreach(var s in clips)
		if(s.type==t)
		{
			rnd--;
			if(rnd<=-1)
			return s;
		}

		return clips[0];
	}

	Song FindNext(Song song)
	{
		return FindSong( song.nextType );
	}
	
	void Play(eMusic t)
	{
		Play( FindSong(t) );
	}	

	void PlayNext()
	{
		Play( FindNext(currentSong) );
	}

	void Play(Song s)
	{
		currentSong = s;

		audios.Stop();

		audios.clip = s.clip;
		// Past this moment, Idle starts fading the song out even though it is still playing.
		time = Time.time + s.loopTimeSec;

		audios.Play();
	}
	
	public float GetVolume()
	{		
		if(AdsManager.IsFullScreenAdVisible())
		return 0;
		
		if(LogicEditorManager.IsValid())
		return 0;
		
		var ret = MUI_data.GetFloat(eSlider.Music);

		if(currentSong!=null)
		ret *= currentSong.volume;

		return ret;
	}

	
	public IEnumerator Idle()
	{
		var val = GetVolume();
		audios.volume = val * volMul;
		
		while(true)
		{
			if(nextTypeAfterLoad != eMusic.num)
			if(!Fade.IsFadingIn() || Fade.GetVal() < 0.5f)
			{
				fadeOut = true;
			}

			if(GetVolume() > 0.1f)
			{
				if(!audios.isPlaying)
				{
					PlayNext();
					fadeIn = true;
					volMul = 0;
				}

				if(fadeOut)
				{
					if(volMul > 0)
					{
						// 0.025 per 0.05 s tick gives a full fade in about 40 ticks, roughly two
						// seconds.
						volMul-=0.025f;
						audios.volume = val * volMul;
					}
					else
					{
						fadeIn = true;
						fadeOut = false;
						
						if(nextTypeAfterLoad != eMusic.num)
						{
							Play(nextTypeAfterLoad);
							nextTypeAfterLoad = eMusic.num;
						}
						else
						{
							PlayNext();
						}
					}
				}
				else
				if(fadeIn)
				{
					if(volMul<1)
					{
						volMul+=0.025f;
						audios.volume = val * volMul;
					}
					else
					{
						fadeIn = false;
					}
				}
				else
				if(time < Time.time)
				{
					fadeOut = true;
					fadeIn = false;
				}

				if(val != GetVolume())
				{
					val = GetVolume();
					audios.volume = val * volMul;
				}
			}
			else
			if(GetVolume() < 0.1f)
			if(audios.isPlaying)
			{
				audios.Stop();
			}
			
			yield return new WaitForSeconds(0.05f);
		}
	}
}


[System.Serializable]
public class Song
{
	public eMusic type;
	public eMusic nextType;
	public AudioClip clip;
	public float volume = 1;
	public float loopTimeSec = 180;
}
