/*
 * Places a rock at a random depth along its local Z axis and, when a SortingGroup is attached,
 * picks a sorting order from that depth so farther rocks draw behind nearer ones.
 */
using UnityEngine;

namespace MelteVan
{
    public class FlyingRock : MonoBehaviour
    {
        public float minDistance, maxDistance;
        public bool randomDistance;

        void Start()
        {
            if (!randomDistance)
            {
                return;
            }
            float distance = Random.Range(minDistance, maxDistance);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, distance);

            UnityEngine.Rendering.SortingGroup rockRenderer = GetComponent<UnityEngine.Rendering.SortingGroup>();
            if (rockRenderer == null)
            {
                return;
            }
            // The thresholds are checked from the farthest down. For example, a distance of 20
            // fails >25, passes >15, and gets -65.
            if (distance > 25f)
            {
                rockRenderer.sortingOrder = -75;
            }
            else if (distance > 15f)
            {
                rockRenderer.sortingOrder = -65;
            }
            else if (distance > 7f)
            {
                rockRenderer.sortingOrder = -55;
            }
            else
            {
                rockRenderer.sortingOrder = -10;
            }
        }
    }
}
