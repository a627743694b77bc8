/*
 * Serializable pairing of a buff type with its display sprite.
 */
using UnityEngine;
using System;

namespace MelteVan
{
    [Serializable]
    public class BuffSprites
    {
        public BuffTypes buffType;
        public Sprite    sprite;
    }
}
