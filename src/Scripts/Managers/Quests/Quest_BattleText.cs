/*
 * Shows a one-time floating message when the sibling Quest_Master reports a completed quest.
 * References are fetched in OnEnable before subscribing. The text joins the objectives from
 * Quest_UpdateUI with the localized completed label and is placed just below the score and gold
 * panel.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Quest_Master))]
    [RequireComponent(typeof(Quest_UpdateUI))]
    public class Quest_BattleText : MonoBehaviour
    {
        private Quest_Master questMaster;
        private Quest_UpdateUI questUpdateUI;
        /// <summary>
        /// Set after the first message, so later completion events on this component show nothing
        /// more.
        /// </summary>
        private bool battleTextShown;

        private InfoPanelRefs infoPanelRefs;

        private void OnEnable()
        {
            SetInitialReferences();
            questMaster.EventQuestCompleted += QuestCompleted;
        }

        private void OnDisable()
        {
            questMaster.EventQuestCompleted -= QuestCompleted;
        }

        private void SetInitialReferences()
        {
            questMaster = GetComponent<Quest_Master>();
            questUpdateUI = GetComponent<Quest_UpdateUI>();

            infoPanelRefs = SceneReferences.GetReference<InfoPanelRefs>();
        }

        private void QuestCompleted()
        {
            // Nothing is shown once the game is over.
            if (battleTextShown || MasterSingleton<GameManager_Master>.Instance.gameOver) return;

            var parent = infoPanelRefs.scoreGoldPanel;
            // The spawn offset sits below the panel by its height plus 40, so a 60-high panel
            // gives -100 on y. The text then moves 100 further down.
            FloatingText floatingText = new FloatingText()
            {
                color = Settings.gameSettings.completedQuestColor,
				text = questUpdateUI.GetQuestObjectives() + " - " + I2.Loc.ScriptLocalization.Quests.Completed,
				moveDirection = FloatingText.Direction.Bottom,
                parentTransform = parent,
                moveDistance = 100,
                spawnOffset = new Vector3(0, -(parent.rect.height + 40), 0),
            };
            MasterSingleton<GameManager_Master>.Instance.CallEventShowFloatingText(floatingText);
            battleTextShown = true;
        }
    }
}
