/*
 * Lists all promoted games in the more-games screen, fading it in and out and raising its own
 * RogueCrossPromo callbacks.
 */
using System.Linq;

namespace RCP
{
    /// <summary>
    /// The full list of promoted games, opened from the drawer's "more games".
    /// </summary>
    public class RogueCrossPromo_MoreGames : RogueCrossPromo_Screen
    {
        public void MoveIn(float transitionTime, RogueCrossPromo.PromoGame[] promoGames)
        {
            // A null array becomes empty, and null entries or entries without gameData are
            // skipped.
            ShowGames((promoGames ?? new RogueCrossPromo.PromoGame[0]).Where(g => g != null && g.gameData != null).Select(g => g.gameData));
            StartTransition(true, transitionTime);
            RogueCrossPromo.Instance.crosspromo_moregames_shown?.Invoke();
        }

        public void OnClickClose()
        {
            // Closing always fades out over a fixed 0.2 s.
            StartTransition(false, 0.2f);
            RogueCrossPromo.Instance.crosspromo_moregames_closed?.Invoke();
        }

        protected override void GameClicked(string bundleId)
        {
            RogueCrossPromo.Instance.crosspromo_moregames_clicked?.Invoke(bundleId);
        }
    }
}
