using UnityEngine;

namespace MelteVan
{
    public enum TutorialName
    {
        MenuTutorial
    }

    /// <summary>
    /// Names a tutorial: scripts find its Tutorial_Master by this name; the name is recorded in
    /// GameState.saveData.tutorials once the tutorial is finished, and the component is then disabled.
    /// </summary>
    public class Tutorial_Name : MonoBehaviour
    {
        [Tooltip("ScrollTutorial, PotionTutorial, Alchemy, MenuTutorial")]
        public string tutorialName;
    }
}
