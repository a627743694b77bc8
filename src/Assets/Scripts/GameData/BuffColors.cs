/*
 * Serializable pairing of a buff type with its display color.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    [Serializable]
    public class BuffColors
    {
        public BuffTypes buffType;
        public Color     color;
    }
}
