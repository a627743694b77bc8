/*
 * Plays dragon sounds in answer to Dragon_Master's EventPlaySound and EventPlayStepSound. Start
 * creates one AudioSource per clip, in clip order, so a sound index picks both its clip and its
 * own source. Playing one clip therefore never cuts off a different one. Step sounds rotate
 * through their clips. Mute and volume are read from SoundManager at each play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Dragon_Sounds : MonoBehaviour
    {
        [SerializeField] protected AudioClip[] stepSounds;
        [SerializeField] protected AudioClip[] dragonSounds;

        /// <summary>
        /// This index cycles from 0 to stepSounds.Length - 1; with 3 clips, steps play 0, 1, 2, 0
        /// and so on.
        /// </summary>
        private int stepIndex = 0;

        /// <summary>
        /// With linear rolloff, a sound is at full volume within 20 units and falls to silence at
        /// 50. A spatialBlend of 1 makes it fully 3D.
        /// </summary>
        private const float minDistance = 20;
        private const float maxDistance = 50;
        private const float spatialBlend = 1f;

        private List<AudioSource> audioSources;
        private List<AudioSource> stepAudioSources;

        private void OnEnable()
        {
            // The source lists are only built in Start, so the handlers need Start to have run
            // before either event fires.
            MasterSingleton<Dragon_Master>.Instance.EventPlaySound += PlaySound;
            MasterSingleton<Dragon_Master>.Instance.EventPlayStepSound += PlayStepSound;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventPlaySound -= PlaySound;
            MasterSingleton<Dragon_Master>.Instance.EventPlayStepSound -= PlayStepSound;
        }

        private void Start()
        {
            CreateAudioSources();
        }

        private void PlaySound(int soundIndex)
        {
            // The index must be below dragonSounds.Length; Dragon_Grow passes 1, which needs at
            // least two clips.
            Play3DSound(audioSources[soundIndex], dragonSounds[soundIndex]);
        }

        private void PlayStepSound()
        {
            Play3DSound(stepAudioSources[stepIndex], stepSounds[stepIndex]);

            stepIndex++;
            if (stepIndex == stepSounds.Length)
                stepIndex = 0;
        }

        private void Play3DSound(AudioSource audioSource, AudioClip audioClip)
        {
            // Stopping first makes a repeated request restart the clip from the beginning instead
            // of being ignored.
            audioSource.Stop();
            audioSource.clip = audioClip;
            audioSource.mute = Singleton<SoundManager>.Instance.MuteSound;
            audioSource.volume = Singleton<SoundManager>.Instance.SoundVolume;
            audioSource.Play();
        }

        /// <summary>
        /// The sources are added in the same order as the clip arrays; the index pairing in
        /// PlaySound and PlayStepSound depends on that.
        /// </summary>
        private void CreateAudioSources()
        {
            audioSources = new List<AudioSource>();
            foreach (var audioClip in dragonSounds)
            {
                audioSources.Add(AddAudioSource());
            }

            stepAudioSources = new List<AudioSource>();
            foreach (var stepSound in stepSounds)
            {
                stepAudioSources.Add(AddAudioSource());
            }
        }

        private AudioSource AddAudioSource()
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.rolloffMode = AudioRolloffMode.Linear;
            source.minDistance = minDistance;
            source.maxDistance = maxDistance;
            source.spatialBlend = spatialBlend;
            source.playOnAwake = false;
            source.spread = 90f;

            return source;
        }
    }
}
