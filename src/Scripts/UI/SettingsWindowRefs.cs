/*
 * Holds inspector-assigned references to the settings window's controls for lookup through the
 * AutoReferencer base; CheckAsserts runs on enable and has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;

namespace MelteVan
{
	public class SettingsWindowRefs : AutoReferencer<SettingsWindowRefs>
	{
		public SwitchButton musicSwitchButton;
		public SwitchButton soundSwitchButton;
		public UIButton removeAdsButton;
		public TMP_Dropdown potionPanelPositionDropdown;
		public Image facebookReward;
		public UIButton languageButton;
		public UIElement settingsWindow;
		public RectTransform rogueBar;

		void OnEnable ()
		{
			CheckAsserts ();
		}

		void CheckAsserts ()
		{
		}
	}
}
