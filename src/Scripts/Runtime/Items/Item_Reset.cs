/*
 * Restores the item's sprite colour, local position and scale each time it is enabled, undoing
 * fades, moves and shrinks from an earlier use.
 */
using UnityEngine;

namespace MelteVan
{
    public class Item_Reset : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        private void OnEnable()
        {
            ResetItem();
        }

        private void ResetItem()
        {
            // White removes any tint or alpha fade applied to the sprite.
            spriteRenderer.color = Color.white;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
        }
    }
}
