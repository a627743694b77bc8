/*
 * Grants a daily login-streak reward once the Alchemy tutorial is recorded. ShowDailyReward
 * compares today's day number with the last rewarded one, extends or restarts a streak capped at
 * 30 days, then fills and opens the window. Closing the window pays 50 gold and 1 crystal per
 * streak day. Once the hide animation ends, it asks the game manager to show the fortune wheel.
 */
#region Namespaces

using System;
using DoozyUI;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

#endregion

namespace MelteVan
{
    public class GameManager_DailyReward : MonoBehaviour
    {
        private const int maxDays = 30;

        private const int baseGold = 50;
        private const int baseCrystals = 1;

        private UIElement dailyRewardElement;
        private DailyRewardWindowRefs dailyRewardWindow;

        #region MonoBehaviour Methods

        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<GameManager_Master>.Instance.EventShowDailyReward += ShowDailyReward;
        }

        private void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;

            MasterSingleton<GameManager_Master>.Instance.EventShowDailyReward -= ShowDailyReward;
        }

        #endregion

        #region Methods

        private void ShowDailyReward()
        {
            if (!GameState.saveData.tutorials.Contains("Alchemy"))
                return;
            
            // After a full 30-day run the streak starts over, so the next reward day becomes day
            // 1.
            if (GameState.saveData.rewardedDays >= maxDays)
                GameState.saveData.rewardedDays = 0;

            var currentRewardDay = GetDaysFromStartingPoint();

            // A later call on the same day does nothing. Example: last index 100 and today 101
            // extends the streak, while today 103 restarts it at 1.
            if (currentRewardDay > GameState.saveData.lastRewardDayIndex)
            {
                if (currentRewardDay - 1 == GameState.saveData.lastRewardDayIndex)
                {
                    GameState.saveData.rewardedDays++;
                }
                else
                {
                    GameState.saveData.rewardedDays = 1;
                }

                GameState.saveData.lastRewardDayIndex = currentRewardDay;

                UpdateDailyRewardWindow();
                ShowDailyRewardWindow();
            }
        }


        private void UpdateDailyRewardWindow()
        {
            // Removing the listener before adding it keeps a single listener however often the
            // window is refilled.
            dailyRewardWindow.closeButton.OnClick.RemoveListener(CloseDailyRewardWindow);
            dailyRewardWindow.closeButton.OnClick.AddListener(CloseDailyRewardWindow);

            int days = GameState.saveData.rewardedDays;
            dailyRewardWindow.todayGoldText.text = (baseGold * days).ToString();
            dailyRewardWindow.todayCrystalText.text = days.ToString();

            // Tomorrow is 0 once the streak reaches 30, which hides the preview. Example: day 7
            // shows 350 gold and 7 crystals today, 400 and 8 tomorrow, and 23 days left.
            var tomorrow = days < maxDays ? days + 1 : 0;


            if (tomorrow > 0)
            {
                // The preview's container is the great-grandparent of the gold text.
                dailyRewardWindow.tomorrowGoldText.transform.parent.parent.parent.gameObject.SetActive(true);
                dailyRewardWindow.daysLeftText.text = string.Format(ScriptLocalization.Rewards.DaysLeft,
                    maxDays - GameState.saveData.rewardedDays);
                dailyRewardWindow.tomorrowGoldText.text = (baseGold * tomorrow).ToString();
                dailyRewardWindow.tomorrowCrystalText.text = tomorrow.ToString();
            }
            else
            {
                dailyRewardWindow.tomorrowGoldText.transform.parent.parent.parent.gameObject.SetActive(false);
                dailyRewardWindow.daysLeftText.text = ScriptLocalization.Rewards.DaysLeftMax;
            }
        }


        private void SetInitialReferences()
        {
            dailyRewardWindow = SceneReferences.GetReference<DailyRewardWindowRefs>();
            dailyRewardElement = dailyRewardWindow.dailyRewardWindow;
        }

        private int GetDaysFromStartingPoint()
        {
            var startingPoint = new DateTime(2017, 1, 1);
            // Whole days since a fixed local start date, truncated, so the number changes at local
            // midnight.
            return (int) (DateTime.Now - startingPoint).TotalDays;
        }

        private void ShowDailyRewardWindow()
        {
            UIManager.ShowUiElement(dailyRewardElement.elementName, dailyRewardElement.elementCategory);
        }

        private void CloseDailyRewardWindow()
        {
            // The reward is paid when this handler runs, before the hide starts.
            ReceiveReward();
            UIManager.HideUiElement(dailyRewardElement.elementName, dailyRewardElement.elementCategory);

            // Declared before it is assigned so the lambda can remove itself, which makes the
            // wheel open once per close.
            UnityAction showFortuneWheel = null;
            showFortuneWheel = () =>
            {
                dailyRewardElement.OnOutAnimationsFinish.RemoveListener(showFortuneWheel);
                MasterSingleton<GameManager_Master>.Instance.CallEventShowFortuneWheel();
            };
            dailyRewardElement.OnOutAnimationsFinish.AddListener(showFortuneWheel);
        }

        private void ReceiveReward()
        {
            int days = GameState.saveData.rewardedDays;

            MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseGold(baseGold * days);
            MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseCrystals(baseCrystals * days);
        }

        #endregion
    }
}
