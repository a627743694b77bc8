using System;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Sound effects played by name (item pick up and use sounds), held by the Settings component.
    /// </summary>
    public class SoundLibrary : ScriptableObject
    {
        public Sound[] sfxs = new Sound[0];

        public AudioClip GetSfxAudioClip(string clipName)
        {
            if (string.IsNullOrEmpty(clipName))
            {
                return null;
            }

            // Matched ignoring case, and the first entry wins on duplicate names. An unknown name
            // logs a warning. A null or empty name returns null without one.
            var sound = sfxs.FirstOrDefault(s => string.Equals(s.name, clipName, StringComparison.OrdinalIgnoreCase));
            if (sound == null)
            {
                Log.Warning("Sound {0} not found in SoundLibrary", clipName);
                return null;
            }

            return sound.audioClip;
        }
    }
}
