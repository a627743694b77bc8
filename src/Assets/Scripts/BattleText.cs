using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// A text flying up (or down) from the knight: damage, healing, gold, crystals, buffs.
    /// </summary>
    public class BattleText
    {
        public enum Direction { Top, Bottom };
        public Direction battleTextDirection = Direction.Top;

        public string text = string.Empty;
        public Color color = Color.white;
        public Sprite icon;
        public int inlineSpriteIndex = -1;
        /// <summary> Vector3.zero: above the knight. </summary>
        public Vector3 spawnPosition = Vector3.zero;
        public float textFlyHeight = 3f;
        public float fontSize = 8f;
        public float duration = 2f;

        public BattleText()
        {
        }

        /// <summary>
        /// The name of a buff in its colour with its icon.
        /// </summary>
        public BattleText(BuffTypes buffType)
        {
            if (buffType == BuffTypes.None)
            {
                return;
            }

            I2.Loc.LocalizedString term = "Buffs/" + buffType;
            text = term.ToString();
            var buffColor = System.Array.Find(Settings.gameSettings.buffColors, b => b.buffType == buffType);
            color = buffColor != null ? buffColor.color : Color.white;
            icon = Settings.spriteLibrary.GetBuffSprite(buffType);
        }
    }
}
