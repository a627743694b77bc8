/*
 * Provides the fade and game list shared by the drawer, single and more-games screens.
 * StartTransition sets the target state and restarts the timer, and Tick, driven from outside,
 * lowers the timer in unscaled time and sets the CanvasGroup alpha, deactivating the object once a
 * fade-out ends. ShowGames copies the games, fills the name labels and asks RogueCrossPromo for
 * each icon, which IconLoaded places by the game's index. OnClickGame raises the subclass
 * callback, then hands the game to RogueCrossPromo.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RCP
{
    /// <summary>
    /// What the drawer, the single game and the more-games screens share: a fade in/out over a transition time
    /// advanced by Tick (RogueCrossPromo's Update), and a row of games (name label and icon) that can be clicked.
    /// </summary>
    public abstract class RogueCrossPromo_Screen : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI[] nameLabels = new TextMeshProUGUI[0];
        public Image[] gameIcons = new Image[0];

        protected List<RogueCrossPromo.PromoGameData> shownGames = new List<RogueCrossPromo.PromoGameData>();

        private float transitionDuration;
        private float transitionTimer;
        /// <summary>
        /// The target state of the last transition, set at its start and not at its end.
        /// </summary>
        private bool isActive;

        public bool IsActive()
        {
            return isActive;
        }

        public bool IsIntransition()
        {
            return transitionTimer > 0.0f;
        }

        public void Tick()
        {
            // Idle when no transition runs, so Tick can be called every frame.
            if (transitionTimer <= 0.0f)
            {
                return;
            }

            // Unscaled time keeps fades running while the game's time scale is zero.
            transitionTimer -= Time.unscaledDeltaTime;
            // Progress runs from 0 to 1 as the timer falls: 0.1 s left of 0.4 s gives 0.75.
            float progress = Mathf.InverseLerp(transitionDuration, 0.0f, transitionTimer);
            SetAlpha(isActive ? progress : 1.0f - progress);

            // Only a finished fade-out deactivates the object; a finished fade-in stays visible.
            if (transitionTimer <= 0.0f && !isActive)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The player clicked the game at this index: the screen's callback is raised and its store page opens.
        /// </summary>
        public void OnClickGame(int index)
        {
            if (index < 0 || index >= shownGames.Count)
            {
                return;
            }

            // The screen's own callback is raised before RogueCrossPromo handles the click.
            GameClicked(shownGames[index].androidBundleId);
            RogueCrossPromo.Instance.OnClickedGame(shownGames[index]);
        }

        protected abstract void GameClicked(string bundleId);

        protected void StartTransition(bool show, float duration)
        {
            isActive = show;
            // Negative durations are clamped to zero, which takes the instant branch below.
            transitionDuration = transitionTimer = Mathf.Max(0.0f, duration);

            if (show)
            {
                gameObject.SetActive(true);
            }

            if (transitionTimer > 0.0f)
            {
                // A timed transition starts at the opposite alpha and Tick carries it over.
                SetAlpha(show ? 0.0f : 1.0f);
                return;
            }

            SetAlpha(show ? 1.0f : 0.0f);
            if (!show)
            {
                gameObject.SetActive(false);
            }
        }

        protected void ShowGames(IEnumerable<RogueCrossPromo.PromoGameData> games)
        {
            // The games are copied, so later changes to the caller's collection do not shift the
            // indexes used by clicks.
            shownGames = new List<RogueCrossPromo.PromoGameData>(games);

            for (int i = 0; i < nameLabels.Length; i++)
            {
                // Labels beyond the number of games are hidden; with more games than labels the
                // extra games get no name.
                nameLabels[i].gameObject.SetActive(i < shownGames.Count);
                if (i < shownGames.Count)
                {
                    nameLabels[i].text = shownGames[i].appName;
                }
            }

            for (int i = 0; i < gameIcons.Length && i < shownGames.Count; i++)
            {
                // Icons are only requested for slots that exist; they arrive through IconLoaded,
                // possibly later.
                RogueCrossPromo.Instance.GetSprite(shownGames[i].iconImage, IconLoaded, shownGames[i], null);
            }
        }

        private void IconLoaded(Sprite sprite, RogueCrossPromo.PromoGameData game, RogueCrossPromo.GlobalGameData globalGame, string spriteId)
        {
            // The slot is found by the game's current index, so an icon for a game no longer shown
            // is dropped.
            int index = shownGames.IndexOf(game);
            if (index >= 0 && index < gameIcons.Length)
            {
                gameIcons[index].sprite = sprite;
            }
        }

        private void SetAlpha(float alpha)
        {
            if (canvasGroup != null)
            {
                canvasGroup.alpha = alpha;
            }
        }
    }
}
