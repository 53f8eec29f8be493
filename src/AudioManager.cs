using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pools AudioSource components on this GameObject for one-shot sounds, plus one looping source for
/// music. Clips are loaded from Resources under SOUNDS_PATH and cached by name.
/// </summary>
public class AudioManager : MonoBehaviour
{
    // Sound resources path
    public string		SOUNDS_PATH;

	// Audio Sources pool size
	public int		AUDIO_SOURCES;

    // Enabling audio
    public bool AudioEnabled;

	// Audio Sources to the sounds
	private AudioSource[] m_aSources =  null;

    /// <summary>
    /// Cache from clip name to loaded clip. A name that failed to load is stored as null and is
    /// retried on the next lookup.
    /// </summary>
    private Dictionary<string, AudioClip> m_kSoundsHash;

	// Audio soruce dedicated to music
	private AudioSource m_pMusic = null;

	// Next music clip to play
	private AudioClip m_pNextMusicClip = null;

	// Fading stuff
	private bool m_bFadeMusic;
	private float m_fFadeStartTime;
	private float m_fFadeDuration;
	private float m_fFadeStartVolume;

	// Delayed music timing
	private float m_fNextMusicStartTime = 0.0f;
	/// <summary>
	/// Measured against TimeManager's master TotalTime, so the delayed start follows that clock
	/// rather than Unity's AudioSettings time.
	/// </summary>
	private float m_fNextMusicDelay = 0.0f;

	// Stack with the ambient sounds
	private Stack<AudioSource> m_aAmbients = null;

	// List with the sounds to stop after a while
	private List<AudioSource> m_kDelayedSoundsList = null;
	// Fade time of each sound in m_kDelayedSoundsList, at the same index
	private List<float> m_kDelayedSoundsFadeTimes = null;

	// Backup stuff for Return from Background normalization
	private bool m_bSourcesPaused = false;
	/// <summary>
	/// Whether ResumeSources plays the music: set when a track is started or the music was playing
	/// when the sources were paused, cleared by StopMusic.
	/// </summary>
	private bool m_bResumeMusic = false;
	/// <summary>
	/// Set by PlayMusicDelayed; Update starts the stored clip once the delay has passed.
	/// StopAllSources clears it, cancelling a pending start.
	/// </summary>
	private bool m_bMusicDelayed = false;

    // "-- METHODS --"   
    public virtual void Initialize()
    {
		// Is AUDIO_SOURCES param properly set?
		if(AUDIO_SOURCES <= 0)
		{
			// Any early return here leaves the pool, the music source and the lists null, so later
			// calls that touch them will throw.
			Debug.LogError("[ ERROR ] : AudioManager::Initialize -> please specify pool size in the inspector!");
			return;
		}
		
		// Is SOUNDS_PATH param properly set?
        if (SOUNDS_PATH == null || SOUNDS_PATH == string.Empty || SOUNDS_PATH.Contains(" "))
		{
			Debug.LogError("[ ERROR ] : AudioManager::Initialize -> not a valid sounds path in the inspector!");
			return;
		}
		
		// Audio deactivated?
		if(AudioEnabled == false)
		{
			Debug.LogWarning("[ WARNING ] : AudioManager::Initialize -> sound is disabled in the inspector");
		}

        if (AudioEnabled == false)
        {
            // Take Game Preference first
            AudioEnabled = PlayerPrefs.GetInt("AudioEnabled") > 0;
        }

		// Ambient sounds stack
		m_aAmbients = new Stack<AudioSource>();
		
		// Delayed sounds stack
		m_kDelayedSoundsList = new List<AudioSource>();
		m_kDelayedSoundsFadeTimes = new List<float>();
		
		// Audio Sources pool		
		m_aSources = new AudioSource[AUDIO_SOURCES];
        m_kSoundsHash = new Dictionary<string, AudioClip>();
		
		// Initializing all
		for(int i = 0; i < AUDIO_SOURCES; i++)
		{
			// AddComponent runs on every call, so calling Initialize twice stacks extra sources on
			// the GameObject.
			m_aSources[i] = gameObject.AddComponent<AudioSource>();
			m_aSources[i].playOnAwake = false;
			m_aSources[i].loop = false;
		}		

		// Music Audio Source
		m_pMusic = gameObject.AddComponent<AudioSource>();
		m_pMusic.playOnAwake = false;
		m_pMusic.loop = true;

		// Audio that starts off counts as paused, so turning it on plays the music asked for meanwhile
		m_bSourcesPaused = !AudioEnabled;
    }
	
	// Play Music
    public virtual void PlayMusic(string strMusicName)
    {
		PlayMusicInternal(strMusicName, 0.0f);
	}

	// Play Music Wth Delay
    public virtual void PlayMusicDelayed(string strMusicName, float fDelay)
    {
		// Only the clip and the timing are stored here; Update starts playback, which makes this
		// depend on Update running with AudioEnabled true.
		m_fNextMusicStartTime = TimeManager.Instance.MasterSource.TotalTime;
		m_fNextMusicDelay = fDelay;
		m_pNextMusicClip = GetSoundClip(strMusicName);
		m_bMusicDelayed = true;
	}

	// Play Music Internal
    private void PlayMusicInternal(string strMusicName, float fDelay)
    {
		// The clip is assigned even while audio is disabled, so a later ResumeSources plays this
		// track.
		m_pMusic.clip = GetSoundClip(strMusicName);
		m_bResumeMusic = true;
		if(AudioEnabled)
		{
			// A fade still running on the old track would stop this one.
			m_bFadeMusic = false;
			m_pMusic.volume = 1.0f;			
			if (fDelay > 0.0f)
			{
				// Stop comes first so a track that is already playing does not keep running during
				// the delay.
				m_pMusic.Stop();
				m_pMusic.PlayDelayed(fDelay);
			}
			else
			{
				m_pMusic.Play();
			}
		}
	}

	// Stop Music
	public virtual void StopMusic()
	{
		if(m_pMusic != null)
		{
			// Stopped also while audio is off, so ResumeSources does not play it again.
			m_bResumeMusic = false;
			m_pMusic.Stop();
		}
	}

	// Stop Music
	public virtual void FadeOutMusic(float fFadeDuration)
	{
		if(m_pMusic != null)
		{
			// Init Fading
			m_bFadeMusic = true;
			// A duration in seconds. Update divides elapsed time by it, so zero divides by zero
			// (NaN) or gives infinity for the volume fraction.
			m_fFadeDuration = fFadeDuration;
			m_fFadeStartTime = TimeManager.Instance.MasterSource.TotalTime;
			m_fFadeStartVolume = m_pMusic.volume;
		}
	}	

	// Play Ambient Sounds
    public virtual void PlayAmbientSound(string strAmbientName, float fVolume)
    {
		AudioSource pSource = PlaySoundInternal(strAmbientName, fVolume, true, false, 0.0f);

		// Stacking source
		if(pSource != null)
		{
			// The source is pushed even when its clip failed to load; StopAmbientSounds pops it
			// later either way.
			m_aAmbients.Push(pSource);
		}
	}

	// Stop Ambient Sounds
    public virtual void StopAmbientSounds()
    {
		// Looping through all the ambient sources
		int iAmbientSources = m_aAmbients.Count;
		// Only sources stored through PlayAmbientSound are stopped; other looping sounds keep
		// running.
		if(iAmbientSources <= 0)
		{
			return;
		}
		
		// Cycling all the ambient sources
		for(int i = 0; i < iAmbientSources; i++)
		{
			// Stopping current ambient
			m_aAmbients.Pop().Stop();
		}		
	}
	
	// Play 3D sound
    public virtual void Play3DSound(AudioSource pSource)
    {
		if (AudioEnabled == false)
		{
			return;
		}

		// Play sound!
		pSource.Play();
	}

	// Play 3D sound
	public virtual void Play3DSound(AudioSource pSource, AudioClip pClip)
	{
		if (AudioEnabled == false)
		{
			return;
		}
		
		// Play sound!
		pSource.clip = pClip;
		pSource.Play();
	}

	// Play Sound
    public virtual void PlaySound(string strSoundName)
    {
		// here for avoid conflicts
		PlaySoundInternal(strSoundName, 1.0f, false, false, 0.0f);
	}
	
	// Stop Sound
    public virtual void StopSound(string strSoundName)
    {
		// Cycling all the sources
		for(int i = 0; i < AUDIO_SOURCES; i++)
		{
			// Is source null?
			if(m_aSources[i] == null || m_aSources[i].clip == null)
			{
				// Sources that never played have no clip yet and are skipped.
				continue;
			}

			// Is this the sound we searched for?
			if(m_aSources[i].clip.name == strSoundName)
			{
				// Matches on the clip's asset name, which is the name passed to PlaySound with no
				// path.
				m_aSources[i].Stop();
			}
		}
	}

	// Play Sound With Fade
    public virtual void PlaySoundWithFade(string strSoundName, float fFadeTime)
    {
		AudioSource pSource = null;

		// Play sound and get source
		pSource = PlaySoundInternal(strSoundName, 1.0f, false, false, 0.0f);
		
		// Add the source to the delayed sounds list
		if(pSource != null)
		{
			// Update lowers this source's volume from full to zero over fFadeTime seconds, then stops it.
			m_kDelayedSoundsList.Add(pSource);
			m_kDelayedSoundsFadeTimes.Add(fFadeTime);
		}
    }
	
	// Play Sound Delayed
    public virtual void PlaySoundDelayed(string strSoundName, float fDelay)
    {
		// Here for avoid conflicts
		PlaySoundInternal(strSoundName, 1.0f, false, false, fDelay);
	}

	// Play Sound Delayed
    public virtual void PlaySoundDelayed(string strSoundName, float fVolume, float fDelay)
    {
		// Here for avoid conflicts
		PlaySoundInternal(strSoundName, fVolume, false, false, fDelay);
	}

	// Play Sound Delayed
	public virtual void PlaySoundDelayed(string strSoundName, float fVolume, bool bLooping, float fDelay)
    {
		// Here for avoid conflicts
		PlaySoundInternal(strSoundName, fVolume, bLooping, false, fDelay);
	}

	// Play Sound
    public virtual void PlaySound(string strSoundName, float fVolume)
    {        
		// Here for avoid conflicts
		PlaySoundInternal(strSoundName, fVolume, false, false, 0.0f);
	}
	
	// Play Sound
    public virtual void PlaySound(string strSoundName, float fVolume, bool bLooping)
    {
		// For PlaySoundRange, Random.Range with ints excludes its upper bound: base "crowd_exult"
		// with iRange 4 picks crowd_exult0 to crowd_exult3.
		PlaySoundInternal(strSoundName, fVolume, bLooping, false, 0.0f);
	}

	// Play Sound
    public virtual void PlaySound(string strSoundName, float fVolume, bool bLooping, bool bPlayOnAwake)
    {		
		// here for avoid conflicts
		PlaySoundInternal(strSoundName, fVolume, bLooping, bPlayOnAwake, 0.0f);
	}

	// Play Sound range
    public virtual void PlaySoundRange(string strSoundName, int iRange)
    {       
		// Playing sound with interval
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), 1.0f, false, false, 0.0f);
	}

	// Play Sound range
	public virtual void PlaySoundRange(string strSoundName, int iRange, float fVolume)
	{       
		// Playing sound with interval
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), fVolume, false, false, 0.0f);
	}

	// Play Sound range
	public virtual void PlaySoundRange(string strSoundName, int iRange, float fVolume, bool bLooping)
	{       
		// Playing sound with interval
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), fVolume, bLooping, false, 0.0f);
	}

	// Play Sound range
	public virtual void PlaySoundRange(string strSoundName, int iRange, float fVolume, bool bLooping, bool bPlayOnAwake)
	{       
		// Playing sound with interval
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), fVolume, bLooping, bPlayOnAwake, 0.0f);
	}
	
	// Get Sound Hash
	public AudioClip GetAudioClip(string strSoundName)
	{
		AudioClip audio = null;
        // This reads the cache only and never loads from Resources, so it returns null for any
        // clip that has not played yet.
        m_kSoundsHash.TryGetValue(strSoundName, out audio);
        return audio;
	}
	
	// Get a valid source from the pool
	private AudioSource GetValidSource()
	{
		
		// Looking for a valid Audio Source
		for(int i=0; i < AUDIO_SOURCES; i++)
		{
			// Source is null?
			if(m_aSources[i] == null)
			{
				continue;
			}

			// Not playing?
			if(m_aSources[i].isPlaying == false)
			{
				// The first idle source is reused, even if it is paused. A paused source reports
				// isPlaying false, so a new sound can take it over.
				return m_aSources[i];
			}
		}

		Debug.LogWarning("[ WARNING ] : AudioManager::GetValidSource() -> pool size is too small!");
		return null;
	}
	
	// Play sound internal
	private AudioSource PlaySoundInternal(string strSoundName, float fVolume, bool bLooping, bool bPlayOnAwake, float fDelay)
	{
		// Audio deactivated?
		if(AudioEnabled == false)
		{		
			// When audio is disabled, callers get null, the same result as when the pool is full.
			return null;
		}
		
		// Getting a valid source
		AudioSource pSource = GetValidSource();
		if(pSource == null)
		{
			return null;
		}
		
		// Setting up the valid source
		pSource.volume = fVolume;
		pSource.loop = bLooping;
		// A missing clip leaves the source with a null clip; Play then produces no sound, but the
		// source is still returned.
		pSource.clip = GetSoundClip(strSoundName);
		pSource.playOnAwake = false;

		// Do we want the sound delayed?
		if(fDelay <= 0.0f)
		{
			// No, play it!
			pSource.Play();
		}
		else
		{
			// Yes, play it delayed
			pSource.PlayDelayed(fDelay);
		}
		
		// Done!
		return pSource;
	}
	
	public void StopAllSources()
	{
		// Cycling all the sources
		for(int i = 0; i < AUDIO_SOURCES; i++)
		{
			// Throws if Initialize returned early. The music keeps its current clip and state
			// here; only its volume is reset.
			m_aSources[i].Stop();
		}
		
		// Stopping music and ambients
		StopAmbientSounds();
		m_kDelayedSoundsList.Clear();
		m_kDelayedSoundsFadeTimes.Clear();
		m_bMusicDelayed = false;
		m_bFadeMusic = false;
		m_pMusic.volume = 1.0f;
	}
	
	public void ToggleAudio()
	{
		AudioEnabled = !AudioEnabled;
		// The preference is saved as 1 or 0.
		PlayerPrefs.SetInt("AudioEnabled", AudioEnabled ? 1 : 0);
		if( AudioEnabled == false )
		{
			PauseSources();	
		}
		else
		{
			ResumeSources();
		}
	}
	
	private void PauseSources()
	{
		// Firewalling
		if(m_bSourcesPaused == true)
		{
			// The flag stops a second pause from changing anything, so OnPause and ToggleAudio can
			// both call this.
			return;
		}
		
		// Firewalling
		if(m_aSources == null)
		{
			return;
		}
		
		// Pausing flag
		m_bSourcesPaused = true;
		
		// Cycling all the sources
		for(int i=0; i < AUDIO_SOURCES; i++)
		{
			// Still playing
			if(m_aSources[i].isPlaying == true)
			{
				// Pause the shit
				m_aSources[i].Pause();
			}
		}
		
		// Music
		m_bResumeMusic = m_pMusic.isPlaying;
		m_pMusic.Pause();		
		
		Debug.Log("Pause Sources");
	}

	private AudioClip GetSoundClip(string strClip)
	{
		AudioClip clip = null;
        // The `!clip` check catches cached entries that are null or whose Unity object was
        // destroyed, so they are loaded again.
        if (m_kSoundsHash.TryGetValue(strClip, out clip) == false || !clip)
		{
			clip = Resources.Load(SOUNDS_PATH + "/" + strClip) as AudioClip;
			m_kSoundsHash[strClip] = clip;
		}
		
		if(clip == null)
		{
			Debug.LogWarning("[ WARNING ] : AudioManager::PlaySound -> sound not found ! " + strClip);
			return null;
		}

		return clip;
	}
	
	private void ResumeSources()
	{
		// Firewalling
		if(m_bSourcesPaused == false)
		{
			return;
		}
		
		// Firewalling
		if(m_aSources == null)
		{
			return;
		}
		
		// Backup flag
		m_bSourcesPaused = false;		

		// Cycling all the sources
		for(int i=0; i < AUDIO_SOURCES; i++)
		{
			if(m_aSources[i] != null)
			{
				// Have to play but Unity resume is missing
				if(m_aSources[i].isPlaying == false && m_aSources[i].time > 0.0f)
				{				
					// Playing again from there 
					m_aSources[i].Play();
				}
			}
		}
		
		// Music, unless it was stopped or never started
		if(m_bResumeMusic)
		{
			m_pMusic.Play();
		}
		
		Debug.Log("Resume Sources");
	}
	
	// Update is called once per frame
	void Update()
	{
		// Nothing to do if audio off
		if(AudioEnabled == false)
		{
			return;
		}
		
		// Are we fading the music?
		if(m_bFadeMusic == true && m_pMusic != null)
		{
			// Applying fading over the music
			float fFadePerc = 1.0f - Mathf.Clamp01((TimeManager.Instance.MasterSource.TotalTime - m_fFadeStartTime) / m_fFadeDuration);
			m_pMusic.volume = fFadePerc * m_fFadeStartVolume;
			
			// Completed fade event			
			if(m_pMusic.volume <= 0.0f)
			{
				// Rewinding means the next Play starts the track from the beginning.
				m_pMusic.time = 0.0f;
				m_pMusic.Stop();
				m_bFadeMusic = false;
			}
		}


		// Music delayed
		if (m_bMusicDelayed == true && (TimeManager.Instance.MasterSource.TotalTime - m_fNextMusicStartTime >= m_fNextMusicDelay))
		{
			m_bMusicDelayed = false;
			m_bFadeMusic = false;
			m_pMusic.clip = m_pNextMusicClip;
			m_pMusic.volume = 1.0f;
			m_pMusic.Play();
		}
		
		// Is list initialized?
		if(m_kDelayedSoundsList == null)
		{
			return;
		}
		
		// Any element yet in the list?
		int iDims = m_kDelayedSoundsList.Count;
		if(iDims > 0)
		{
			// Cycling all elements
			for(int i = 0; i < iDims; i++)
			{
				// Sound object
				AudioSource source = m_kDelayedSoundsList[i];
				
				// Applying fade out
				source.volume -= TimeManager.Instance.MasterSource.DeltaTime / m_kDelayedSoundsFadeTimes[i];
				
				// Fade out completed?
				if(source.volume <= 0.0f)
				{
					// Stopping audio and removingit from the list
					source.Stop();
					// The next element moves into index i, so i is stepped back to handle it this frame.
					m_kDelayedSoundsList.RemoveAt(i);
					m_kDelayedSoundsFadeTimes.RemoveAt(i);
					iDims--;
					i--;
				}
			}
		}
	}
	
	// Sounds Pause
	private void OnPause()
	{
		// Audio deactivated?
		if(AudioEnabled == false)
		{		
			return;
		}
		
		// Pause sources
		PauseSources();
	}
	
	// Sounds Resume
	private void OnResume()
	{
		// Audio deactivated?
		if(AudioEnabled == false)
		{		
			return;
		}
		
		// Resume sources
		ResumeSources();
	}
}
