/*
 * Plays a trap's sounds as 3D audio on AudioSources it adds to its own GameObject, one per entry
 * in sounds, so sounds[i] always plays on source i. Trap_Master events choose a sound by index, or
 * at random from a given list of indices. Stop requests, trap deactivation and a failed level fade
 * out every source that holds a clip over that sound's stopFadeDuration, then stop it and clear
 * the clip. Enabling clears clips and looping so a reused object starts silent, and disabling also
 * fades everything out.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	public class Trap_Audio : MonoBehaviour
	{
		[SerializeField]
		protected TrapSound[] sounds;
		[SerializeField]
		protected float minDistance = 25f;
		[SerializeField]
		protected float maxDistance = 45f;

		/// <summary>
		/// Index-aligned with sounds, and that alignment is how StopTrapSound finds each source's
		/// fade duration.
		/// </summary>
		private List<AudioSource> trapAudioSources;

		private Trap_Master trapMaster;
		/// <summary>
		/// A spatial blend of 1 makes every source fully 3D.
		/// </summary>
		private const float spatialBlend = 1f;

		private TrapSound lastTrapSound;

		#region Unity methods

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			trapMaster.EventPlayTrapSound += PlayTrapSound;
			trapMaster.EventPlayRandomTrapSound += PlayRandomTrapSound;
			trapMaster.EventStopTrapSound += StopTrapSound;
			trapMaster.EventDeactivateTrap += StopTrapSound;
			MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed += StopTrapSound;
			ResetAudioSource();
		}

		private void OnDisable()
		{
			trapMaster.EventPlayTrapSound -= PlayTrapSound;
			trapMaster.EventPlayRandomTrapSound -= PlayRandomTrapSound;
			trapMaster.EventStopTrapSound -= StopTrapSound;
			trapMaster.EventDeactivateTrap -= StopTrapSound;
			if (MasterSingleton<LevelManager_Master>.Instance != null)
			{
				MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed -= StopTrapSound;
			}
			StopTrapSound();
		}

		#endregion

		#region Custom methods

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			// Sources are created once in Awake, so re-enabling the object does not add more.
			CreateAudioSources();
		}

		private void ResetAudioSource()
		{
			foreach (AudioSource audioSource in trapAudioSources)
			{
				audioSource.clip = null;
				audioSource.loop = false;
			}
			lastTrapSound = null;
		}

		private void CreateAudioSources()
		{
			trapAudioSources = new List<AudioSource>();
			foreach (TrapSound _ in sounds)
			{
				AudioSource audioSource = AddAudioSource();
				trapAudioSources.Add(audioSource);
			}
		}

		/// <summary>
		/// Adds the audio source with default settings.
		/// </summary>
		/// <returns>The audio source.</returns>
		private AudioSource AddAudioSource()
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();

			// Linear rolloff keeps full volume within minDistance (25 by default) and fades to
			// silence at maxDistance (45 by default).
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.minDistance = minDistance;
			audioSource.maxDistance = maxDistance;
			audioSource.spatialBlend = spatialBlend;
			audioSource.playOnAwake = false;

			return audioSource;
		}

		private void PlayRandomTrapSound(int[] trapSoundIndexs)
		{
			// With indices {2, 5}, Random.Range(0, 2) returns 0 or 1, so sound 2 or sound 5 plays.
			int index = UnityEngine.Random.Range(0, trapSoundIndexs.Length);
			PlayTrapSound(trapSoundIndexs[index]);
		}

		private void PlayTrapSound(int trapSoundIndex)
		{
			Play3DSound(trapAudioSources[trapSoundIndex], sounds[trapSoundIndex]);
		}

		private void Play3DSound(AudioSource audioSource, TrapSound trapSound)
		{
			// Killing the running fade first keeps an earlier stop's OnComplete from stopping the
			// source and clearing the new clip.
			audioSource.DOKill();
			audioSource.Stop();

			lastTrapSound = trapSound;

			audioSource.clip = trapSound.audioClip;
			audioSource.mute = Singleton<SoundManager>.Instance.MuteSound;
			// soundAdjustment is a percentage of the global volume. With SoundVolume 0.8 and an
			// adjustment of -25, the result is 0.8 - 0.2 = 0.6.
			audioSource.volume = Singleton<SoundManager>.Instance.SoundVolume + (trapSound.soundAdjustment * Singleton<SoundManager>.Instance.SoundVolume / 100f);
			audioSource.loop = trapSound.loop;
			audioSource.Play();
		}

		private void StopTrapSound()
		{
			foreach (AudioSource trapAudioSource in trapAudioSources)
			{
				// A source without a clip is not playing anything since the last reset or stop, so
				// it is skipped.
				if (trapAudioSource.clip != null)
				{
					trapAudioSource.DOFade(0f, sounds[trapAudioSources.IndexOf(trapAudioSource)].stopFadeDuration).OnComplete(() =>
					{
						// The fade can finish after this component is destroyed. A destroyed Unity
						// object compares equal to false, so the callback logs and returns.
						if (this == false)
						{
							Log.DebugLog("Object Trap_Sound was destoyed");
							return;
						}

						if (trapAudioSource == null)
						{
							return;
						}

						trapAudioSource.Stop();
						trapAudioSource.clip = null;
					});
				}
			}
		}

		#endregion
	}

	[Serializable]
	public class TrapSound
	{
		public AudioClip audioClip;
		public int soundAdjustment;
		public bool loop;
		public float stopFadeDuration;
	}
}
