/*
 * Wakes the dragon once an object with the player's tag enters this trigger.
 */
using UnityEngine;

namespace MelteVan
{
    public class DragonEnablePoint : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(Player_Master.Instance.gameObject.tag))
            {
                return;
            }
            Dragon_Master.Instance.CallEventWakeUp();
        }
    }
}
