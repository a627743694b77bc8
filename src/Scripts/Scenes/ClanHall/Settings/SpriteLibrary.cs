/*
 * Holds sprites as one asset: fixed fields for the coin, crystal and layered potion and scroll
 * images, and an array searched by name for everything else.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Sprites the scripts pick by purpose or by name, held by the Settings component.
    /// </summary>
    public class SpriteLibrary : ScriptableObject
    {
        public Sprite coinImage;
        public Sprite crystalImage;

        public Sprite potionSmallBack;
        public Sprite potionSmallMiddle;
        public Sprite potionSmallTop;
        public Sprite potionMediumBack;
        public Sprite potionMediumMiddle;
        public Sprite potionMediumTop;
        public Sprite potionBigBack;
        public Sprite potionBigMiddle;
        public Sprite potionBigTop;
        public Sprite scrollSmallBack;

        [Tooltip("Sprites found by name: item slugs, potion and buff icons")]
        public Sprite[] sprites = new Sprite[0];

        public Sprite GetBuffSprite(BuffTypes buffType)
        {
            // Looks up the enum member's name, so BuffTypes.Speed needs a sprite named Speed in
            // sprites, in any letter case. Renaming a member breaks the match.
            return GetSpriteByName(buffType.ToString());
        }

        public Sprite GetSpriteByName(string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                return null;
            }

            // Null slots are skipped, the first match wins, and no match gives null.
            return sprites.FirstOrDefault(s => s != null &&
                string.Equals(s.name, spriteName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
