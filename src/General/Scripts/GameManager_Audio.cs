/*
 * Keeps the SoundManager's sound and music mute flags in step with two switch buttons in the
 * settings window and with PlayerPrefs. OnEnable looks up the switches and subscribes to the
 * master's update and save events. Start then loads the stored flags and sets the switches to
 * match. When a switch changes, UpdateAudioState copies the switch states into the SoundManager
 * and saves them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace MelteVan{
	public class GameManager_Audio : MonoBehaviour {

        SettingsWindowRefs settingsWindowRefs;
        SwitchButton soundSwitchButton, musicSwitchButton;

        /// <summary>
        /// A switch counts as pressed when it is off, which here means that channel is muted.
        /// </summary>
        bool IsSoundButtonPressed
        {
            get { return soundSwitchButton.isOn == false; }
        }

        bool IsMusicButtonPressed
        {
            get { return musicSwitchButton.isOn == false; }
        }

        void OnEnable()
        {
            // The switches are looked up before subscribing, so the handlers never run against
            // unset references.
            SetInitialReferences();
            MasterSingleton<GameManager_Master>.Instance.EventUpdateAudioState += UpdateAudioState;
            MasterSingleton<GameManager_Master>.Instance.EventSaveCurrentAudioStates += SaveAudioPrefs;
        }

        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;
            MasterSingleton<GameManager_Master>.Instance.EventUpdateAudioState -= UpdateAudioState;
            MasterSingleton<GameManager_Master>.Instance.EventSaveCurrentAudioStates -= SaveAudioPrefs;
        }

        void Start()
        {
            // Runs after OnEnable, so the switch references already exist when the saved states
            // are applied.
            LoadAudioPrefs();
        }

        void SetInitialReferences()
        {
            settingsWindowRefs = SceneReferences.GetReference<SettingsWindowRefs>();
            soundSwitchButton = settingsWindowRefs.soundSwitchButton;
            musicSwitchButton = settingsWindowRefs.musicSwitchButton;
        }

        void LoadAudioPrefs()
        {
			// A missing key reads as 0, meaning not muted. A stored 1 mutes sound and turns the
			// switch off.
			var soundState = PlayerPrefs.GetInt(GamePrefs.SoundMute.ToString(), 0);
            SoundManager.Instance.MuteSound = Convert.ToBoolean(soundState);
            soundSwitchButton.isOn = !SoundManager.Instance.MuteSound;
			var musicState = PlayerPrefs.GetInt(GamePrefs.MusicMute.ToString(), 0);
            SoundManager.Instance.MuteMusic = Convert.ToBoolean(musicState);
            musicSwitchButton.isOn = !SoundManager.Instance.MuteMusic;
        }

        void UpdateAudioState()
        {
            // A muted channel is the inverse of its switch, so a switch that is on means that
            // channel plays.
            SoundManager.Instance.MuteSound = !soundSwitchButton.IsOn;
            SoundManager.Instance.MuteMusic = !musicSwitchButton.IsOn;
            SaveAudioPrefs();
        }

        void SaveAudioPrefs()
        {
			PlayerPrefs.SetInt(GamePrefs.MusicMute.ToString(), Convert.ToInt32(SoundManager.Instance.MuteMusic));
			PlayerPrefs.SetInt(GamePrefs.SoundMute.ToString(), Convert.ToInt32(SoundManager.Instance.MuteSound));
			// Two more keys store the inverse flags: soundState is 1 when sound is on and 0 when
			// it is muted.
			PlayerPrefs.SetInt ("soundState", Convert.ToInt32 (!SoundManager.Instance.MuteSound));
			PlayerPrefs.SetInt ("musicState", Convert.ToInt32 (!SoundManager.Instance.MuteMusic));
            // Flushes all four keys to disk at once.
            PlayerPrefs.Save();
        }
    }
}
