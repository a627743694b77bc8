/*
 * Plays a random track from the music array after each scene load and keeps playing new tracks
 * back to back. Each next switch waits the clip length plus the fade time in real time and then
 * repeats. A new scene load cancels the pending switch first.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// play music with fade out-in

namespace MelteVan
{
    public class SoundManager_LevelMusic : MonoBehaviour
    {
        [SerializeField] protected float musicMixDuration = 5;
        [SerializeField] protected float musicStartDuration = 5;
        public AudioClip[] music;
        private AudioClip lastMusicTrack;

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // Cancels the pending timer so that two schedules never run at once.
            StopAllCoroutines();
            PlaySceneMusic();
        }

        private void PlaySceneMusic()
        {
            if (music.Length == 0) return;

            lastMusicTrack = GetNextMusicTrack();

            // Example: a 120 s clip with a 5 s mix schedules the next switch after 125 s.
            float duration = lastMusicTrack.length;

            // Crossfade from a playing track, or a plain fade-in when music is silent.
            if (Singleton<SoundManager>.Instance.MusicSource.isPlaying)
            {
                Singleton<SoundManager>.Instance.PlayMusic(lastMusicTrack, musicMixDuration);
                duration += musicMixDuration;
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayMusic(lastMusicTrack, musicStartDuration);
                duration += musicStartDuration;
            }

            StartCoroutine(PlayNextTrack(duration));
        }

        private AudioClip GetNextMusicTrack()
        {
            if (music.Length == 1) return music[0];

            // Skips the track just played; with tracks A, B and C after A, the next is B or C.
            var clips = music.Where(m => m != lastMusicTrack).ToArray();
            return clips[Random.Range(0, clips.Length)];
        }

        private IEnumerator PlayNextTrack(float delay)
        {
            // Real time, so pausing through timeScale does not delay the switch.
            yield return new WaitForSecondsRealtime(delay);

            PlaySceneMusic();
        }
    }
}
