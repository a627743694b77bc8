/*
 * Scales the AudioSource on the same object by the global sound volume and copies the global mute
 * flag whenever SoundManager raises EventSoundVolumeChanged.
 */
using UnityEngine;

namespace MelteVan
{
    public class SoundVolumeControl : MonoBehaviour
    {
        private AudioSource audioSource;
        private float originalSoundVolume;

        private void OnEnable()
        {
            audioSource = GetComponent<AudioSource>();
            // The inspector volume is captured once as the base and an AudioSource is required;
            // nothing is applied until the first change event.
            originalSoundVolume = audioSource.volume;
            Singleton<SoundManager>.Instance.EventSoundVolumeChanged += SoundVolumeChanged;
        }

        private void OnDisable()
        {
            if (Singleton<SoundManager>.Instance != null)
                Singleton<SoundManager>.Instance.EventSoundVolumeChanged -= SoundVolumeChanged;
        }

        private void SoundVolumeChanged()
        {
            if (audioSource != null)
            {
                // Example: a base of 0.8 with a global volume of 0.5 gives 0.4.
                audioSource.volume = originalSoundVolume * Singleton<SoundManager>.Instance.SoundVolume;
                audioSource.mute = Singleton<SoundManager>.Instance.MuteSound;
            }
        }
    }
}
