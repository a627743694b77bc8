using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    /// <summary>
    /// The game's UI colours and alpha helpers.
    /// </summary>
    public static class Colors
    {
        #region Colors

        public static readonly Color green = new Color(0.36f, 0.69f, 0.22f, 1f);
        public static readonly Color orange = new Color(0.96f, 0.55f, 0.13f, 1f);
        public static readonly Color whiteBrown = new Color(0.93f, 0.85f, 0.72f, 1f);

        #endregion

        #region Alpha

        /// <summary>
        /// The colour with another alpha.
        /// </summary>
        public static Color GetChangedAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        /// <summary>
        /// Sets the alpha of a UI graphic (Image, TextMeshProUGUI, ...).
        /// </summary>
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            if (graphic != null)
            {
                graphic.color = graphic.color.GetChangedAlpha(alpha);
            }
        }

        public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.color = spriteRenderer.color.GetChangedAlpha(alpha);
            }
        }

        #endregion
    }
}
