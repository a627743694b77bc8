using System;
using UnityEngine;

namespace MelteVan {
	/// <summary>
	/// Event hub for one quest. Trackers report progress through it and the UI listens to it. Every
	/// Call method does nothing when no handler is subscribed.
	/// </summary>
	public class Quest_Master : MonoBehaviour {
		public event Action EventQuestCompleted;
		public event Action EventUpdateQuestUI;
		//<is daily quest method was called - tells us what quest type should we use so Quest_Config can be chacked
		public event Action<int> EventSetUpDailyQuest;
		//<method for incremeting quest values
		public event Action<int> EventIncrementValue;
		public event Action<int> EventSetValue;
		//<called when quests should be reset
		public event Action EventReset;

		#region  PUBLIC

		public void CallEventQuestCompleted() {
			if (EventQuestCompleted != null) {
				EventQuestCompleted();
			}
		}

		public void CallEventSetUpDailyQuest(int questIndex) {
			if (EventSetUpDailyQuest != null) {
				EventSetUpDailyQuest(questIndex);
			}
		}

		/// <summary>
		/// The default step is one. Quest_Gold passes the picked-up amount instead.
		/// </summary>
		public void CallEventIncrementValue(int value = 1) {
			if (EventIncrementValue != null) {
				EventIncrementValue(value);
			}
		}

		/// <summary>
		/// Replaces the value instead of adding to it, as Quest_Miles does with the mileage of a
		/// failed run.
		/// </summary>
		public void CallEventSetValue(int value) {
			if (EventSetValue != null) {
				EventSetValue(value);
			}
		}

		public void CallEventUpdateQuestUI() {
			if (EventUpdateQuestUI != null) {
				EventUpdateQuestUI();
			}
		}
		public void CallEventReset() {
			if (EventReset != null) {
				EventReset();
			}
		}
		#endregion
	}
}
