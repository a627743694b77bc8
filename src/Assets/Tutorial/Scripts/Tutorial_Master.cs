/*
 * Drives one tutorial through calls from other scripts. CallEventShowGUITutorial starts or resumes
 * at currentStep, and CallEventNextTutorialStep advances and finishes after the last step.
 * CallEventHideGUITutorial only hides the visuals, while CallEventHideTutorial finishes early. The
 * GUI objects are static references in TutorialGUIRefs, each skipped when null. While a step is
 * visible, LateUpdate puts the hand on its target every frame, so moving targets are followed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Runs one tutorial step by step: each step points the gesture hand of TutorialGUIRefs at its target and
    /// shows its hint. Going past the last step or hiding the tutorial finishes it: the name (Tutorial_Name) is
    /// recorded in saveData.tutorials and EventTutorialFinished is raised. A finished tutorial is not shown again.
    /// </summary>
    [RequireComponent(typeof(Tutorial_Name))]
    public class Tutorial_Master : MonoBehaviour
    {
        /// <summary>
        /// A null target hides the gesture hand for the step, and an empty term hides the text
        /// panel.
        /// </summary>
        [Serializable]
        public class TutorialStep
        {
            public Transform target;
            [Tooltip("I2 term of the hint, empty for none")]
            public string textTerm;
        }

        public List<TutorialStep> steps = new List<TutorialStep>();

        public event Action EventTutorialFinished;

        private Tutorial_Name tutorialName;
        /// <summary>
        /// Never reset, so hiding the GUI and showing it again resumes at the same step.
        /// </summary>
        private int currentStep;
        private bool running;
        private bool guiVisible;

        #region MonoBehaviour

        private void Awake()
        {
            tutorialName = GetComponent<Tutorial_Name>();
            // An already recorded name disables the Tutorial_Name at load, while this component
            // stays active.
            if (IsFinished())
            {
                tutorialName.enabled = false;
            }
        }

        private void LateUpdate()
        {
            // LateUpdate runs after the frame's Update calls, so a target moved this frame is
            // followed at once.
            if (running && guiVisible)
            {
                PointAtTarget();
            }
        }

        #endregion

        #region Events

        public void CallEventShowGUITutorial()
        {
            if (IsFinished())
            {
                // The report waits a frame, so listeners that subscribe right after this call
                // still receive it.
                StartCoroutine(ReportFinishedNextFrame());
                return;
            }

            // With currentStep already past the steps (an empty list, say), ShowStep hides the
            // GUI, yet running stays true until next or hide is called.
            running = true;
            ShowStep();
        }

        public void CallEventHideGUITutorial()
        {
            if (running)
            {
                HideGUI();
            }
        }

        public void CallEventNextTutorialStep()
        {
            if (!running)
            {
                return;
            }

            currentStep++;
            // With 3 steps, advancing from index 2 gives 3, which finishes the tutorial instead of
            // showing a step.
            if (currentStep >= steps.Count)
            {
                FinishTutorial();
                return;
            }

            ShowStep();
        }

        public void CallEventHideTutorial()
        {
            if (running)
            {
                FinishTutorial();
            }
        }

        public void CallEventSetStepTarget(int stepIndex, Transform target)
        {
            // Pads the list with empty steps so any index can be set, even before the tutorial
            // runs. If it is the current step, the hand moves to the new target on the next
            // LateUpdate.
            while (steps.Count <= stepIndex)
            {
                steps.Add(new TutorialStep());
            }

            steps[stepIndex].target = target;
        }

        #endregion

        #region Steps

        /// <summary>
        /// Falls back to the GameObject's name when no Tutorial_Name was found.
        /// </summary>
        private string Name => tutorialName != null ? tutorialName.tutorialName : name;

        private bool IsFinished()
        {
            return GameState.saveData != null && GameState.saveData.tutorials.Contains(Name);
        }

        private void ShowStep()
        {
            if (currentStep >= steps.Count)
            {
                HideGUI();
                return;
            }

            guiVisible = true;
            var step = steps[currentStep];

            if (TutorialGUIRefs.tutorialsGUI != null)
            {
                TutorialGUIRefs.tutorialsGUI.gameObject.SetActive(true);
            }

            if (TutorialGUIRefs.tutorialGestureImages != null)
            {
                TutorialGUIRefs.tutorialGestureImages.gameObject.SetActive(step.target != null);
            }

            PointAtTarget();

            bool hasText = !string.IsNullOrEmpty(step.textTerm);
            if (TutorialGUIRefs.tutorialTextPanel != null)
            {
                TutorialGUIRefs.tutorialTextPanel.gameObject.SetActive(hasText);
            }

            if (hasText && TutorialGUIRefs.tutorialText != null)
            {
                I2.Loc.LocalizedString hint = step.textTerm;
                TutorialGUIRefs.tutorialText.text = hint.ToString();
            }

            Log.Message("Tutorial {0}: step {1}", Name, currentStep);
        }

        private void PointAtTarget()
        {
            if (currentStep >= steps.Count || TutorialGUIRefs.tutorialGestureImages == null)
            {
                return;
            }

            var target = steps[currentStep].target;
            if (target != null)
            {
                TutorialGUIRefs.tutorialGestureImages.transform.position = target.position;
            }
        }

        private void HideGUI()
        {
            guiVisible = false;

            if (TutorialGUIRefs.tutorialGestureImages != null)
            {
                TutorialGUIRefs.tutorialGestureImages.gameObject.SetActive(false);
            }

            if (TutorialGUIRefs.tutorialTextPanel != null)
            {
                TutorialGUIRefs.tutorialTextPanel.gameObject.SetActive(false);
            }
        }

        private void FinishTutorial()
        {
            running = false;
            HideGUI();

            // The name is added and a save requested only the first time, but the event is raised
            // on every finish.
            if (GameState.saveData != null && !GameState.saveData.tutorials.Contains(Name))
            {
                GameState.saveData.tutorials.Add(Name);
                if (Singleton<SocialManager_Master>.Instance != null)
                {
                    Singleton<SocialManager_Master>.Instance.CallEventSaveData();
                }
            }

            if (tutorialName != null)
            {
                tutorialName.enabled = false;
            }

            Log.Message("Tutorial {0} finished", Name);
            EventTutorialFinished?.Invoke();
        }

        /// <summary>
        /// Asked to show a finished tutorial: tell the listeners (added after the call) it is done.
        /// </summary>
        private IEnumerator ReportFinishedNextFrame()
        {
            yield return null;
            EventTutorialFinished?.Invoke();
        }

        #endregion
    }
}
