/*
 * Pooled voice wrapping one AudioSource that plays a SoundInfo clip either flat or positioned in
 * the world, and releases itself when the clip ends. ForceStart creates the AudioSource and parks
 * the object inactive. Play activates it, increments the SoundInfo's References, and either starts
 * the clip at once or sets m_playWhenReady so Update starts it after loading. Volume is scaled by
 * the music or SFX setting and randomised per play. World sounds derive volume, pitch and pan from
 * the distance to the listener or main camera, optionally every frame. When playback ends, Update
 * releases the reference, deactivates the object and reports finished music.
 */
using UnityEngine;

public class SoundSource : MonoBehaviour 
{	
	/// <summary>
	/// True from Play until Update sees the AudioSource stop; while true, Play ignores new requests
	/// except music replacing music.
	/// </summary>
	public bool Playing = false;
	public AudioSource audioSource;
    public SoundInfo soundInfo;
    /// <summary>
    /// Real-time stamp taken when AudioSource.Play is called; SecondsLeft measures from it.
    /// </summary>
    public float playedAt;

	bool m_playWhenReady;
	float m_volume;
	/// <summary>
	/// The caller's volume before category scaling; UpdateVolume rebuilds the volume from this and
	/// the current music or SFX setting only.
	/// </summary>
	float m_originalVolume;
	bool m_music;
	float m_panning;
	float m_pitch;
	bool m_worldpos;
	bool m_updatepos;
	GameObject m_listener;
    bool _paused;

    public float SecondsLeft
    {
        get
        {
            if (soundInfo == null || soundInfo.AudioFile == null)
            {
                return 0;
            }
            // Clip length minus elapsed real time, floored at zero; e.g. a 3 s clip started 1.2 s
            // ago gives 1.8.
            return Mathf.Max(0, soundInfo.AudioFile.length - (Utils.realtimeSinceStartup - playedAt));
        }
    }

	public bool IsWorldSound 
	{
		get
		{
			return m_worldpos;
		}
	}

	public GameObject Listener
	{
		get
		{
			return m_listener;
		}
		set
		{
			m_listener = value;
		}
	}
	/// <summary>
	/// Play, InternalPlay and Update all use audioSource, so this must run first; the object stays
	/// inactive until a Play call activates it.
	/// </summary>
	public void ForceStart(UnityEngine.Audio.AudioMixerGroup group)
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = group;
        this.gameObject.SetActive(false);
    }
	public void Play(SoundInfo info, Vector3 position, GameObject listener, bool keep_updated = false, float volume = 1, float panning = 0, float pitch = 1)
    {
		// Music always goes to the flat overload, so the position and listener are ignored.
		if (info.Music)
		{
			Play(info, volume, 0, pitch);
			return;
		}
        // A voice that is already playing ignores this request entirely.
        if (!Playing)
        {
			m_music = info.Music;
            m_originalVolume = volume;
            soundInfo = info;
            this.Playing = true;
			m_updatepos = keep_updated;
			m_worldpos = true;
            this.transform.position = position;
			m_listener = listener;
            this.gameObject.SetActive(true);
            info.References++;
			m_originalVolume = volume;
            if (!info.LoadedInMemory)
            { 
                info.LoadIntoMemory(false,this);
                if (info.WaitForLoad)
                {
                    // Volume, pan and pitch are stored for Update to pass to InternalPlay after
                    // loading; the category volume is applied now because it is not applied later.
                    m_playWhenReady = true;
					if (m_music)
					{
						m_volume = volume * SoundController.GetMusicVolume();
					}
					else
					{
						m_volume = volume * SoundController.GetSFXVolume();
					}
					m_panning = panning;
					m_pitch = pitch;
                }
                else
                {
					if (m_music)
					{
						InternalPlay(soundInfo.AudioFile, volume * SoundController.GetMusicVolume(), panning, pitch, soundInfo.Loop);
					}
					else
					{
						InternalPlay(soundInfo.AudioFile, volume * SoundController.GetSFXVolume(), panning, pitch, soundInfo.Loop);
					}
                }
            }
            else if (m_music)
            {
                InternalPlay(soundInfo.AudioFile, volume * SoundController.GetMusicVolume(), panning, pitch, soundInfo.Loop);
            }
            else
            {
                InternalPlay(soundInfo.AudioFile, volume * SoundController.GetSFXVolume(), panning, pitch, soundInfo.Loop);
            }
        }
    }

	public void Play(SoundInfo info, float volume = 1, float panning = 0, float pitch = 1)
	{
		// A voice already playing music can switch to other music; the old SoundInfo's reference
		// is released first, e.g. track A's References goes 1 to 0 with lastUsedAt stamped, while
		// track B goes 0 to 1.
		if (!Playing || (soundInfo.Music && info.Music))
		{
			if (Playing && soundInfo != null)
			{
				soundInfo.References--;
				if (soundInfo.References <= 0)
				{
					soundInfo.lastUsedAt = Utils.realtimeSinceStartup;
				}
			}
			m_music = info.Music;
			m_originalVolume = volume;
			soundInfo = info;
			this.Playing = true;
			m_worldpos = false;
			m_updatepos = false;
			// Flat sounds sit at the parent's origin, since position does not matter for them.
			this.transform.localPosition = Vector3.zero;
			this.gameObject.SetActive(true);
			info.References++;
			if (!info.LoadedInMemory)
			{ 
				info.LoadIntoMemory(false,this);
				if (info.WaitForLoad)
				{
					m_playWhenReady = true;
					// The category volume is applied here, since InternalPlay does not apply it
					// after loading.
					m_volume = volume * (m_music ? SoundController.GetMusicVolume() : SoundController.GetSFXVolume());
					m_panning = panning;
					m_pitch = pitch;
				}
				else
				{
					if (m_music)
					{
						InternalPlay(soundInfo.AudioFile,volume*SoundController.GetMusicVolume(),panning,pitch,soundInfo.Loop);
					}
					else
					{
						InternalPlay(soundInfo.AudioFile,volume*SoundController.GetSFXVolume(),panning,pitch,soundInfo.Loop);
					}
				}
			}
			else if (m_music)
			{
				InternalPlay(soundInfo.AudioFile,volume*SoundController.GetMusicVolume(),panning,pitch,soundInfo.Loop);
			}
			else
			{
				InternalPlay(soundInfo.AudioFile,volume*SoundController.GetSFXVolume(),panning,pitch,soundInfo.Loop);
			}
		}
	}
    //Calculates the volume in the way of a primitive fall-off
    static float CalculateVolume(float v,SoundSource inst)
    {
        if (!inst.m_worldpos)
        {
            return v;
        }
        GameObject player = inst.Listener;
        if (player == null)
        {
            player = Camera.main.gameObject;
        }
        if (player == null)
        {
            return v;
        }
        float distance = Vector3.Distance(inst.transform.position, player.transform.position);
        // The factor is (distance - DropatVolume) * DropoffVolume clamped to 0..1; e.g. with
        // DropatVolume 2 and DropoffVolume 0.5, distance 3 gives 0.5, distance 4 or more gives 1,
        // and 2 or less gives 0.
        return v * Mathf.Clamp01((distance - inst.soundInfo.DropatVolume) * inst.soundInfo.DropoffVolume);
    }
    //Calculates the pitch in the way of a primitive fall-off
    static float CalculatePitch(float v,SoundSource inst)
    {
        if (!inst.m_worldpos)
        {
            return v;
        }
        GameObject player = inst.Listener;
        if (player == null)
        {
            player = Camera.main.gameObject;
        }
        if (player == null)
        {
            return v;
        }
        float distance = Vector3.Distance(inst.transform.position, player.transform.position);
        // Same shape as the volume falloff, using the DropatPitch and DropoffPitch values.
        return v * Mathf.Clamp01((distance - inst.soundInfo.DropatPitch) * inst.soundInfo.DropoffPitch);
    }
	static float CalculatePanning(float v,SoundSource inst)
    {
        if (!inst.m_worldpos)
        {
            return v;
        }
		GameObject player = inst.Listener;
		Camera cam = Camera.main;
		float panning = 0;
        if (player == null )
        {
            player = cam.gameObject;
        }

		// The horizontal offset is divided by the orthographic view width; e.g. size 5 and aspect
		// 2 give width 20, so a source 5 units right of the listener gives -0.25.
		panning = (player.transform.position.x - inst.transform.position.x) /  (cam.orthographicSize * cam.aspect * 2.0f);

		// DropatPanning is subtracted towards zero, the result is scaled by DropoffPanning and
		// added to v, then clamped to -1..1; e.g. -0.25 with DropatPanning 0.05 and DropoffPanning
		// 1 gives -0.2.
		return Mathf.Max(-1,Mathf.Min(1,v + (panning - inst.soundInfo.DropatPanning*Mathf.Sign(panning)) * inst.soundInfo.DropoffPanning));
    }
    public void UpdateVolume()
    {
        audioSource.volume = m_originalVolume * (m_music ? SoundController.GetMusicVolume() : SoundController.GetSFXVolume());
    }
    public void Stop()
    {
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }

    public void Pause()
    {
        if (audioSource != null)
        {
            audioSource.Pause();
        }
    }

    public void Resume()
	{
		if (audioSource != null)
		{
			audioSource.Play();
		}
	}

    void InternalPlay(AudioClip Clip, float Volume, float Panning, float pitch, bool Loop)
    {
		// These keep the randomised values before distance falloff, so Update can reapply falloff
		// every frame without re-rolling the random part.
		m_volume = Volume * RandomController.GetFloat(soundInfo.Volume.y,soundInfo.Volume.x);
		m_pitch = pitch  * RandomController.GetFloat(soundInfo.Pitch.y,soundInfo.Pitch.x);
		m_panning = Panning + RandomController.GetFloat(soundInfo.Pan.y,soundInfo.Pan.x);

        Volume = CalculateVolume(m_volume,this);
        pitch = CalculatePitch(m_pitch,this);
		Panning = CalculatePanning(m_panning,this);

        // A looping clip with the same name that is already playing only gets new settings, so it
        // continues without restarting and playedAt is kept.
        if (Loop && audioSource.clip != null && audioSource.clip.name == Clip.name && audioSource.isPlaying)
        {
            audioSource.volume = Volume;
            audioSource.panStereo = Panning;
            audioSource.loop = Loop;
            audioSource.pitch = pitch;
            return;
        }
        audioSource.clip = Clip;
        audioSource.volume = Volume;
        audioSource.panStereo = Panning;
        audioSource.loop = Loop;
        audioSource.pitch = pitch;
        audioSource.Play();
        playedAt = Utils.realtimeSinceStartup;
    }
    void OnApplicationPause(bool pause)
    {
        // While paused, Update skips the finish check, which would otherwise release this voice.
        _paused = pause;
    }
	void Update()
    {
        if (_paused)
        {
            return;
        }
		if (m_worldpos && m_updatepos)
		{
			audioSource.volume = CalculateVolume(m_volume,this);
			audioSource.pitch = CalculatePitch(m_pitch,this);
			audioSource.panStereo = CalculatePanning(m_panning,this);
		}
        // While waiting for a load, the finished check below is skipped; a null AudioFile after
        // loading ends the wait, and the finished check then releases the voice.
        if (m_playWhenReady)
        {
            if (soundInfo.LoadedInMemory)
            {
                m_playWhenReady = false;
                InternalPlay(soundInfo.AudioFile, m_volume, m_panning, m_pitch, soundInfo.Loop);
            }
            else if (soundInfo.AudioFile == null)
            {
                m_playWhenReady = false;
            }
            return;
        }
        if (!Playing)
        {
            return;
        }

        // Any stop, including a call to Stop, ends the voice here on the next Update.
        if (!audioSource.isPlaying && !m_playWhenReady)
        {
            if (soundInfo != null)
            {
                soundInfo.References--;
                if (soundInfo.References <= 0)
                {
                    soundInfo.lastUsedAt = Utils.realtimeSinceStartup;
                }
            }
            Playing = false;

            audioSource.Stop();
            this.gameObject.SetActive(false);

            if(soundInfo != null && soundInfo.Music)
            {
                // Raised only after the voice is deactivated, carrying the ID of the music that
                // ended.
                EventManager.Audio.OnMusicFinished(soundInfo.ID);
            }
        }
    }
}
