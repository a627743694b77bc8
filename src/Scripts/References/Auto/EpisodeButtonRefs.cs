using TMPro;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Exposes an episode button's starts-count and highscore labels. OnEnable calls the empty
    /// CheckAsserts.
    /// </summary>
    public class EpisodeButtonRefs : AutoReferencer<EpisodeButtonRefs>
    {
        public TextMeshProUGUI StartsCountText;
        public TextMeshProUGUI HighscoreText;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
