// Stand-in for DoozyUI (2.x): UIElement shows/hides by fading its CanvasGroup (instantly or over its
// in/out animation time, unscaled) and raises OnIn/OutAnimationsStart/Finish; UIButton clicks invoke OnClick
// and hand buttonName to UIManager's button listeners; UIManager finds elements by name and category,
// keeps notifications as data; UINavigation keeps the back-navigation history. Each scene starts with its own UI:
// a scene load clears the history and enables the back button.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DoozyUI
{
    [Serializable]
    public class Fade
    {
        public float startDelay;
        public float duration = 0.25f;
    }

    [Serializable]
    public class Anim
    {
        public Fade fade = new Fade();
        public float TotalDuration => fade.startDelay + fade.duration;
    }

    public class UIElement : MonoBehaviour
    {
        public string elementName = "";
        public string elementCategory = UIManager.DEFAULT_CATEGORY;
        public bool startHidden;
        public Anim inAnimations = new Anim();
        public Anim outAnimations = new Anim();
        public UnityEvent OnInAnimationsStart = new UnityEvent();
        public UnityEvent OnInAnimationsFinish = new UnityEvent();
        public UnityEvent OnOutAnimationsStart = new UnityEvent();
        public UnityEvent OnOutAnimationsFinish = new UnityEvent();

        public bool isVisible { get; private set; } = true;

        Tween running;
        bool animated;

        protected virtual void Awake()
        {
            if (startHidden && !animated)
            {
                var cg = Group();
                cg.alpha = 0f;
                cg.interactable = cg.blocksRaycasts = false;
                isVisible = false;
            }
        }

        CanvasGroup Group()
        {
            var cg = GetComponent<CanvasGroup>();
            if (cg == null) cg = gameObject.AddComponent<CanvasGroup>();
            return cg;
        }

        public void Show(bool instantAction = false) => Play(true, instantAction);

        public void Hide(bool instantAction = false) => Play(false, instantAction);

        void Play(bool show, bool instant)
        {
            animated = true;
            if (show && !gameObject.activeSelf) gameObject.SetActive(true);
            running?.Kill();
            running = null;
            isVisible = show;

            var cg = Group();
            cg.interactable = cg.blocksRaycasts = show;
            var anim = show ? inAnimations : outAnimations;
            var finish = show ? OnInAnimationsFinish : OnOutAnimationsFinish;
            (show ? OnInAnimationsStart : OnOutAnimationsStart).Invoke();

            float target = show ? 1f : 0f;
            if (instant || anim.TotalDuration <= 0f)
            {
                cg.alpha = target;
                finish.Invoke();
                return;
            }
            running = cg.DOFade(target, anim.fade.duration).SetDelay(anim.fade.startDelay).SetUpdate(true)
                        .OnComplete(() => { running = null; finish.Invoke(); });
        }
    }

    public class UIButton : MonoBehaviour
    {
        public string buttonName = "Unnamed";
        public string buttonCategory = UIManager.DEFAULT_CATEGORY;
        public string onClickSound = "";
        public UnityEvent OnClick = new UnityEvent();
        [SerializeField] bool interactable = true;

        /// <summary>Also sets the interactable flag of a Button on the same object.</summary>
        public bool Interactable
        {
            get => interactable;
            set
            {
                interactable = value;
                var button = GetComponent<Button>();
                if (button != null) button.interactable = value;
            }
        }

        /// <summary>A user's click (for the host): ignored when inactive, disabled or not interactable;
        /// a Button on the same object raises its onClick too.</summary>
        public void ExecuteClick()
        {
            if (!isActiveAndEnabled || !Interactable) return;
            var button = GetComponent<Button>();
            if (button != null && button.interactable) button.onClick.Invoke();
            SendButtonClick();
        }

        /// <summary>Sends the click from code: sound, OnClick, then the button listeners (and back navigation for "Back").</summary>
        public void SendButtonClick()
        {
            UIManager.Soundy.PlaySound(onClickSound);
            OnClick.Invoke();
            UIManager.SendButtonClick(buttonName);
            if (buttonName == UIManager.BACK_BUTTON_NAME) UIManager.BackButtonEvent();
        }
    }

    /// <summary>A shown notification, kept as data for the host to print.</summary>
    public class UINotification
    {
        public string title, message;
        public float lifetime, shownAt;
        public GameObject prefab;
    }

    public class NavigationPointer
    {
        public string name, category;

        public NavigationPointer(string name, string category)
        {
            this.name = name;
            this.category = category;
        }
    }

    /// <summary>One step of the navigation history: going back hides the 'hide' elements and shows the 'show' ones.</summary>
    public class NavigationPointerData
    {
        public List<NavigationPointer> show = new List<NavigationPointer>();
        public List<NavigationPointer> hide = new List<NavigationPointer>();
    }

    public static class UINavigation
    {
        static readonly List<NavigationPointerData> history = new List<NavigationPointerData>();

        public static int HistoryCount => history.Count;

        public static void AddItemToHistory(NavigationPointerData item)
        {
            if (item != null) history.Add(item);
        }

        /// <summary>The last step (an empty one when there is none), removed from the history when asked.</summary>
        public static NavigationPointerData GetLastItemFromNavigationHistory(bool removeFromHistory = false)
        {
            if (history.Count == 0) return new NavigationPointerData();
            var item = history[history.Count - 1];
            if (removeFromHistory) history.RemoveAt(history.Count - 1);
            return item;
        }

        public static void ClearNavigationHistory() => history.Clear();
    }

    public class UIManager
    {
        public const string DEFAULT_CATEGORY = "Uncategorized";
        public const string BACK_BUTTON_NAME = "Back";

        public static UIManager Instance { get; } = new UIManager();
        public bool isSoundOn = true;
        public bool isMusicOn = true;

        public static class Soundy
        {
            public static float masterVolume = 1f;
            public static readonly List<string> playedSounds = new List<string>();

            internal static void PlaySound(string soundName)
            {
                if (!string.IsNullOrEmpty(soundName) && Instance.isSoundOn) playedSounds.Add(soundName);
            }
        }

        /// <summary>Button listeners: each UIButton click hands its buttonName here (listeners on destroyed objects are dropped).</summary>
        public static event Action<string> ButtonClicked;

        /// <summary>Raised by BackButtonEvent when there is no navigation step to go back to.</summary>
        public static event Action BackButtonPressed;

        static readonly List<UINotification> notifications = new List<UINotification>();

        /// <summary>A scene load clears the navigation history and enables the back button.</summary>
        static UIManager() => SceneManager.sceneLoaded += (scene, mode) =>
        {
            UINavigation.ClearNavigationHistory();
            EnableBackButton();
        };

        public static bool IsBackButtonEnabled { get; private set; } = true;
        public static void EnableBackButton() => IsBackButtonEnabled = true;
        public static void DisableBackButton() => IsBackButtonEnabled = false;

        /// <summary>The live elements in the scenes (inactive ones too) with that name and category.</summary>
        public static List<UIElement> GetUiElements(string elementName, string elementCategory = DEFAULT_CATEGORY)
        {
            var all = UnityEngine.Object.FindObjectsOfType<UIElement>(true);
            return new List<UIElement>(Array.FindAll(all, e => e.elementName == elementName && e.elementCategory == elementCategory));
        }

        /// <summary>The fourth flag of DoozyUI's call is accepted and not modelled.</summary>
        public static void ShowUiElement(string elementName, string elementCategory = DEFAULT_CATEGORY, bool instantAction = false, bool flag = false)
        {
            var found = GetUiElements(elementName, elementCategory);
            if (found.Count == 0) Debug.LogWarning($"[DoozyUI] no UIElement '{elementName}' in '{elementCategory}'");
            foreach (var e in found) e.Show(instantAction);
        }

        public static void HideUiElement(string elementName, string elementCategory = DEFAULT_CATEGORY, bool instantAction = false)
        {
            foreach (var e in GetUiElements(elementName, elementCategory)) e.Hide(instantAction);
        }

        /// <summary>The canvas named "MasterCanvas", else the first canvas found; null when there is none.</summary>
        public static Canvas GetMasterCanvas(bool searchIfMissing = true)
        {
            var canvases = UnityEngine.Object.FindObjectsOfType<Canvas>();
            foreach (var c in canvases)
                if (c.name == "MasterCanvas") return c;
            return canvases.Length > 0 ? canvases[0] : null;
        }

        public static UINotification ShowNotification(GameObject notificationPrefab, float lifetime, bool addToNotificationQueue, string title, string message)
        {
            var n = new UINotification
            {
                prefab = notificationPrefab, lifetime = lifetime, title = title ?? "", message = message ?? "",
                shownAt = Time.realtimeSinceStartup
            };
            notifications.Add(n);
            Debug.Log(string.IsNullOrEmpty(n.title) ? $"[Notification] {n.message}" : $"[Notification] {n.title}: {n.message}");
            return n;
        }

        public static UINotification ShowNotification(GameObject notificationPrefab, float lifetime, bool addToNotificationQueue, string message) =>
            ShowNotification(notificationPrefab, lifetime, addToNotificationQueue, "", message);

        internal static void SendButtonClick(string buttonName)
        {
            if (ButtonClicked == null) return;
            foreach (Action<string> listener in ButtonClicked.GetInvocationList())
            {
                if (listener.Target is UnityEngine.Object o && o == null)
                {
                    ButtonClicked -= listener;
                    continue;
                }
                try { listener(buttonName); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>The back key: goes back one navigation step (hides its 'hide' elements, shows its 'show' ones),
        /// or raises BackButtonPressed when there is none. Does nothing while the back button is disabled.</summary>
        public static void BackButtonEvent()
        {
            if (!IsBackButtonEnabled) return;
            var item = UINavigation.GetLastItemFromNavigationHistory(true);
            if (item.show.Count == 0 && item.hide.Count == 0)
            {
                try { BackButtonPressed?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                return;
            }
            foreach (var p in item.hide) HideUiElement(p.name, p.category);
            foreach (var p in item.show) ShowUiElement(p.name, p.category);
        }
    }
}
