using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Small helpers on Unity objects and collections. They live in MelteVan so that they win over
    /// .NET's own LINQ Shuffle (which is lazy and leaves the source as it is).
    /// </summary>
    public static class Extensions
    {
        #region Transform

        /// <summary>
        /// The direct children of the transform, in order.
        /// </summary>
        public static GameObject[] GetAllChildren(this Transform parent)
        {
            var children = new GameObject[parent.childCount];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = parent.GetChild(i).gameObject;
            }
            return children;
        }

        public static void DestroyChildren(this Transform parent)
        {
            foreach (var child in parent.GetAllChildren())
            {
                Object.Destroy(child);
            }
        }

        /// <summary>
        /// Whether the position is inside the main camera's view.
        /// </summary>
        public static bool IsObjectInsideCameraView(this Transform transform)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return false;
            }

            Vector3 viewportPoint = camera.WorldToViewportPoint(transform.position);
            return viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
        }

        #endregion

        #region Collections

        /// <summary>
        /// Shuffles the array in place (UnityEngine.Random) and returns it.
        /// </summary>
        public static T[] Shuffle<T>(this T[] array)
        {
            Shuffle((IList<T>)array);
            return array;
        }

        /// <summary>
        /// Shuffles the list in place (UnityEngine.Random).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        #endregion

        #region Enums

        public static MoveDirection GetReverted(this MoveDirection direction)
        {
            switch (direction)
            {
                case MoveDirection.Up:
                    return MoveDirection.Down;
                case MoveDirection.Down:
                    return MoveDirection.Up;
                case MoveDirection.Left:
                    return MoveDirection.Right;
                case MoveDirection.Right:
                    return MoveDirection.Left;
                default:
                    return MoveDirection.None;
            }
        }

        #endregion
    }
}
