using TMPro;

namespace MelteVan {
    /// <summary>
    /// Holds the results scroll's episode label and the miles labels for the level and the high
    /// score.
    /// </summary>
    public class ResultsScrollRefs : AutoReferencer<ResultsScrollRefs>
    {
        public TextMeshProUGUI episodeText;
        public TextMeshProUGUI levelMilesText;
        public TextMeshProUGUI highMilesText;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
