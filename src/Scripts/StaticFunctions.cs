using System.IO;
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MelteVan
{
    /// <summary>
    /// Helpers shared by the UI and the level scripts.
    /// </summary>
    public static class StaticFunctions
    {
        #region Maths

        /// <summary>
        /// Linear interpolation of x from [x0, x1] to [y0, y1] (not clamped).
        /// </summary>
        public static float Linear(float x, float x0, float x1, float y0, float y1)
        {
            if (Mathf.Approximately(x0, x1))
            {
                return y0;
            }
            return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        #endregion

        #region UI

        /// <summary>
        /// Records the shown element in DoozyUI's navigation history, so that going back hides it.
        /// </summary>
        public static void AddNavigationHistory(UIElement element)
        {
            var step = new NavigationPointerData();
            step.hide.Add(new NavigationPointer(element.elementName, element.elementCategory));
            UINavigation.AddItemToHistory(step);
        }

        /// <summary>
        /// Scrolls the horizontal scroll rect left by step of its content's elements.
        /// </summary>
        public static void ScrollRectMoveLeft(ScrollRect scrollRect, int step = 1, float duration = 0.5f, Ease ease = Ease.OutQuad)
        {
            ScrollRectMove(scrollRect, -step, duration, ease);
        }

        /// <summary>
        /// Scrolls the horizontal scroll rect right by step of its content's elements.
        /// </summary>
        public static void ScrollRectMoveRight(ScrollRect scrollRect, int step = 1, float duration = 0.5f, Ease ease = Ease.OutQuad)
        {
            ScrollRectMove(scrollRect, step, duration, ease);
        }

        private static void ScrollRectMove(ScrollRect scrollRect, int step, float duration, Ease ease)
        {
            int elementsCount = scrollRect.content != null ? scrollRect.content.childCount : 0;
            float elementStep = elementsCount > 1 ? 1f / (elementsCount - 1) : 1f;
            float target = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + step * elementStep);

            DOTween.To(() => scrollRect.horizontalNormalizedPosition, x => scrollRect.horizontalNormalizedPosition = x, target, duration)
                   .SetEase(ease);
        }

        #endregion

        #region Scenes

        /// <summary>
        /// The build index of the scene with that name, or -1 when there is none.
        /// </summary>
        public static int GetSceneIndexByName(string sceneName)
        {
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
                if (Path.GetFileNameWithoutExtension(scenePath) == sceneName)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
    }
}
