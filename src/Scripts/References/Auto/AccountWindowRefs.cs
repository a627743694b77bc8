/*
 * Holds the account window's account-button and player-name texts and its achievements and
 * leaderboard buttons; OnEnable runs CheckAsserts.
 */
using UnityEngine;
using TMPro;

namespace MelteVan
{
    public class AccountWindowRefs : AutoReferencer<AccountWindowRefs>
    {
        public TextMeshProUGUI accountButtonText;
        public TextMeshProUGUI playerNameText;
        public GameObject achievementsButton;
        public GameObject leaderboardButton;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }
    }
}
