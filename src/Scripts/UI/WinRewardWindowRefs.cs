/*
 * Holds the win reward window's continue button, item display and reward texts for lookup through
 * the AutoReferencer base; only the empty CheckAsserts runs on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MelteVan
{
	public class WinRewardWindowRefs : AutoReferencer<WinRewardWindowRefs>
	{
		public Button continueButton;
		public InventoryItemRefs inventoryItem;
		public TextMeshProUGUI rewardCountText;
		public TextMeshProUGUI rewardText;
		public TextMeshProUGUI rewardTitleText;
		public TextMeshProUGUI continueButtonText;

		void OnEnable ()
		{
			CheckAsserts ();
		}

		void CheckAsserts ()
		{
		}
	}
}
