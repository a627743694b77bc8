/*
 * One-shot trigger that reacts to the dragon's own collider rather than the player's. On first
 * entry it starts the dragon's grow animation, with or without fire breath. When stopTime is
 * positive it also halts the dragon and uses a coroutine to resume its movement after that many
 * seconds. Later entries are ignored because triggerFired is never reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    public class DragonGrowPoint : MonoBehaviour
    {
        public bool breatheFire;
        public float stopTime;
        bool triggerFired;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (Dragon_Master.Instance == null)
            {
                return;
            }
            // The triggerFired check makes this run once per component lifetime, even if the
            // dragon leaves and re-enters.
            if (triggerFired || !other.CompareTag(Dragon_Master.Instance.gameObject.tag))
            {
                return;
            }
            triggerFired = true;
            Dragon_Master.Instance.CallEventStartGrowAnimation(breatheFire);
            // A stopTime of zero or less leaves the dragon moving, so no coroutine is started.
            if (stopTime > 0)
            {
                Dragon_Master.Instance.CallEventStopMove();
                StartCoroutine(StartMove());
            }
        }

        IEnumerator StartMove()
        {
            yield return new WaitForSeconds(stopTime);
            Dragon_Master.Instance.CallEventStartMove();
        }
    }
}
