/*
 * The isOn field holds the state, and UpdateVisuals activates onObject when it is on and offObject
 * when it is off. Setting IsOn, or a click through Toggle, redraws at once. LateUpdate catches
 * values written straight to the public field, for example from the inspector, by comparing isOn
 * with the state last drawn and redrawing once per change.
 */
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    /// <summary>
    /// An on/off switch (sound, music): a click on its button flips it; the on or the off object is shown.
    /// </summary>
    public class SwitchButton : MonoBehaviour
    {
        public bool isOn = true;
        public GameObject onObject;
        public GameObject offObject;

        /// <summary>
        /// The state drawn by the last UpdateVisuals.
        /// </summary>
        private bool shownState;
        private bool shown;

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                isOn = value;
                UpdateVisuals();
            }
        }

        /// <summary>
        /// A UIButton takes precedence: the plain Button is wired only when there is no UIButton,
        /// so one click never toggles twice.
        /// </summary>
        private void Awake()
        {
            var uiButton = GetComponent<UIButton>();
            if (uiButton != null)
            {
                uiButton.OnClick.AddListener(Toggle);
                return;
            }

            var button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(Toggle);
            }
        }

        private void OnEnable()
        {
            UpdateVisuals();
        }

        private void LateUpdate()
        {
            if (!shown || shownState != isOn)
            {
                UpdateVisuals();
            }
        }

        public void Toggle()
        {
            IsOn = !isOn;
        }

        private void UpdateVisuals()
        {
            shown = true;
            shownState = isOn;

            if (onObject != null)
            {
                onObject.SetActive(isOn);
            }

            if (offObject != null)
            {
                offObject.SetActive(!isOn);
            }
        }
    }
}
