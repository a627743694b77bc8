/*
 * Marks a fork hook in the editor by drawing a wire sphere of radius one in the chosen color.
 */
using UnityEngine;

namespace MelteVan
{
    public class ForkHook : MonoBehaviour
    {
        [SerializeField] protected Color color;

        void OnDrawGizmos()
        {
            Gizmos.color = color;
            Gizmos.DrawWireSphere(transform.position, 1f);
        }
    }
}
