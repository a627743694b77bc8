/*
 * Shows the drawer of promoted games on top of the menu. ShowDrawer moves it to overrideMenuRect's
 * position when set and fades it in; Setup fills the games and reports how many are shown. Each
 * action raises its matching RogueCrossPromo callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RCP
{
    /// <summary>
    /// The drawer: a few promoted games, placed over the menu's rect (overrideMenuRect) when one is given.
    /// </summary>
    public class RogueCrossPromo_Main : RogueCrossPromo_Screen
    {
        public RectTransform overrideMenuRect;

        public void ShowDrawer(float transitionTime)
        {
            if (overrideMenuRect != null)
            {
                transform.position = overrideMenuRect.position;
            }

            StartTransition(true, transitionTime);
        }

        public void Setup(List<RogueCrossPromo.PromoGameData> datas)
        {
            ShowGames(datas);
            RogueCrossPromo.Instance.crosspromo_drawer_Shown?.Invoke(datas.Count);
        }

        public void HideDrawer(float transitionTime)
        {
            // A drawer that is not active or is already fading out raises no second closed
            // callback.
            if (!IsActive())
            {
                return;
            }

            StartTransition(false, transitionTime);
            RogueCrossPromo.Instance.crosspromo_drawer_closed?.Invoke();
        }

        public void OnClickMoreGames()
        {
            RogueCrossPromo.Instance.crosspromo_drawer_moregamesclicked?.Invoke();
            // The callback is raised before RogueCrossPromo opens the more-games screen.
            RogueCrossPromo.Instance.OnClickedMoreGames();
        }

        protected override void GameClicked(string bundleId)
        {
            RogueCrossPromo.Instance.crosspromo_drawer_clicked?.Invoke(bundleId);
        }
    }
}
