/*
 * A stone that stays Static until EventActivateTrap makes its Rigidbody2D Dynamic, after which it
 * rolls under physics. When freezeAfterStop is set, LateUpdate watches its velocity and freezes
 * and recolours the stone once it has rested long enough. EventDeactivateTrap freezes it the same
 * way. Player contact with an unfrozen stone deals damage, fades the sprite and plays the shatter
 * particles. OnEnable restores the position, the colour and the Static body.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Trap_Master))]
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(Trap_Activator))]
    public class Trap_RollingStone : MonoBehaviour
    {
        public int damageAmount = 50;
        public bool freezeAfterStop = true;
        public Color freezeColor;

        // Components references
        private Trap_Master trapMaster;

        private bool trapTriggered;

        // Other references
        private Rigidbody2D rigidbody2d;

        private ParticleSystem shatters;
        private SpriteRenderer spriteRenderer;
        private Collider2D collider2d;

        private DateTime lastMoveTime;
        private bool logged;
        private Vector3 originPosition;
        private Color originColor;
        private bool moveStarted;

        #region MONOBEHAVIOUR

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            ResetStone();

            trapMaster.EventEnterTrap += TrapTriggered;
            trapMaster.EventActivateTrap += ActivateTrap;
            trapMaster.EventDeactivateTrap += FreezeStone;
        }

        private void OnDisable()
        {
            trapMaster.EventEnterTrap -= TrapTriggered;
            trapMaster.EventActivateTrap -= ActivateTrap;
            trapMaster.EventDeactivateTrap -= FreezeStone;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();

            rigidbody2d = GetComponent<Rigidbody2D>();
            collider2d = GetComponent<Collider2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            shatters = GetComponentInChildren<ParticleSystem>();

            // Static from the start, so the stone holds still until ActivateTrap.
            rigidbody2d.bodyType = RigidbodyType2D.Static;

            originPosition = transform.localPosition;
            originColor = spriteRenderer.color;
        }

        private void ActivateTrap()
        {
            if (rigidbody2d == null)
                return;

            // Starts the rest timer at activation, so IsStoneStopped counts idle time from here
            // until the first real movement refreshes it.
            lastMoveTime = DateTime.Now;
            rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
            rigidbody2d.simulated = true;
            trapMaster.CallEventPlayTrapSound(0);
        }

        private void LateUpdate()
        {
            if (!freezeAfterStop)
                return;

            // A Static body means the stone is either not yet activated or already frozen, so
            // there is nothing to watch.
            if (rigidbody2d == null || rigidbody2d.bodyType == RigidbodyType2D.Static)
                return;

            // for some weird reason first few frames stone isn't moving so we need to skip it
            if (!moveStarted)
            {
                moveStarted = IsMoveStarted();
                return;
            }

            if (IsStoneStopped())
            {
                FreezeStone();
                trapMaster.CallEventStopTrapSound();
            }
        }

        #endregion

        #region FUNCTIONS

        private bool IsMoveStarted()
        {
            // A sqrMagnitude of 20 is a speed of about 4.47 units per second. Below that the stone
            // counts as not yet moving, and stop checks are skipped.
            return rigidbody2d.velocity.sqrMagnitude > 20;
        }

        /// <summary>
        /// Example: the speed must stay under about 0.028 (sqrMagnitude 0.0008) for more than 0.2
        /// s. The timer compares DateTime.Now, which is wall-clock time rather than game time.
        /// </summary>
        private bool IsStoneStopped()
        {
            // stay same position
            if (rigidbody2d.velocity.sqrMagnitude < 0.0008f)
            {
                // if it does it too long = trap was stopped
                if ((DateTime.Now - lastMoveTime).TotalSeconds > 0.2f)
                {
                    return true;
                }
            }
            // or just reset imobile timer
            else
            {
                lastMoveTime = DateTime.Now;
            }
            return false;
        }

        private void ResetStone()
        {
            // Clearing moveStarted makes the next activation wait for real motion again before any
            // stop check.
            trapTriggered = false;
            moveStarted = false;

            collider2d.isTrigger = false;
            collider2d.enabled = true;
            rigidbody2d.bodyType = RigidbodyType2D.Static;
            rigidbody2d.constraints = RigidbodyConstraints2D.None;

            transform.localPosition = originPosition;
            spriteRenderer.color = originColor;
        }

        private void FreezeStone()
        {
            // Both checks keep a shattered or already frozen stone from being frozen or recoloured
            // again.
            if (trapTriggered || rigidbody2d.constraints == (RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY))
                return;

            if (rigidbody2d.bodyType != RigidbodyType2D.Static)
            {
                rigidbody2d.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
                spriteRenderer.DOColor(freezeColor, 0.1f);
                rigidbody2d.bodyType = RigidbodyType2D.Static;
            }
        }

        private void TrapTriggered(GameObject collisionObject)
        {
            // Objects on layer 15 get a 1000-point durability cut on the nearest Trap_Master among
            // their parents. This happens before, and regardless of, the player check.
            if (collisionObject.layer == 15)
            {
                var enemyMaster = collisionObject.GetComponentInParent<Trap_Master>();
                if (enemyMaster != null)
                    enemyMaster.CallEventReduceDurability(1000);
            }

            if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
                return;

            // A stone that has already hit the player, or is frozen in place, deals no damage.
            if (trapTriggered || rigidbody2d.constraints == (RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY))
                return;

            trapTriggered = true;
            // Disabling the collider stops further contacts. The Static body then holds the stone
            // where it broke while the sprite fades out.
            collider2d.isTrigger = true;
            collider2d.enabled = false;
            trapMaster.CallEventDoDamage();
            rigidbody2d.bodyType = RigidbodyType2D.Static;
            spriteRenderer.DOFade(0, 0.2f);

            if (shatters != null)
                shatters.Play();

            // The sound started on activation is stopped before sound 1 plays.
            trapMaster.CallEventStopTrapSound();
            trapMaster.CallEventPlayTrapSound(1);
        }

        #endregion
    }
}
