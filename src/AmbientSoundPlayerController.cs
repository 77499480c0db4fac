/*
 * Plays randomly chosen ambient clips while GardenScene is the active scene, alternating between
 * two AudioSource and mixer-snapshot pairs. The scene-change handler starts or stops playback.
 * While the component is enabled, Update calls TrySwitchAmbient every frame, which swaps the
 * primary and waiting pairs and starts a new clip once the previous clip's length has elapsed.
 * Clips are fetched by name from the audioresources bundle on the first switch and then kept.
 * AudioManager's sound-on flag gates PlayAmbient, and StopAmbient disables the component so Update
 * stops polling.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class AmbientSoundPlayerController : MonoBehaviour
{
    [Serializable]
    public class AmbientSoundPlayer
    {
        public AudioSource source;
        public AudioMixerSnapshot snaphot;
    }

    public AmbientSoundPlayer player1;
    public AmbientSoundPlayer player2;

    [SerializeField]
    public string[] _ambientSoundNames;
    public AudioClip[] ambientSounds;
    public float transitionDuration;

    private enum AmbientType
    {
        None,
        Music,
        AmbientSound
    }

    /// <summary>
    /// Set only by the scene-change handler, so it stays null until the first scene change and
    /// ShouldSwitchClip refuses to switch before then.
    /// </summary>
    private string _activeSceneName;

    private AmbientType _currentAmbientType;
    /// <summary>
    /// Time.time at which the current clip ends; zero means the next eligible frame switches at
    /// once.
    /// </summary>
    private float _nextSwapTime;

    /// <summary>
    /// Primary and waiting always refer to player1 and player2 in some order; SwapPlayers only
    /// exchanges the references.
    /// </summary>
    private AmbientSoundPlayer _primaryPlayer;
    private AmbientSoundPlayer _waitingPlayer;

    /// <summary>
    /// Filled once from _ambientSoundNames on the first successful switch and reused afterwards, so
    /// later edits to the names have no effect.
    /// </summary>
    private AudioClip[] _ambientSoundsTest;

    private void Awake()
    {
        InitPlayers();
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    void Update()
    {
        // Cheap on most frames, because ShouldSwitchClip returns false until the scene and time
        // conditions hold.
        TrySwitchAmbient();
    }

    public void PlayAmbient()
    {
        // With sound off the component is not enabled, so Update never polls for clip changes.
        if (!MonoSingleton<AudioManager>.Instance.IsSoundOn())
            return;
        TrySwitchAmbient();
        enabled = true;
    }

    public void StopAmbient()
    {
        _primaryPlayer.source.Stop();
        _waitingPlayer.source.Stop();
        _currentAmbientType = AmbientType.None;
        // Resetting to zero lets the next PlayAmbient in GardenScene start a clip immediately
        // rather than waiting out the stopped one.
        _nextSwapTime = 0;
        enabled = false;
    }

    public void Mute(bool value)
    {
        // Works on player1 and player2 directly, so both sources are covered whichever one is
        // currently primary.
        player1.source.mute = value;
        player2.source.mute = value;
    }

    private void InitPlayers()
    {
        _primaryPlayer = player1;
        _waitingPlayer = player2;
    }

    private void SwapPlayers()
    {
        AmbientSoundPlayer temp = _primaryPlayer;
        _primaryPlayer = _waitingPlayer;
        _waitingPlayer = temp;
    }

    private bool TrySwitchAmbient()
    {
        if (!ShouldSwitchClip())
            return false;
        // The swap comes first, so the new clip goes to the source that was idle. The previous
        // primary is not stopped here and keeps playing while the new primary's snapshot
        // transition runs.
        SwapPlayers();
        _currentAmbientType = GetNewAmbientType();
        if (_ambientSoundsTest == null)
        {
            _ambientSoundsTest = new AudioClip[_ambientSoundNames.Length];
            for (int idx = 0; idx < _ambientSoundNames.Length; idx++)
            {
                _ambientSoundsTest[idx] = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<AudioClip>("audioresources", _ambientSoundNames[idx], true);
            }
        }
        // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can
        // be picked, and the same clip can be chosen twice in a row.
        _primaryPlayer.source.clip = _ambientSoundsTest[Random.Range(0, _ambientSoundsTest.Length)];
        // Schedules the next switch at the end of this clip: at Time.time 100 with a 42.5-second
        // clip, the next switch happens at 142.5.
        _nextSwapTime = Time.time + _primaryPlayer.source.clip.length;
        _primaryPlayer.source.Play();
        // Moves the mixer to this pair's snapshot over transitionDuration seconds.
        _primaryPlayer.snaphot.TransitionTo(transitionDuration);
        return true;
    }

    private bool ShouldSwitchClip()
    {
        return ("GardenScene".Equals(_activeSceneName) )
                && Time.time >= _nextSwapTime;
    }

    private AmbientType GetNewAmbientType()
    {
        return "GardenScene".Equals(_activeSceneName)
            ? AmbientType.AmbientSound
            : AmbientType.None;
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        // arg1 is the newly active scene. Its name is stored before PlayAmbient, because
        // ShouldSwitchClip reads it.
        _activeSceneName = arg1.name;
        if ("GardenScene".Equals(_activeSceneName))
            PlayAmbient();
        else StopAmbient();
    }
}
