using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Sounds and music of a level. Sounds play through the game's AudioManager (its UI source and
    /// clips); the level music plays on this object's own source, clips from Resources/Audio/Music.
    /// Both follow the player's sound and music switches.
    /// </summary>
    public class AudioAssistant : MonoBehaviour
    {
        const string MUSIC_FOLDER = "Audio/Music";

        public static AudioAssistant main;

        public AudioSource music;

        static bool _soundOn = true;
        static bool _musicOn = true;
        static readonly HashSet<string> _playedThisFrame = new HashSet<string>();
        static int _frame = -1;

        float _musicVolume = 1f;

        void Awake()
        {
            main = this;
            if (!music)
                music = gameObject.AddComponent<AudioSource>();
            music.loop = true;
            _soundOn = PlayerPrefs.GetInt("PlayerPrefs.MuteSound") == 0;
            _musicOn = PlayerPrefs.GetInt("PlayerPrefs.MuteMusic") == 0;
        }

        void OnDestroy()
        {
            if (main == this)
                main = null;
        }

        /// <summary>
        /// Plays a sound after delay seconds; the same sound asked for twice in one frame plays once.
        /// </summary>
        public static void Shot(string clip, float delay = 0f)
        {
            if (Time.frameCount != _frame)
            {
                _frame = Time.frameCount;
                _playedThisFrame.Clear();
            }
            if (!_playedThisFrame.Add(clip))
                return;
            ShotForced(clip, delay);
        }

        /// <summary>
        /// Plays a sound after delay seconds even if it already played this frame.
        /// </summary>
        public static void ShotForced(string clip, float delay)
        {
            if (!_soundOn || !AudioManager.HasInstance)
                return;
            if (delay > 0f)
                AudioManager.Instance.PlayUISoundWithDelay(clip, delay);
            else
                AudioManager.Instance.PlayUISound(clip);
        }

        /// <summary>
        /// Lowers the music to volume over fadeOut seconds, then raises it back over fadeIn seconds.
        /// </summary>
        public static void FadeMusic(float fadeOut, float volume, float fadeIn)
        {
            if (main)
            {
                main.StopAllCoroutines();
                main.StartCoroutine(main.FadeMusicRoutine(fadeOut, volume, fadeIn));
            }
        }

        IEnumerator FadeMusicRoutine(float fadeOut, float volume, float fadeIn)
        {
            for (float t = 0f; t < fadeOut; t += Time.deltaTime)
            {
                music.volume = Mathf.Lerp(_musicVolume, volume, t / fadeOut);
                yield return null;
            }
            for (float t = 0f; t < fadeIn; t += Time.deltaTime)
            {
                music.volume = Mathf.Lerp(volume, _musicVolume, t / fadeIn);
                yield return null;
            }
            music.volume = _musicVolume;
        }

        public static void SwitchSound(bool on)
        {
            _soundOn = on;
        }

        public static void SwitchMusic(bool on)
        {
            _musicOn = on;
            if (main)
            {
                if (on && main.music.clip)
                    main.music.Play();
                else
                    main.music.Stop();
            }
        }

        public void PlayMusic(string clipName)
        {
            var clip = ResourceManager.GetResource<AudioClip>(MUSIC_FOLDER, clipName);
            if (music.clip == clip && music.isPlaying)
                return;
            music.clip = clip;
            if (_musicOn && clip)
                music.Play();
            else
                music.Stop();
        }
    }
}
