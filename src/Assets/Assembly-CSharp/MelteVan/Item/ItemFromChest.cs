/*
 * Shows an item sprite taken from a chest, optionally inside a bubble that masks it. The colours
 * set in the prefab are restored on every update.
 */
using UnityEngine;

namespace MelteVan
{
    public class ItemFromChest : MonoBehaviour
    {
        [SerializeField] protected SpriteRenderer bubbleRenderer;
        [SerializeField] protected SpriteRenderer itemRenderer;

        private Color bubbleColor;
        private Color itemColor;

        private void Awake()
        {
            // These are the authoring colours. UpdateSprites restores them, which undoes any fades
            // applied to a reused instance.
            bubbleColor = bubbleRenderer.color;
            itemColor = itemRenderer.color;
        }

        public void UpdateSprites(Sprite itemSprite, bool showBuble)
        {
            bubbleRenderer.enabled = showBuble;
            bubbleRenderer.color = bubbleColor;
            itemRenderer.sprite = itemSprite;
            itemRenderer.color = itemColor;
            // With the bubble shown, the item is drawn only inside the sprite mask. Without it,
            // the item is not masked.
            itemRenderer.maskInteraction = showBuble ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        }

        public SpriteRenderer[] GetSpriteRenderers()
        {
            // A new array on each call, always in bubble then item order.
            return new[] {bubbleRenderer, itemRenderer};
        }
    }
}
