/*
 * Draws one daily quest's row in the quests window from the sibling Quest_Config.
 * EventSetUpDailyQuest picks the QuestRefs row that belongs to this quest and resets its look.
 * EventUpdateQuestUI then fills in the objectives, reward and progress text, and marks the row
 * when the quest is completed. The row has to be picked first, because UpdateQuestUI writes
 * through questRefs. Numbers are formatted according to the config's objectives type: time,
 * integer or percent.
 */
using System;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
	[RequireComponent(typeof(Quest_Master))]
	[RequireComponent(typeof(Quest_Config))]
	public class Quest_UpdateUI : MonoBehaviour {
		public Sprite checkMarkCompleted;
		public Sprite checkMarkFailed;
		Quest_Config questConfig;
		Quest_Master questMaster;
		/// <summary>
		/// Assigned only by UpdateQuestRefs, so it stays null until a daily quest has been set up
		/// for this component.
		/// </summary>
		QuestRefs questRefs;

		private void OnEnable() {
			SetInitialReferences();
			questMaster.EventUpdateQuestUI += UpdateQuestUI;
			questMaster.EventSetUpDailyQuest += UpdateQuestRefs;
		}

		private void OnDisable() {
			questMaster.EventUpdateQuestUI -= UpdateQuestUI;
			questMaster.EventSetUpDailyQuest -= UpdateQuestRefs;
		}

		void UpdateQuestRefs(int questIndex) {
			QuestsWindowRefs questsWindowRefs = SceneReferences.GetReference<QuestsWindowRefs>();
			// If the quests window is not in the scene, the current row and its look stay as they
			// are.
			if (questsWindowRefs == null) {
				return;
			}
			// The quest is matched by its questIndex, and its position in the saved daily list
			// selects the row. For example, questIndex 7 stored second in dailyQuests uses
			// quests[1].
			DailyQuestState questState = GameState.saveData.dailyQuests.FirstOrDefault(q => q.questIndex == questIndex);
			if (questState == null) {
				Debug.LogError("Quest not found in daily quests");
				return;
			}
			int todaysQuestIndex = GameState.saveData.dailyQuests.IndexOf(questState);
			questRefs = questsWindowRefs.quests[todaysQuestIndex];
			SetUpQuestUI();
		}

		void SetInitialReferences() {
			questMaster = GetComponent<Quest_Master>();
			questConfig = GetComponent<Quest_Config>();
		}

		void UpdateQuestUI() {
			questRefs.objectivesText.text = GetQuestObjectives();
			questRefs.rewardText.text = GetRewardText();
			questRefs.progressText.text = GetQuestResults();
			UpdateQuestColorAndMarks();
		}

		string GetRewardText() {
			// The reward number is followed by an inline TextMeshPro sprite tag, so a reward of 50
			// becomes "50<sprite=2>".
			return questConfig.reward + "<sprite=2>";
		}

		void UpdateQuestColorAndMarks() {
			// Only the completed state changes the colours and shows the check mark; otherwise the
			// normal look set by SetUpQuestUI stays.
			if (questConfig.questCompleted) {
				questRefs.objectivesText.color = Settings.gameSettings.completedQuestColor;
				questRefs.progressText.color = Settings.gameSettings.completedQuestColor;
				questRefs.rewardText.color = Settings.gameSettings.completedQuestColor;
				questRefs.checkMark.sprite = checkMarkCompleted;
				questRefs.checkMark.gameObject.SetActive(true);
			}
		}

		public string GetQuestObjectives() {
			// The localization term is "Quests/" followed by the quest name.
			LocalizedString objectives = "Quests/" + questConfig.questName;
			// When the term yields no text, the label shows a message naming the quest instead of
			// staying blank.
			if (string.IsNullOrEmpty(objectives)) {
				return "Quest " + questConfig.questName + " doesn't have localized term of Objectives";
			}
			string str = objectives.ToString();
			if (!str.Contains("{0}")) { //Means no formatting needed
				return str;
			}
			// The {0} slot gets the target formatted like the progress, so a Time quest with a
			// target of 90 reads "01:30".
			return string.Format(str, GetFormattedResult(questConfig.questObjectivesNumber));
		}

		string GetQuestResults() {
			// Current and target use the same format; an Int quest at 3.7 of 10 shows "3/10".
			return GetFormattedResult(questConfig.currentValue) + "/" + GetFormattedResult(questConfig.questObjectivesNumber);
		}

		/// <summary>
		/// Every numeric case floors the value rather than rounding it.
		/// </summary>
		string GetFormattedResult(float result) {
			switch (questConfig.questObjectivesType) {
				case QuestObjectivesType.Time:
					// Seconds are split into zero-padded minutes and seconds: 125 gives 2 and 5,
					// shown as "02:05"; minutes past 99 show more digits.
					int mins = Mathf.FloorToInt(result / 60);
					int secs = Mathf.FloorToInt(result % 60);
					return mins.ToString("00") + ":" + secs.ToString("00");
				case QuestObjectivesType.Int:
					return Mathf.FloorToInt(result).ToString();
				case QuestObjectivesType.Proc:
					// The floored value gets a percent sign, so 42.9 gives "42%".
					return Mathf.FloorToInt(result) + "%";
				case QuestObjectivesType.None:
					// A null result becomes empty in concatenation and in string.Format, so the
					// progress text reads just "/".
					return null;
			}
			// Reached only for enum values that have no case above.
			return "";
		}

		void SetUpQuestUI() {
			// Returns the row to its unfinished look: the check mark is hidden and all three texts
			// take the normal colour, so a completed style set earlier is cleared.
			questRefs.checkMark.gameObject.SetActive(false);
			questRefs.objectivesText.color = Settings.gameSettings.normalQuestColor;
			questRefs.progressText.color = Settings.gameSettings.normalQuestColor;
			questRefs.rewardText.color = Settings.gameSettings.normalQuestColor;
		}
	}
}
