/*
 * Plays sound effects by name through one self-creating component. Play requests are gathered in a
 * queue keyed by sound name and sent out in LateUpdate. Each is loaded asynchronously from
 * AssetManager and played on an AudioSource taken from a pool or newly created as a child. A Timer
 * set to the clip length then fires a SoundFinished message, releases the asset and returns the
 * source to the pool. Non-modal sounds are tracked while playing so a name cannot overlap itself;
 * modal sounds are not tracked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour
{
	/// <summary>
	/// A pending play request; pan is set only by PlaySoundWithpan and otherwise stays 0.
	/// </summary>
	private class QueuedSound
	{
		public string soundname;
		public float pitch;
		public float volume;
		public bool modal;
		public float pan;

		public QueuedSound(string name, float p, float v, bool m)
		{
			this.soundname = name;
			this.pitch = p;
			this.volume = v;
			this.modal = m;
		}
	}

	private static SoundPlayer _instance = null;
    private Coroutine currentFade = null;

    #region Static Getters
    public static SoundPlayer instance
    {
		get
		{
			// Adding the component to a new GameObject runs its OnEnable, which sets _instance, so
			// the getter returns the new player.
			if(!_instance)
			{
				new GameObject("SoundPlayer", typeof(SoundPlayer));
			}
			return _instance;
		}
	}

    public static float GlobalSFXVolume
    {
        get
        {
            return SaveManager.LoadOrGetDefault<float>("SoundVolume", 1, "UserPrefs");
        }
    }

    #endregion

    private Dictionary<string, QueuedSound> queuedSounds = new Dictionary<string, QueuedSound>();
	private Queue<AudioSource> sourcePool = new Queue<AudioSource>();
	private Dictionary<string, AudioSource> playingSounds = new Dictionary<string, AudioSource>();

	private void OnEnable()
	{
        _instance = this;
    }

	private void OnDisable()
    {
        _instance = null;
    }

	void Update()
	{
        // Overwrites the listener volume from the saved setting on every frame.
        AudioListener.volume = GlobalSFXVolume;
	}

	private void LateUpdate () 
	{
		if(queuedSounds.Count > 0)
			PurgeQueue();
	}

    public void SetSoundVolume(float volume)
    {
        if (currentFade != null)
            StopCoroutine(currentFade);

        currentFade = StartCoroutine(FadeVolume(volume));
    }

    IEnumerator FadeVolume(float target)
    {
        float current = AudioListener.volume;
        float t = 0;
        // t gains twice the frame time, so a fade takes about half a second.
        while (t < 1)
        {
            AudioListener.volume = Mathf.Lerp(current, target, t);

            yield return null;
            t += Time.deltaTime * 2;
        }
        currentFade = null;
    }

	public void TogglePause()
	{
        AudioListener.pause = !AudioListener.pause;
	}

	public void PlaySoundWithpan(string soundname, float pan)
	{
		QueuedSound sound = new QueuedSound(soundname, 1f, 1f, false);
		sound.pan = pan;

		ManualQueue(sound);
	}
	
	public void PlaySound(string soundname, float pitch = 1.0f, float volume = 1.0f, bool modal = false)
	{
		if(modal)
			PlayModalSound(soundname, pitch, volume);
		else
			PlayNormalSound(soundname, pitch, volume);
	}

	public void PlaySound(string soundname, float minPitch, float maxPitch)
	{
		float pitch = Random.Range(minPitch, maxPitch);
		PlayNormalSound(soundname, pitch, 1.0f);
	}

	public void PlaySound(string soundname, float minPitch, float maxPitch, float minVol, float maxVol)
	{
		float pitch = Random.Range(minPitch, maxPitch);
		float volume = Random.Range(minVol, maxVol);
		PlayNormalSound(soundname, pitch, volume);
	}

	public void PlayNormalSound(string soundname, float pitch, float volume)
	{
		QueueSound(soundname, pitch, volume, false);
	}

	public void PlayModalSound(string soundname, float pitch = 1f, float volume = 1f)
	{
		QueueSound(soundname, pitch, volume, true);
	}

	private void QueueSound(string soundname, float pitch, float volume, bool modal)
	{
		// Keyed by name: a second request for the same sound before the next LateUpdate is
		// dropped, and the first request's pitch, volume and modal flag are used.
		if(!queuedSounds.ContainsKey(soundname))
			queuedSounds.Add(soundname, new QueuedSound(soundname, pitch, volume, modal));
	}

	private void ManualQueue(QueuedSound sound)
	{
		if(!queuedSounds.ContainsKey(sound.soundname))
			queuedSounds.Add(sound.soundname, sound);
	}

	private void PurgeQueue()
	{
		foreach(KeyValuePair<string, QueuedSound> kvp in queuedSounds)
		{
			PushSound(kvp.Value);
		}

		// Every queued sound has been handed to the asset loader, so the queue is emptied for the
		// next frame.
		queuedSounds.Clear();
	}

	private void PushSound(QueuedSound sound)
	{
		AssetManager.GetObjectAsync<AudioClipAsset>(sound.soundname, (AudioClipAsset ac) =>
		{
			Play(ac, sound);
		});
	}

	private void Play(AudioClipAsset clipAsset, QueuedSound sound)
	{
		// If a non-modal sound with this name is still playing, this request does nothing.
		if(!playingSounds.ContainsKey(sound.soundname))
		{
			AudioSource src;
			if(clipAsset == null)
			{
				return;
			}

			if(sourcePool.Count > 0)
			{
				src = sourcePool.Dequeue();
				src.gameObject.SetActive(true);
				src.gameObject.name = "Sound:" + sound.soundname;
			}
			else
			{
				GameObject obj = new GameObject("Sound: " + sound.soundname);
				src = obj.AddComponent<AudioSource>();
				// New sources are parented under the player so they are kept and destroyed with
				// it.
				src.transform.parent = transform;
			}

			AudioClip clip = clipAsset.clip;
			float volume = clipAsset.volume;
			float pitch = clipAsset.pitch;

			if(clip != null)
			{
				src.clip = clip;
				// Request settings multiply the asset's own volume and pitch; for example, request
				// volume 0.5 and asset volume 0.8 give 0.4.
				src.volume = sound.volume * volume;
				src.pitch = sound.pitch * pitch;
				src.pan = sound.pan;
				src.Play();

				if(!sound.modal)
					playingSounds.Add(sound.soundname, src);
				
				// The timer runs for the clip length and pauses with game time, so the source
				// returns later if time is paused. Setting flushOnPurge to false keeps a purge
				// from ending it early.
				Timer.CreateTimer(src.clip.length, delegate 
				{ 
					ClipFinished(sound.soundname);
					src.gameObject.SetActive(false);
					sourcePool.Enqueue(src);
					playingSounds.Remove(sound.soundname);
				}).flushOnPurge = false;
			}
			else
			{
				// Without a clip, the source goes straight back to the pool.
				src.gameObject.SetActive(false);
				sourcePool.Enqueue(src);
			}
		}
	}

    private void ClipFinished(string clipName)
    {
        Message message = new Message("SoundFinished");
        message.AddParameter("ClipName", clipName);
        message.Fire();
        // Releases the asset that PushSound loaded.
        AssetManager.ReleaseAsset<AudioClipAsset>(clipName);
    }

    public bool IsSoundPlaying(string soundName)
    {
        return playingSounds.ContainsKey(soundName);
    }

	public static void QuickPlaySFX(string prefabname, bool bModal = false)
	{
		if (string.IsNullOrEmpty(prefabname))
			return;

		DebugUtils.Assert(instance != null, "Sound player static instance is null. Perhaps it has not yet called \"OnEnable\" or has already called \"OnDisable\"?", string.Empty);

		// The asset is loaded once here and released after PlaySound has queued the request, which
		// loads it again on its own.
		AssetManager.GetObjectAsync<AudioClipAsset>(prefabname, (AudioClipAsset a)=>
		{
			instance.PlaySound(prefabname, 1f, 1f, bModal);
			AssetManager.ReleaseAsset<AudioClipAsset>(prefabname);
		});
	}
}
