/*
 * Handles the end of a successful level. On the level-complete event it removes the active scroll,
 * disables the dragon, sets the play window to its completed state, grants an achievement where it
 * applies and saves. It then shows either a final screen or the play window followed by the level
 * results. It also listens for UI button clicks, so a "CloseNote" click requests the results while
 * the level is not failed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.Events;

using DG.Tweening;

using DoozyUI;
using TMPro;
using I2.Loc;


namespace MelteVan
{
	public class LevelManager_LevelComplete : MonoBehaviour
	{
		#region fields

		[SerializeField]
		protected Animator finalScreenAnimator = null;

		[SerializeField]
		protected AudioClip levelCompleteSound = null;

		/// <summary>
		/// Name and category of the play window's UIElement, used to show that window through
		/// UIManager; they stay null if the element is missing, which CheckAsserts reports.
		/// </summary>
		private string elementName;
		private string elementCategory;
		private PlayWindowRefs playWindowRefs = null;
		private InfoPanelRefs infoPanelRefs = null;

		#endregion




		#region MonoBehaviour

		private void OnEnable()
		{
			SetInitialReferences();
			CheckAsserts();

			MasterSingleton<LevelManager_Master>.Instance.EventLevelComplete += LevelComplete;
			MasterSingleton<GameManager_Master>.Instance.EventUIButtonClicked += OnButtonClick;
		}

		private void OnDisable()
		{
			// Each singleton is checked separately because either may already be destroyed at
			// teardown.
			if (MasterSingleton<GameManager_Master>.Instance != null)
				MasterSingleton<GameManager_Master>.Instance.EventUIButtonClicked -= OnButtonClick;

			if (MasterSingleton<LevelManager_Master>.Instance == null) return;

			MasterSingleton<LevelManager_Master>.Instance.EventLevelComplete -= LevelComplete;
		}

		#endregion




		#region methods

		private void SetInitialReferences()
		{
			playWindowRefs = SceneReferences.GetReference<PlayWindowRefs>();
			infoPanelRefs = SceneReferences.GetReference<InfoPanelRefs>();

			var element = playWindowRefs.GetComponent<UIElement>();
			if (element != null)
			{
				elementName = element.elementName;
				elementCategory = element.elementCategory;
			}
		}

		public void OnButtonClick(string buttonName)
		{
			if (MasterSingleton<LevelManager_Master>.Instance.levelFailed) return;

			switch (buttonName)
			{
				case "CloseNote":
					MasterSingleton<LevelManager_Master>.Instance.CallEventShowLevelResults();
					break;
			}
		}

		private void CheckAsserts()
		{
			Debug.Assert(elementName != null);
			Debug.Assert(elementCategory != null);
			Debug.Assert(playWindowRefs != null);
			Debug.Assert(infoPanelRefs != null);
		}

		private void LevelComplete()
		{
			infoPanelRefs.activeScroll.CallEventDestroyScroll();

			MasterSingleton<Dragon_Master>.Instance.CallEventDisableDragon();

			PrepareWindow();
			playWindowRefs.titleText.text = ScriptLocalization.Unsorted.Level_Complete;
			EarnAchievements();

			// Episode 0, level 1 is treated as the tutorial level. It records completion and sends
			// two analytics events instead of revealing the next-level button.
			if (GameState.currentEpisodeIndex == 0 && GameState.currentLevelIndex == 1)
			{
				SaveTutorialLevelComplete();
				Singleton<IntegrationManager_Master>.Instance.CallEventSendAdjustEvent(AdjustTokens.TutorialComletion);
				Singleton<IntegrationManager_Master>.Instance.CallEventFacebookLogEvent("fb_mobile_tutorial_completion");
			}
			else
			{
				playWindowRefs.nextLevelButton.transform.parent.gameObject.SetActive(true);
			}
			Singleton<SocialManager_Master>.Instance.CallEventSaveData();

			// The last level of an episode shows the final screen first; the play window and
			// results follow only after it is clicked.
			if (GameState.currentLevelIndex == GameState.LevelsPerEpisode)
			{
				ShowFinalScreen();
				return;
			}

			ShowPlayWindow();
			MasterSingleton<LevelManager_Master>.Instance.CallEventShowLevelResults();
		}

		private void ShowPlayWindow()
		{
			UIManager.ShowUiElement(elementName, elementCategory);
			Singleton<SoundManager>.Instance.PlaySingle(levelCompleteSound);
		}

		private void ShowFinalScreen()
		{
			finalScreenAnimator.GetComponent<Button>().onClick.AddListener(OnFinalScreenClick);
			finalScreenAnimator.gameObject.SetActive(true);
		}

		private void OnFinalScreenClick()
		{
			finalScreenAnimator.gameObject.SetActive(false);
			ShowPlayWindow();
			MasterSingleton<LevelManager_Master>.Instance.CallEventShowLevelResults();
		}

		private void SaveTutorialLevelComplete()
		{
			// Completion is saved only when the active scene's build index is 4.
			if (SceneManager.GetActiveScene().buildIndex != 4) return;

			Debug.Log("SaveTutorialLevelComplete");
			GameState.saveData.tutorialFinished = true;
		}

		private void EarnAchievements()
		{
			// Earned at or past the episode's last level index, or at any level in an episode
			// whose index is above 1.
			if (GameState.currentLevelIndex >= GameState.LevelsPerEpisode || GameState.currentEpisodeIndex > 1)
				MasterSingleton<Achievements_Master>.Instance.CallEventEarnAchievement("Invulnerable");
		}

		private void PrepareWindow()
		{
			playWindowRefs.buttonsPanel.SetActive(false);
			playWindowRefs.resultsScroll.gameObject.SetActive(false);
		}
		#endregion
	}
}
