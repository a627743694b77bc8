/*
 * Switches the dragon between asleep and awake. Sleeping turns off its Collider2D and every other
 * MonoBehaviour on the GameObject except this one and Dragon_Master; waking turns them back on.
 * The starting state comes from the sleeping field in Awake. Because this component and the hub
 * stay enabled, EventWakeUp still arrives while the other scripts are off.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Dragon_Sleep : MonoBehaviour
    {
        public bool sleeping;

        /// <summary>
        /// This list is captured once in Awake, so components added later are not toggled.
        /// </summary>
        private MonoBehaviour[] scripts;
        private Collider2D collider2d;

        private void OnEnable()
        {
            MasterSingleton<Dragon_Master>.Instance.EventSleep += Sleep;
            MasterSingleton<Dragon_Master>.Instance.EventWakeUp += WakeUp;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventSleep -= Sleep;
            MasterSingleton<Dragon_Master>.Instance.EventWakeUp -= WakeUp;
        }

        private void Awake()
        {
            SetInitialReferences();

            // Awake runs before OnEnable subscribes to the events, so the starting state is
            // applied by calling the method directly.
            if (sleeping)
                Sleep();
            else
                WakeUp();
        }

        private void SetInitialReferences()
        {
            scripts = GetComponents<MonoBehaviour>();

            collider2d = GetComponent<Collider2D>();
        }

        private void WakeUp()
        {
            sleeping = false;

            collider2d.enabled = true;

            EnableScripts(true);
        }

        private void Sleep()
        {
            sleeping = true;

            // Disabling the other scripts runs their OnDisable, which also detaches them from the
            // Dragon_Master events until WakeUp re-enables them.
            collider2d.enabled = false;

            EnableScripts(false);
        }

        private void EnableScripts(bool enable)
        {
            foreach (var script in scripts)
            {
                // Skipping itself keeps this component subscribed, which lets a later WakeUp reach
                // it.
                if (script == this) continue;
                // Dragon_Master is skipped so the event hub keeps working while the dragon sleeps.
                if (script == MasterSingleton<Dragon_Master>.Instance) continue;
                script.enabled = enable;
            }
        }
    }
}
