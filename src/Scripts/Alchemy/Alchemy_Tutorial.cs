/*
 * Starts the alchemy GUI tutorial after a scene load only when four conditions hold: a
 * Tutorial_Name called "Alchemy" was found, it is enabled, the alchemy button is visible, and the
 * player owns the starting recipe's ingredients. It then hides the alchemy notification, hooks the
 * window's opening animation to hide the GUI tutorial when the animation starts and to advance the
 * tutorial step when it finishes, and shows the GUI tutorial.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class Alchemy_Tutorial : MonoBehaviour
    {
        private Tutorial_Name alchemyTutorialName;
        private Tutorial_Master alchemyTutorialMaster;
        private Alchemy_Recipes alchemyRecipes;

        private void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded += ShowAlchemyTutorial;
        }

        private void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded -= ShowAlchemyTutorial;
        }

        private void SetInitialReferences()
        {
            alchemyRecipes = GetComponent<Alchemy_Recipes>();

            var tutorialsNames = FindObjectsOfType<Tutorial_Name>();
            // All Tutorial_Name objects are scanned on each enable; if none matches, the tutorial
            // master stays null and ShowAlchemyTutorial returns early.
            alchemyTutorialName = tutorialsNames.FirstOrDefault(t => t.tutorialName == "Alchemy");

            if (alchemyTutorialName != null)
            {
                alchemyTutorialMaster = alchemyTutorialName.GetComponent<Tutorial_Master>();
            }
        }

        private void ShowAlchemyTutorial()
        {
            ButtonsPanelRefs panelRefs = SceneReferences.GetReference<ButtonsPanelRefs>();
            AlchemyWindowRefs alchemyWindow = SceneReferences.GetReference<AlchemyWindowRefs>();

            if (alchemyTutorialName == null || !alchemyTutorialName.enabled) return;
            if (!panelRefs.alchemyButton.gameObject.activeInHierarchy) return;

            Debug.Log("Start PlayerHaveIngridients()");
            if (!alchemyRecipes.PlayerHaveIngridients(alchemyRecipes.startRecipeID)) return;
            Debug.Log("PlayerHaveIngridients!");

            MasterSingleton<GameManager_Master>.Instance.CallEventHideAlchemyNotification(0);

            // Hiding the tutorial GUI as the window opens, and stepping forward once it is fully
            // shown, ties the next tutorial step to the opened window.
            alchemyWindow.alchemyWindow.OnInAnimationsStart.AddListener(() =>
            {
                alchemyTutorialMaster.CallEventHideGUITutorial();
            });

            alchemyWindow.alchemyWindow.OnInAnimationsFinish.AddListener(() =>
            {
                alchemyTutorialMaster.CallEventNextTutorialStep();
            });

            alchemyTutorialMaster.CallEventShowGUITutorial();
        }
    }
}
