/*
 * Keeps the music and sound on/off state, saves it in PlayerPrefs with 0 meaning on and 1 meaning
 * muted, and applies it to the music source, the UI source and the ambient controller. Start reads
 * the saved state, applies it and subscribes to scene changes. UI sounds are loaded by name from
 * the Audio/UI resources and played as one-shots on uiAudioSource, optionally after a coroutine
 * delay. Entering Match3Scene stops the music, and entering GardenScene reapplies the music state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoSingleton<AudioManager>
{
    public AudioSource gameMusic;
    public AudioSource uiAudioSource;
    public AmbientSoundPlayerController ambientPlayers;

    private bool _musicOn;
    private bool _soundOn;


    private void Start()
    {
        // In debug mode the general settings can mute every source. This sets the mute flag only
        // and leaves the saved on/off preferences unchanged.
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Mute(ResourceManager.GetGeneralSettings().disableAudio);
        }

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        

        // _musicOn starts false, so SwitchMusic(false) is a no-op and saves nothing. The explicit
        // UpdateMusicPlayers call after it is what applies a muted state at startup.
        SwitchMusic(PlayerPrefs.GetInt("PlayerPrefs.MuteMusic") == 0);

        UpdateMusicPlayers();

        // The same holds for sound: when the saved value is muted, SwitchSound changes nothing, so
        // the two Update calls below still apply the state.
        SwitchSound(PlayerPrefs.GetInt("PlayerPrefs.MuteSound") == 0);

        UpdateUISource();
        UpdateSoundSources();
    }

    public void PlayDefaultUISound(AudioClipType clipType)
    {
        // Types without a case below, such as Custom, leave this empty, and PlayUISound then
        // returns without playing anything.
        string clipName = string.Empty;
        float volume = 1.0f;
        float delay = 0.0f;
        switch(clipType)
        {
            case AudioClipType.DefaultButton:
                clipName = "ui_button";
                break;
            case AudioClipType.DefaultClick:
                clipName = "ui_click";
                break;
            case AudioClipType.DefaultCloseButton:
                clipName = "ui_window_close";
                break;
            case AudioClipType.DefaultWindowClose:
                clipName = "ui_window_out";
                volume = 2f;
                break;
            case AudioClipType.DefaultWindowOpen:
                clipName = "ui_window_in";
                volume = 2f;
                break;
            case AudioClipType.AppearObject:
                clipName = "appear_objects";
                break;
            case AudioClipType.AppearRoads:
                clipName = "appear_roads";
                break;
            case AudioClipType.ApprearPlants:
                clipName = "appear_plants";
                break;
            case AudioClipType.LoadingWindowClose:
                clipName = "ui_window_out";
                volume = 2f;
                // LoadingWindowClose therefore plays ui_window_out at volume scale 2 after 1.3
                // seconds, through the coroutine path.
                delay = 1.3f;
                break;
            case AudioClipType.LoadingWindowOpen:
                clipName = "ui_window_in";
                volume = 2f;
                delay = 0.3f;
                break;
            case AudioClipType.GirlHmm:
                clipName = "girl_hmm";
                break;
            case AudioClipType.GirlJoy:
                clipName = "girl_joy";
                break;
            case AudioClipType.GirlSad:
                clipName = "girl_sad";
                break;
        }

        if(delay > 0)
        {
            PlayUISoundWithDelay(clipName, delay, volume);
        }
        else
        {
            PlayUISound(clipName, volume);
        }
    }

    public void PlayUISound(string clipName, float volumeScale = 1.0f)
    {
        if (string.IsNullOrEmpty(clipName))
            return;

        AudioClip clip = ResourceManager.GetResource<AudioClip>(@"Audio/UI", clipName);
        PlayUISound(clip, volumeScale);
    }

    public void PlayUISoundWithDelay(string clipName, float delay, float volumeScale = 1.0f)
    {
        if (string.IsNullOrEmpty(clipName))
            return;

        // The clip is resolved now, but uiAudioSource.enabled is checked only when the delay ends,
        // so turning sound off during the wait silences the sound.
        AudioClip clip = ResourceManager.GetResource<AudioClip>(@"Audio/UI", clipName);
        StartCoroutine(PlayUISoundWithDelayRoutine(clip, delay, volumeScale));
    }
    private System.Collections.IEnumerator PlayUISoundWithDelayRoutine(AudioClip clip, float delay, float volumeScale)
    {
        yield return new WaitForSeconds(delay);
        PlayUISound(clip, volumeScale);
    }

    public void PlayUISound(AudioClip clip, float volumeScale = 1.0f)
    {
        // uiAudioSource is disabled while sound is off, which silences every UI sound. PlayOneShot
        // lets overlapping UI sounds play together.
        if (uiAudioSource.enabled)
            uiAudioSource.PlayOneShot(clip, volumeScale);
    }

    public void SwitchMusic(bool value, bool fromMatch3 = false)
    {
        if (_musicOn != value)
        {
            _musicOn = value;
            PlayerPrefs.SetInt("PlayerPrefs.MuteMusic", _musicOn ? 0 : 1);
            PlayerPrefs.Save();
            // When fromMatch3 is true, the preference is saved but the music source is left as it
            // is until a later UpdateMusicPlayers call, for example on entering GardenScene.
            if (fromMatch3 == false)
            {
                UpdateMusicPlayers();
            }
        }
    }

    public void SwitchSound(bool value, bool fromMatch3 = false)
    {
        if (_soundOn != value)
        {
            _soundOn = value;
            PlayerPrefs.SetInt("PlayerPrefs.MuteSound", _soundOn ? 0 : 1);
            PlayerPrefs.Save();
            // The UI source follows the new state straight away, even when fromMatch3 is true;
            // only the ambient sounds are deferred.
            UpdateUISource();
            if (fromMatch3 == false)
            {
                UpdateSoundSources();
            }
        }
    }

    public bool IsMusicOn()
    {
        return _musicOn;
    }

    public bool IsSoundOn()
    {
        return _soundOn;
    }

    /// <summary>
    /// Separate from the on/off preferences: it toggles the mute flag without changing enabled
    /// states or PlayerPrefs.
    /// </summary>
    public void Mute(bool value)
    {
        gameMusic.mute = value;
        uiAudioSource.mute = value;
        ambientPlayers.Mute(value);
    }

    void PlayMusic()
    {
        // Does not restart a track that is already playing, so reapplying the music state keeps
        // playback continuous.
        if (gameMusic.enabled && !gameMusic.isPlaying)
        {
            gameMusic.Play();
        }
    }

    void StopMusic()
    {
        gameMusic.Stop();
    }

    void UpdateMusicPlayers()
    {
        // The enabled state is set before PlayMusic, because PlayMusic checks gameMusic.enabled.
        gameMusic.enabled = _musicOn;
        if (_musicOn)
        {
            PlayMusic();
        }
        else
        {
            StopMusic();
        }
    }

    void UpdateUISource()
    {
        uiAudioSource.enabled = _soundOn;
    }

    void UpdateSoundSources()
    {
        if (_soundOn)
        {
            ambientPlayers.PlayAmbient();
        }
        else
        {
            ambientPlayers.StopAmbient();
        }
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        if ("Match3Scene".Equals(arg1.name))
        {
            // Stops the music but leaves gameMusic enabled and the preference unchanged;
            // UpdateMusicPlayers on returning to GardenScene restarts it if music is on.
            StopMusic();
        }

        if ("GardenScene".Equals(arg1.name))
        {
            UpdateMusicPlayers();
        }
    }
}
