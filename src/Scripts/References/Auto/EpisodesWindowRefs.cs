using DoozyUI;
using TMPro;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Holds the episodes panel element, its CanvasGroup and the title label. Enabling runs
    /// CheckAsserts, which does nothing.
    /// </summary>
    public class EpisodesWindowRefs : AutoReferencer<EpisodesWindowRefs>
    {
        public UIElement episodesPanel;
        public CanvasGroup episodesPanelCanvasGroup;
        public TextMeshProUGUI titleText;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
