/*
 * Shows a single promoted game at an offset from the screen centre with a tilt, fading it in and
 * out and raising RogueCrossPromo's single-game callbacks.
 */
using UnityEngine;

namespace RCP
{
    /// <summary>
    /// One promoted game, shown at an offset from the screen centre with a tilt.
    /// </summary>
    public class RogueCrossPromo_Single : RogueCrossPromo_Screen
    {
        public void ShowSingleGameElement(float transitionTime, Vector2 offsetFromScreenCenter, float rotation,
            RogueCrossPromo.PromoGameData gameData)
        {
            var rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // The anchored position is set only when the object has a RectTransform; the tilt
                // is applied either way.
                rectTransform.anchoredPosition = offsetFromScreenCenter;
            }

            // The rotation is in degrees around the screen axis, replacing any earlier tilt.
            transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotation);

            ShowGames(new[] { gameData });
            StartTransition(true, transitionTime);
            // The shown callback carries the game's Android bundle id.
            RogueCrossPromo.Instance.crosspromo_single_shown?.Invoke(gameData.androidBundleId);
        }

        public void HideSingleGameElement(float transitionTime)
        {
            StartTransition(false, transitionTime);
            RogueCrossPromo.Instance.crosspromo_single_closed?.Invoke();
        }

        protected override void GameClicked(string bundleId)
        {
            RogueCrossPromo.Instance.crosspromo_single_clicked?.Invoke(bundleId);
        }
    }
}
