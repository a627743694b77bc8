using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Collects the scroll select window: the play button, a scrolling row of scrolls with left and
    /// right buttons, and the selected scroll's image, title and description.
    /// </summary>
    public class ScrollSelectWindowRefs : AutoReferencer<ScrollSelectWindowRefs>
    {
        public UIButton playButton;
        public HorizontalLayoutGroup scrollsLayoutGroup;
        public ScrollRect scrollContainer;
        public UIButton buttonScrollLeft;
        public UIButton buttonScrollRight;

        public Image selectedScrollImage;
        public TextMeshProUGUI scrollTitle;
        public TextMeshProUGUI scrollDescription;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }
    }
}
