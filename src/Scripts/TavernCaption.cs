using UnityEngine;
using DoozyUI;
using UnityEngine.UI;

namespace MelteVan
{
    public class TavernCaption : MonoBehaviour
    {
        [SerializeField] protected GameObject[] targetObjects;

        /// <summary>
        /// Applies the saved flag on wake, which also writes the same value back.
        /// </summary>
        private void Awake()
        {
            UpdateTargetsVisibility(GameState.saveData.showTitleInTavern);
            AddListeners();
        }

        private void AddListeners()
        {
            GetComponent<UIButton>().OnClick.AddListener(ToggleObjects);
        }

        private void ToggleObjects()
        {
            UpdateTargetsVisibility(!GameState.saveData.showTitleInTavern);
        }

        /// <summary>
        /// Every target gets the same state, and the state is stored in GameState.saveData, which
        /// the next toggle reads.
        /// </summary>
        private void UpdateTargetsVisibility(bool isVisible)
        {
            foreach (var go in targetObjects)
            {
                go.SetActive(isVisible);
            }

            GameState.saveData.showTitleInTavern = isVisible;
        }
    }
}
