/*
 * Central audio service. It has one music AudioSource, effect sources added as components on this
 * object, and a list of the scene's other AudioSources rebuilt after each scene load. The volume
 * and mute setters pass values to DoozyUI and to the matching sources, and sound changes also
 * raise EventSoundVolumeChanged. Finished effect sources are destroyed only when a new one is
 * created or playback is stopped. Music switches fade out and in with DOTween, independent of
 * timeScale.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

//controlls all sound mechanism of the game

namespace MelteVan
{
    /// <summary>
    /// Name and clip pair, looked up by name, ignoring case, in GetClipByName.
    /// </summary>
    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip audioClip;
    }

    public class SoundManager : Singleton<SoundManager>
    {
        /// <summary>
        /// Effect sources owned by this manager; each is removed and destroyed once it has stopped
        /// playing.
        /// </summary>
        private readonly List<AudioSource> audioSources = new List<AudioSource>();
        /// <summary>
        /// Other scene AudioSources, kept in line with the global sound mute and volume.
        /// </summary>
        private List<AudioSource> standAloneAudioSources = new List<AudioSource>();
        private AudioSource musicSource;
        /// <summary>
        /// Both start muted until the setters are called.
        /// </summary>
        private bool muteSound = true;
        private bool muteMusic = true;
        private float musicVolume = 0.3f;
        private float soundVolume = 0.5f;
        private const float minPitch = 0.8f;

        /// <summary>
        /// Created on first access, so all music calls share one source.
        /// </summary>
        public AudioSource MusicSource => musicSource ? musicSource : (musicSource = gameObject.AddComponent<AudioSource>());

        public delegate void SoundManagerEventHandler();

        public event SoundManagerEventHandler EventSoundVolumeChanged;


        //global volume settings
        public float SoundVolume
        {
            get => soundVolume;
            set
            {
                soundVolume = value;
                DoozyUI.UIManager.Soundy.masterVolume = value;
                // Standalone sources get the raw global volume, while SoundVolumeControl listeners
                // scale their own base volume.
                UpdateStandAloneAudioSources();
                EventSoundVolumeChanged?.Invoke();
            }
        }

        public float MusicVolume
        {
            get => musicVolume;
            set
            {
                musicVolume = value;
                MusicSource.volume = value;
            }
        }

        //global mute settings
        public bool MuteSound
        {
            get => muteSound;
            set
            {
                DoozyUI.UIManager.Instance.isSoundOn = !value;
                // Updates this manager's effect sources; the standalone sources follow after the
                // field is stored.
                UpdateMuteSoundStatus(value);
                muteSound = value;
                UpdateStandAloneAudioSources();
                EventSoundVolumeChanged?.Invoke();
            }
        }

        public bool MuteMusic
        {
            get => muteMusic;
            set
            {
                DoozyUI.UIManager.Instance.isMusicOn = !value;
                MusicSource.mute = value;
                muteMusic = value;
            }
        }

        private void OnEnable()
        {
            // Without the game manager, no scene-load hook is installed, so standalone sources are
            // never collected.
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;

            SceneManager.sceneLoaded += FillStandAloneAudioSources;
            CheckAsserts();
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= FillStandAloneAudioSources;
        }

        private void CheckAsserts()
        {
        }

        private void FillStandAloneAudioSources(Scene scene, LoadSceneMode mode)
        {
            standAloneAudioSources.Clear();
            // This object is excluded so that the music and effect sources are not counted.
            standAloneAudioSources = FindObjectsOfType<AudioSource>().Where(source => source.gameObject != gameObject)
                .ToList();
            UpdateStandAloneAudioSources();
        }

        private void UpdateStandAloneAudioSources()
        {
            foreach (var audioSource in standAloneAudioSources)
            {
                audioSource.mute = MuteSound;
                audioSource.volume = SoundVolume;
            }
        }

        public void StopPlayMusic(float fadeDuration)
        {
            // After the fade, the source is stopped and set back to MusicVolume so it is not left
            // at 0.
            MusicSource.DOFade(0, fadeDuration).SetUpdate(true).OnComplete(() =>
            {
                MusicSource.Stop();
                MusicSource.volume = MusicVolume;
            });
        }

        public void PlayMusic(AudioClip clip, float mixDuration = 0)
        {
            // Two-step crossfade: while a clip is set and audible, fade out over half the duration
            // and then call again; the volume is now 0, so the second call fades in. Example:
            // mixDuration 5 gives 2.5 s out and 2.5 s in. With mixDuration 0 the clip switches at
            // once.
            if (!MuteMusic && MusicSource.clip != null && mixDuration > 0 && MusicSource.volume > 0)
            {
                MusicSource.DOFade(0, mixDuration / 2).SetUpdate(true)
                    .OnComplete(() => { PlayMusic(clip, mixDuration); });
                return;
            }

            MusicSource.Stop();
            MusicSource.volume = 0;
            MusicSource.mute = MuteMusic;
            MusicSource.clip = clip;
            MusicSource.DOFade(MusicVolume, mixDuration / 2).SetUpdate(true);
            MusicSource.Play();
        }

        public AudioSource PlaySingleRandom(string[] clipNames, int additionalVolume = 0)
        {
            if (MuteSound) return new AudioSource();

            // The upper bound is exclusive, so the index is 0 to Length - 1.
            int randomIndex = Random.Range(0, clipNames.Length);
            AudioClip randomClip = GetClipByName(clipNames[randomIndex]);

            return PlaySingle(randomClip, additionalVolume);
        }

        public AudioSource PlaySingleRandom(AudioClip[] clips, int additionalVolume = 0)
        {
            if (MuteSound) return new AudioSource();

            int randomIndex = Random.Range(0, clips.Length);
            AudioClip randomClip = clips[randomIndex];

            return PlaySingle(randomClip, additionalVolume);
        }

        public AudioSource PlaySingle(string clipName, int additionalVolume = 0)
        {
            AudioClip clip = Settings.soundLibrary.GetSfxAudioClip(clipName);
            return MuteSound ? new AudioSource() : PlaySingle(clip, additionalVolume);
        }

        public AudioSource PlaySingle(AudioClip clip, int additionalVolume = 0)
        {
            if (MuteSound) return new AudioSource();
            DeletePlayedAudioSources();
            var source = gameObject.AddComponent<AudioSource>();
            source.mute = MuteSound;
            audioSources.Add(source);
            source.clip = clip;
            // additionalVolume is a percentage of SoundVolume. Example: 0.5 with +20 gives 0.5 +
            // 20 * 0.5 / 100 = 0.6.
            source.volume = SoundVolume + additionalVolume * SoundVolume / 100;
            source.pitch = GetPitch();
            source.Play();
            return source;
        }

        private float GetPitch()
        {
            // Pitch follows timeScale but never drops below 0.8. Example: timeScale 0.5 gives 0.8,
            // and 1.5 gives 1.5.
            return Time.timeScale < minPitch ? minPitch : Time.timeScale;
        }

        private void UpdateMuteSoundStatus(bool value)
        {
            foreach (var audioSource in audioSources)
            {
                audioSource.mute = value;
            }
        }

        public AudioClip GetClipByName(string clipName)
        {
            if (string.IsNullOrEmpty(clipName)) return null;
            // The first entry whose name matches, ignoring case, wins.
            Sound result = Settings.soundLibrary.sfxs.FirstOrDefault(s => string.Equals(s.name, clipName,
                System.StringComparison.CurrentCultureIgnoreCase));

            if (result != null) return result.audioClip;

            Log.Error("Clip with name {0} not found in SoundManager", clipName);
            return null;
        }

        /// <summary>
        /// A looping source keeps playing, so the clean-up sweep keeps it until StopPlay or
        /// StopPlayAllSfx stops it.
        /// </summary>
        public AudioSource PlayLoop(AudioClip clip, float additionalVolume = 0)
        {
            DeletePlayedAudioSources();
            var source = gameObject.AddComponent<AudioSource>();
            source.mute = MuteSound;
            audioSources.Add(source);
            source.clip = clip;
            source.volume = SoundVolume + additionalVolume * SoundVolume / 100;
            source.loop = true;
            source.pitch = GetPitch();
            source.Play();
            return source;
        }

        /// <summary>
        /// Once stopped, the source no longer plays, and the sweep removes and destroys it if this
        /// manager owns it.
        /// </summary>
        public void StopPlay(AudioSource audioSource)
        {
            if (audioSource == null)
                return;
            audioSource.Stop();
            DeletePlayedAudioSources();
        }

        public void StopPlayAllSfx()
        {
            foreach (AudioSource audioSource in audioSources)
            {
                audioSource.Stop();
            }

            DeletePlayedAudioSources();
        }

        private void DeletePlayedAudioSources()
        {
            // ToList copies the matches first so the list can be changed while looping over them.
            var notPlayingSources =
                audioSources.Where(source => !source.isPlaying).ToList();

            foreach (var notPlayingSource in notPlayingSources)
            {
                audioSources.Remove(notPlayingSource);
                Destroy(notPlayingSource);
            }
        }

        public void DisableSound(float fadeTime = 1)
        {
            foreach (var source in audioSources)
            {
                // Effects and music fade to silence and then mute; their volumes stay at 0 until
                // EnableSound.
                source.DOFade(0, fadeTime).SetUpdate(true).OnComplete(() => { source.mute = true; });
            }

            MusicSource.DOFade(0, fadeTime).SetUpdate(true).OnComplete(() => { MusicSource.mute = true; });
        }

        public void EnableSound(float fadeTime = 1f)
        {
            foreach (var source in audioSources)
            {
                // Restores the stored mute flags and fades back to the configured volumes.
                source.mute = muteSound;
                source.DOFade(soundVolume, fadeTime).SetUpdate(true);
            }

            MusicSource.mute = muteMusic;
            MusicSource.DOFade(musicVolume, fadeTime).SetUpdate(true);
        }
    }
}
