/*
 * Plays the fire particle when the breathe-fire event arrives, aims it at the player if the player
 * is within the attack range, and stops it after the particle system's main duration. While firing
 * at a near player, LateUpdate starts a new one-second DOTween look-at toward the player's current
 * position every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace MelteVan
{
    /// <summary>
    /// Controls the fire animation
    /// </summary>
    [DisallowMultipleComponent]
    public class Dragon_Flame : MonoBehaviour
    {
        ParticleSystem fireParticle;

        bool firing;
        bool isPlayerNear;

        Dragon_Attack dragonAttack;

        void OnEnable()
        {
            // References are taken here rather than in Start, so they exist before the first event
            // can arrive after subscribing.
            SetInitialReferences();
            CheckAsserts();
            MasterSingleton<Dragon_Master>.Instance.EventBreatheFire += BreatheFire;
        }

        void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventBreatheFire -= BreatheFire;
        }

        void SetInitialReferences()
        {
            fireParticle = GetComponentInChildren<ParticleSystem>();

            dragonAttack = GetComponent<Dragon_Attack>();
        }

        void CheckAsserts()
        {
        }

        void LateUpdate()
        {
            if (firing && isPlayerNear)
                    fireParticle.transform.DOLookAt(MasterSingleton<Player_Master>.Instance.gameObject.transform.position, 1f);
        }

        void BreatheFire()
        {
            // Nearness is decided once per breath; a player who comes closer mid-breath is not
            // tracked until the next breath.
            isPlayerNear = Vector3.Distance(Player_Master.Instance.transform.position, transform.position) <= Dragon_Attack.maxAttackDistance;
            if (isPlayerNear)
                fireParticle.transform.LookAt(Player_Master.Instance.gameObject.transform.position);

            firing = true;
            fireParticle.Play();

            MasterSingleton<Dragon_Master>.Instance.CallEventPlaySound(2);
            StartCoroutine(StopFiring());
        }

        IEnumerator StopFiring()
        {
            yield return new WaitForSeconds(fireParticle.main.duration);
            firing = false;

            fireParticle.Stop();
        }
    }
}
