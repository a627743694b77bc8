/*
 * Runs a scrolling credits panel. Awake builds one rich-text block from localized section titles,
 * author names, music tracks and license text. Each enable puts the panel one screen height below
 * its anchor and starts moving it up. Once it passes its own height, a two-second realtime pause
 * and a two-second fade run, then finishButton is clicked and the position and text alpha are
 * restored. OnMenuButtonClick cancels that sequence early, and DragScroll lets a pointer push the
 * text while it scrolls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System;
using System.Linq;
using DG.Tweening;
using DoozyUI;
using I2.Loc;

namespace MelteVan
{
    public class CreditsAnimation : MonoBehaviour
    {
        [SerializeField]
        protected UIButton finishButton;

        [SerializeField]
        protected TextMeshProUGUI creditsText = null;

        [SerializeField]
        protected TextMeshProUGUI versionText = null;

        [SerializeField]
        protected Author[] authors = null;

        [SerializeField]
        protected string[] musicTracks = null;
        [SerializeField]
        protected string licenseText = null;

        [Serializable]
        public class Author
        {
            public string nameRus;
            public string nameEng;
        }

        private RectTransform scrollRect = null;
        private Vector3 startPosition = Vector3.zero;
        private bool isScrolling = false;
        private float endPositionY;
        private const float speed = 200f;

        private Tweener fadeTweener;
        private Coroutine finishCoroutine;

        private void Awake()
        {
            SetInitialReferences();
            PrepareCreditsText();
        }

        private void OnEnable()
        {
            ResetCreditsPosition();
            isScrolling = true;
        }

        private void Start()
        {
            // versionText must hold format slots: {0} becomes the application version and {1} the
            // current year. Start runs once, so the slots are filled only once.
            versionText.text = string.Format(versionText.text, Application.version, DateTime.Now.Year);
        }

        private void SetInitialReferences()
        {
            scrollRect = GetComponent<RectTransform>();
        }

        private void ResetCreditsPosition()
        {
            scrollRect.anchoredPosition = new Vector2(0, 0 - Screen.height);
            // startPosition is recorded only on the first reset, while it is still zero. Later
            // screen-height changes therefore do not alter where the finish and menu handlers
            // return the panel.
            if (startPosition == Vector3.zero)
            {
                startPosition = scrollRect.anchoredPosition;
            }
            // Scrolling ends once the panel's Y passes its own height. For example, a
            // 3000-unit-tall panel stops after its position exceeds 3000.
            endPositionY = scrollRect.sizeDelta.y;
        }

        private void Update()
        {
            if (!isScrolling)
            {
                return;
            }
            scrollRect.localPosition += new Vector3(0, speed * Time.deltaTime, 0);
            if (scrollRect.localPosition.y <= endPositionY)
            {
                return;
            }
            // isScrolling is cleared before the coroutine starts, so the finish sequence is queued
            // only once and dragging stops.
            isScrolling = false;
            finishCoroutine = StartCoroutine(StopScrolling());
        }

        private void PrepareCreditsText()
        {
            // GetAuthor is called with indices 0 to 8, so authors needs at least nine entries.
            creditsText.text = ScriptLocalization.Credits.Main + " <br><br> " + GetAuthor(0) + " <br><br><br><br>"
                             + ScriptLocalization.Credits.Graphics + " <br><br> " + GetAuthor(1) + " <br> " + GetAuthor(2) + " <br><br><br><br>"
                             + ScriptLocalization.Credits.Animation + " <br><br> " + GetAuthor(3) + " <br><br><br><br>"
                             + ScriptLocalization.Credits.Sound + " <br><br> " + GetAuthor(4) + " <br><br><br><br>"
                             + ScriptLocalization.Credits.GameDesign + " <br><br> " + GetAuthor(5) + " <br><br><br><br>"
                             + ScriptLocalization.Credits.Music + " <br><br> " + GetAllMusicTracks() + " <br><br> " + licenseText + " <br><br><br><br><br><br><br><br><br>"
                             + "<br><br><br><br><br><br><br><br><br><br>"
                             + "<br><br><br><br>"
                             + ScriptLocalization.Credits.SpecialThanks + " <br><br> " + GetAuthor(6) + "<br> " + GetAuthor(7) + "<br> " + GetAuthor(8);
        }

        //для смены начальных надписей в титрах
        private string GetAuthor(int index)
        {
            // Any language code other than ru falls back to the English name.
            if (LocalizationManager.CurrentLanguageCode == "ru")
            {
                return authors[index].nameRus;
            }

            return authors[index].nameEng;
        }

        private string GetAllMusicTracks()
        {
            // Each track gets a trailing <br>, and an empty array yields an empty string.
            return musicTracks.Aggregate("", (current, track) => current + track + "<br>");
        }

        private IEnumerator StopScrolling()
        {
            yield return new WaitForSecondsRealtime(2f);
            // The fade handle is kept so OnMenuButtonClick can kill it before FinishScrolling
            // runs.
            fadeTweener = creditsText.DOFade(0, 2f)
                                          .OnComplete(FinishScrolling);
        }

        private void FinishScrolling()
        {
            if (finishButton != null && finishButton.isActiveAndEnabled)
            {
                finishButton.SendButtonClick();
            }
            scrollRect.anchoredPosition = startPosition;
            // Alpha is restored to 1 after the fade so the text is visible on the next run.
            creditsText.color = Colors.GetChangedAlpha(creditsText.color, 1f);
        }

        public void OnMenuButtonClick()
        {
            if (finishCoroutine != null)
            {
                StopCoroutine(finishCoroutine);
            }
            // Killing the tween skips its OnComplete, so finishButton is not clicked when the menu
            // button is used.
            fadeTweener?.Kill();
            scrollRect.anchoredPosition = startPosition;
            creditsText.color = Colors.GetChangedAlpha(creditsText.color, 1f);
        }

        public void DragScroll(BaseEventData data)
        {
            if (!(data is UnityEngine.EventSystems.PointerEventData pointerData) || !isScrolling)
            {
                return;
            }
            // Dragging is ignored once the panel is above its end height. A downward drag has a
            // negative delta and moves the text back.
            if (scrollRect.anchoredPosition.y > endPositionY)
            {
                return;
            }
            scrollRect.anchoredPosition += new Vector2(0f, pointerData.delta.y);
        }
    }
}
