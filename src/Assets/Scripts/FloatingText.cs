/*
 * Describes a floating text popup as a plain options object with no behaviour. It holds the
 * direction of travel, a DOTween ease, timings, font size, travel distance, an optional icon, a
 * spawn offset, a parent transform, and a text or textTerm string. The field defaults apply when
 * callers set only what they need.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    public class FloatingText
    {
        public enum Direction { Top, Left, Right, Bottom, None = 100 };
        public Direction moveDirection = Direction.Top;

        public Ease animationEase = Ease.InCirc;
        public Color color;
        public float duration = 3;
        public float hideDelay = 1;
        public int fontSize = 30;
        public float moveDistance = 100;
        public Sprite icon = null;
        public Vector3 spawnOffset = Vector3.zero;
        public Transform parentTransform;

        public string text;
        public string textTerm;
    }
}
