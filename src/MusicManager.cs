/*
 * Plays background music from a single instance. The first play picks a random track and fades it
 * in. When a non-looping clip ends on its own, Update crossfades to the next track in array order
 * and wraps at the end. Volume, mute state and the user's silence choice are kept in PlayerPrefs.
 * Start reads them back, applies the volume, syncs the slider and shows either the mute pair or
 * the unmute pair of controls. The auto-advance is held back by manuallyPaused, from the user
 * toggle, and by temporarilyPaused, from PauseMusic. Instance is set in Start, so it is null until
 * this object's Start has run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance;
    public AudioSource audioSource;
    public UnityEngine.AudioClip[] musicTracks;
    /// <summary>
    /// -1 means no track has been chosen yet. PlayMusic then picks a random one, and
    /// CrossfadeToNextTrack turns -1 into 0.
    /// </summary>
    private int currentTrackIndex = -1;
 
    public Slider volumeSlider; // Assign this in the Inspector!
    private float currentVolume = 0.25f;
    /// <summary>
    /// AudioSource volume as it was before ApplyVolume runs in Start; UnmuteMusic puts this value
    /// back.
    /// </summary>
    private float originalVolume;
    private bool isMuted;
 
    /// <summary>
    /// Set once a track starts. It keeps PlayMusic from starting a second fade and lets Update
    /// notice a track that has ended.
    /// </summary>
    private bool isPlaying;
    private bool manuallyPaused;
    private bool temporarilyPaused;
	
	public GameObject muteButton;       // assign this in Inspector
	public GameObject muteIcon;         // assign in Inspector

	public GameObject unmuteButton;     // assign in Inspector
	public GameObject unmuteIcon;       // assign in Inspector

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
		 if (audioSource == null)
{
    audioSource = GetComponent<AudioSource>();
}
		originalVolume = audioSource.volume;

        currentVolume = PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : 0.25f;
        isMuted = PlayerPrefs.GetInt("IsMuted", 0) == 1;
		
				// Written by TogglePause, so music the user silenced stays silenced in later
				// sessions.
				bool silenced = PlayerPrefs.GetInt("silencemusic", 0) == 1;
		manuallyPaused = silenced;

        ApplyVolume();

        if (volumeSlider != null)
        {
            volumeSlider.onValueChanged.AddListener(SetVolume);
            // ApplyVolume has already set the slider to this value before the listener was added,
            // so this assignment normally raises no change event.
            volumeSlider.value = currentVolume;
        }
		
		if (!manuallyPaused)
		{
			PlayMusic();
		}
		
	// Mute controls show while music is allowed and unmute controls while it is silenced. All four
	// objects are expected to be assigned.
	muteButton.SetActive(!manuallyPaused);
muteIcon.SetActive(!manuallyPaused);
unmuteButton.SetActive(manuallyPaused);
unmuteIcon.SetActive(manuallyPaused);
    }

    public void PlayMusic()
    {
        if (!isPlaying && musicTracks.Length > 0)
        {
            isPlaying = true;

            if (currentTrackIndex == -1)
            {
                // Random.Range with ints leaves out the max, so with 3 tracks this gives 0, 1 or
                // 2. This happens only on the first play; later calls reuse the index.
                currentTrackIndex = Random.Range(0, musicTracks.Length);
            }

            StartCoroutine(FadeInMusic(musicTracks[currentTrackIndex]));
        }
    }

    private IEnumerator FadeInMusic(AudioClip track)
    {
        audioSource.clip = track;
        audioSource.volume = 0f;
        audioSource.Play();

        float fadeDuration = 1.5f;
        float elapsedTime = 0f;

        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;
            // Linear ramp over 1.5 s: at 0.75 s with a target of 0.25, the source is at 0.125.
            audioSource.volume = Mathf.Lerp(0f, currentVolume, elapsedTime / fadeDuration);
            yield return null;
        }

        audioSource.volume = currentVolume;
    }

    public void CrossfadeToNextTrack()
    {
        if (musicTracks.Length > 0)
        {
            // Wraps around: with 3 tracks, index 2 goes to 0.
            currentTrackIndex = (currentTrackIndex + 1) % musicTracks.Length;
            StartCoroutine(CrossfadeMusic(musicTracks[currentTrackIndex]));
        }
    }

    private IEnumerator CrossfadeMusic(AudioClip newTrack)
    {
        // Cleared until the new track plays, so Update starts one crossfade per ended track.
        isPlaying = false;
        float fadeDuration = 1.5f;
        float elapsedTime = 0f;
        // Fades out from whatever level the source has now, which may be partway through a fade.
        float startVolume = audioSource.volume;

        // Fade out current track
        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(startVolume, 0f, elapsedTime / fadeDuration);
            yield return null;
        }

        // Switch to new track
        audioSource.clip = newTrack;
        audioSource.Play();
        isPlaying = true;

        // Fade in new track
        elapsedTime = 0f;
        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(0f, currentVolume, elapsedTime / fadeDuration);
            yield return null;
        }

        audioSource.volume = currentVolume;
    }

    public void TogglePause(bool pause)
    {
        // Pause keeps the clip position so that UnPause continues from there. The choice is
        // written to two keys and saved at once.
        manuallyPaused = pause;
        // PlayMusic starts the music when nothing has played yet (a silenced start), as ResumeMusic does.
        if (pause) audioSource.Pause(); else { audioSource.UnPause(); PlayMusic(); }

        PlayerPrefs.SetInt("MusicPaused", pause ? 1 : 0);
		
		
		PlayerPrefs.SetInt("silencemusic", pause ? 1 : 0);
         PlayerPrefs.Save();
 
 muteButton.SetActive(!pause);
muteIcon.SetActive(!pause);
unmuteButton.SetActive(pause);
unmuteIcon.SetActive(pause);
    }

    public void PauseMusic()
    {
        if (audioSource != null && audioSource.isPlaying)
        {
            // Set only when something was actually playing, so a call during silence leaves the
            // flag false.
            temporarilyPaused = true;
            audioSource.Pause();
        }
    }

    public void ResumeMusic()
    {
        // Does nothing while the user has silenced music, so a temporary resume cannot override
        // the toggle.
        if (audioSource != null && !audioSource.isPlaying && !manuallyPaused)
        {
            temporarilyPaused = false;
            audioSource.UnPause();
            PlayMusic();
        }
    }

    void Update()
    {
        // AudioSource.Pause also makes isPlaying false, so both pause flags are needed to keep a
        // paused track from being taken for a finished one.
        if (isPlaying && !audioSource.isPlaying && !audioSource.loop && !manuallyPaused && !temporarilyPaused)
        {
            CrossfadeToNextTrack();
        }
    }

    public bool IsPlaying()
    {
        // Unlike IsMusicPlaying, this reports false while the user's silence toggle is on.
        return audioSource != null && audioSource.isPlaying && !manuallyPaused;
    }

    public float GetVolume()
    {
        // Returns the live source level, which during a fade lies between 0 and the target.
        // Returns 1 when there is no source.
        return audioSource != null ? audioSource.volume : 1f;
    }
	
    public void SetVolume(float volume)
    {
        currentVolume = Mathf.Clamp(volume, 0f, 1f);
        // A volume of exactly 0 counts as muted; any other value unmutes.
        isMuted = currentVolume == 0f;
        ApplyVolume();
    }

    void ApplyVolume()
    {
        audioSource.volume = isMuted ? 0f : currentVolume;
        // Every call writes and saves, so dragging the slider saves on each value change.
        PlayerPrefs.SetFloat("MusicVolume", currentVolume);
        PlayerPrefs.SetInt("IsMuted", isMuted ? 1 : 0);
        PlayerPrefs.Save();
        if (volumeSlider != null)
        {
            volumeSlider.value = currentVolume;
        }
    }

    public void SetMusicVolume(float volume)
    {
        if (audioSource != null)
        {
            // Changes only the source, not currentVolume or PlayerPrefs, so the next fade or
            // ApplyVolume overwrites it.
            audioSource.volume = volume;
        }
    }

    public float GetMusicVolume()
    {
        return audioSource != null ? audioSource.volume : 1f;
    }

    public bool IsMusicPlaying()
    {
        return audioSource != null && audioSource.isPlaying;
    }

    public void MuteMusic()
    {
        // Not saved; a later fade-in or crossfade raises the volume back to currentVolume.
        if (audioSource != null) audioSource.volume = 0f;
    }

    public void UnmuteMusic()
    {
        if (audioSource != null) audioSource.volume = originalVolume;
    }
}
