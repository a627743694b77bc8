/*
 * Offers a daily fortune wheel once the "Alchemy" tutorial has been recorded in the save data, and
 * at most once per day counted from a fixed start date. When the master raises
 * EventShowFortuneWheel, ShowFortuneWheel checks both conditions, stores the new day index, and
 * then lays a shuffled copy of the rewards onto the wheel's slot objects and shows the window.
 * Pressing spin picks a winner index and a duration, and the SpinTheWheel coroutine rotates the
 * wheel along a randomly chosen animation curve. ReceiveReward then grants and displays the
 * winning reward, saves, and closes the window through the reward display's callback. The spinning
 * flag blocks a second spin while one is running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DoozyUI;
namespace MelteVan
{
    public class GameManager_FortuneWheel : MonoBehaviour
    {
        #region Properties
        [SerializeField] protected AudioClip wheelSound;

        public List<Reward> availableRewards;
        public List<AnimationCurve> animationCurves;

        /// <summary>
        /// True only while SpinTheWheel is rotating the wheel; SpinWheel returns early while it is
        /// set.
        /// </summary>
        bool spinning;
        /// <summary>
        /// Set to 45 in Awake, so each winner index moves the target by 45 degrees (index 2 adds
        /// 90).
        /// </summary>
        float anglePerItem;
        float randomTime;
        /// <summary>
        /// Chosen in SpinWheel and read again in ReceiveReward after the spin, so it must index the
        /// same rewards list that was laid onto the slots.
        /// </summary>
        int winnerIndex;

        System.DateTime startingPoint;
        UIElement fortuneWheelElement;
        FortuneWheelWindowRefs fortuneWheelWindow;
        AudioSource spinSound;
        /// <summary>
        /// Shuffled copy of availableRewards whose order matches the slot children, so rewards[i]
        /// is the reward drawn in slot i.
        /// </summary>
        List<Reward> rewards;
        #endregion

        #region MonoBehaviour Functions
        void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<GameManager_Master>.Instance.EventShowFortuneWheel += ShowFortuneWheel;
        }
        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventShowFortuneWheel -= ShowFortuneWheel;
        }
        void Awake()
        {
            anglePerItem = 45;
            // Seeds Unity's global generator, which every Random call in the game shares, with the
            // current millisecond (0 to 999).
            Random.InitState(System.DateTime.Now.Millisecond);
        }
        #endregion

        void ShowFortuneWheel()
        {
            if (!GameState.saveData.tutorials.Contains("Alchemy"))
            {
                return;
            }

            // Re-enables the button that SpinWheel disabled, even on days when the window is not
            // shown again.
            fortuneWheelWindow.spinButton.Interactable = true;

            int day = GetDaysFromStartingPoint();
            // For example, a saved index of 100 and a current index of 101 shows the wheel and
            // stores 101, so a second call on the same day returns without showing it. The index
            // is stored before the player spins.
            if (day > GameState.saveData.lastWheelDayIndex)
            {
                GameState.saveData.lastWheelDayIndex = day;
                ShowFortuneWheelWindow();
            }
        }
        void SetInitialReferences()
        {
            fortuneWheelWindow = SceneReferences.GetReference<FortuneWheelWindowRefs>();
            fortuneWheelElement = fortuneWheelWindow.GetComponent<UIElement>();
        }
        int GetDaysFromStartingPoint()
        {
            startingPoint = new System.DateTime(2017, 1, 1);
            // The cast truncates, so 100.7 elapsed days gives index 100.
            return (int)(System.DateTime.Now - startingPoint).TotalDays;
        }
        void RandomizeRewardsOnWheel()
        {
            // Shuffles a fresh copy so the serialized availableRewards order stays untouched.
            rewards = new List<Reward>();
            rewards.AddRange(availableRewards);

            GameObject[] children = fortuneWheelWindow.slotsParent.GetAllChildren();

            rewards.Shuffle();

            // Indexes children by reward position, so there must be at least as many slot children
            // as rewards.
            for (int i = 0; i < rewards.Count; i++)
            {
                GameObject currentChild = children[i];
               
               Image slotImage = currentChild.GetComponent<Image>();
                // Item rewards show the slot's first child, which holds the item, and hide the
                // slot image; all other rewards show the sprite and hide that child.
                if (rewards[i].rewardType == RewardTypes.Items)
                {
                    currentChild.transform.GetChild(0).gameObject.SetActive(true);
                    slotImage.enabled = false;
                    SpawnItem(currentChild, rewards[i].randomItemID);
                }
                else
                {
                    slotImage.enabled = true;
                    slotImage.sprite =  rewards[i].sprite;
                    currentChild.transform.GetChild(0).gameObject.SetActive(false);
                }
                // Runs for both branches, so item slots also get the sprite even though their
                // image is disabled.
                slotImage.sprite = rewards[i].sprite;
                currentChild.transform.localScale = new Vector3(rewards[i].spriteScale, rewards[i].spriteScale, 1f);

			}
        }
        void SpawnItem(GameObject slot, int id)
        {
            // Targets the first Item_Master found on the slot or its children.
            slot.gameObject.GetComponentInChildren<Item_Master>().CallEventSetItemID(id);
        }
        void ShowFortuneWheelWindow()
        {
            RandomizeRewardsOnWheel();

            // Removing before adding keeps exactly one SpinWheel listener, however many times the
            // window is shown.
            fortuneWheelWindow.spinButton.OnClick.RemoveListener(SpinWheel);
            fortuneWheelWindow.spinButton.OnClick.AddListener(SpinWheel);

            UIManager.ShowUiElement(fortuneWheelElement.elementName, fortuneWheelElement.elementCategory);
        }
        void SpinWheel()
        {
            if (spinning)
            {
                return;
            }

            fortuneWheelWindow.spinButton.Interactable = false;

            Transform wheelTransform = fortuneWheelWindow.wheelImage.transform;
            Vector3 startingRotation = wheelTransform.eulerAngles;
            // Zeroes the z rotation so the target angle below is measured from a known starting
            // point.
            startingRotation = new Vector3(startingRotation.x, startingRotation.y, 0);
            wheelTransform.eulerAngles = startingRotation;

            float offset = 11;

            // The integer overload excludes the maximum, so this is 1 or 2. It is used both as the
            // spin duration in seconds and as the number of full turns.
            randomTime = Random.Range(1, 3);
            winnerIndex = Random.Range(0, rewards.Count);

            // For example, randomTime 2 and winnerIndex 3 give 720 + 135 + 11 = 866 degrees.
            float maxAngle = 360 * randomTime + (winnerIndex * anglePerItem) + offset;

            spinSound = SoundManager.Instance.PlaySingle(wheelSound);

            StartCoroutine(SpinTheWheel(randomTime, maxAngle));
        }
        IEnumerator<float> SpinTheWheel(float time, float maxAngle)
        {
            spinning = true;

            float timer = 0.0f;
            float startAngle = fortuneWheelWindow.wheelImage.transform.eulerAngles.z;
            // Turns the absolute target into the distance still to rotate from the current angle.
            maxAngle -= startAngle;

            int animationCurveNumber = Random.Range(0, animationCurves.Count);
            while (timer < time)
            { 
				// The curve is sampled at normalized time 0 to 1 and scales the total rotation, so
				// the curve's shape sets how the wheel speeds up and slows down.
				float angle = maxAngle * animationCurves[animationCurveNumber].Evaluate(timer / time);
                fortuneWheelWindow.wheelImage.transform.eulerAngles = new Vector3(0f, 0f, angle + startAngle);
                timer += Time.deltaTime;
                yield return 0;
            }

            // The loop can end before sampling the curve at exactly 1, so the wheel is snapped to
            // its final angle.
            fortuneWheelWindow.wheelImage.transform.eulerAngles = new Vector3(0f, 0f, maxAngle + startAngle);

            // Cleared before the reward is granted; the button stays non-interactable until
            // ShowFortuneWheel runs again.
            spinning = false;

            StartCoroutine(ReceiveReward());
        }
        IEnumerator<WaitForSecondsRealtime> ReceiveReward()
        {
            // Real-time wait, so it still completes when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.5f);

            if (spinSound != null)
            {
                spinSound.Stop();
            }

            // The reward is added before it is shown, and CloseFortuneWheelWindow is passed along
            // as the callback for the display.
            MasterSingleton<GameManager_Master>.Instance.CallEventAddReward(rewards[winnerIndex]);
            MasterSingleton<GameManager_Master>.Instance.CallEventShowReward(rewards[winnerIndex], CloseFortuneWheelWindow);
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();
        }
        void CloseFortuneWheelWindow()
        {
            DoozyUI.UIManager.HideUiElement(fortuneWheelElement.elementName, fortuneWheelElement.elementCategory);
        }
    }
}
