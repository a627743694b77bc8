/*
 * At start, resizes this RectTransform so its height equals the smaller screen dimension while
 * keeping its aspect ratio. It then scales every descendant's size by the same factor.
 */
using UnityEngine;

namespace MelteVan
{
    //растягивание картинки по контейнеру, предварительно растянутому
    public class ScaleImageToFit : MonoBehaviour
    {
        private void Start()
        {
            FitImage(transform);
        }

        void FitImage(Transform canvasGroup)
        {
            RectTransform[] rects = canvasGroup.GetComponentsInChildren<RectTransform>();
            RectTransform parentRect = canvasGroup.GetComponent<RectTransform>();
            float gameScreenWidth = Screen.height < Screen.width ? Screen.height : Screen.width;
            float parentRectAspectRatio = parentRect.sizeDelta.x / parentRect.sizeDelta.y;
            float parentRectHeight = parentRect.sizeDelta.y;
            parentRect.sizeDelta = new Vector2(gameScreenWidth * parentRectAspectRatio, gameScreenWidth);
            // For example, a 1000x500 parent on a 1920x1080 screen becomes 2160x1080, a factor of
            // 2.16, so a 100x100 child becomes 216x216. Only sizes change, not positions.
            float heightDifference = parentRect.sizeDelta.y / parentRectHeight;
            foreach (RectTransform rect in rects)
            {
                if (rect == parentRect) continue;
                rect.sizeDelta = new Vector2(rect.sizeDelta.x * heightDifference, rect.sizeDelta.y * heightDifference);
            }

        }
    }
}
