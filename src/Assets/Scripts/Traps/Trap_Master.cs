/*
 * Central event hub for one trap object. Sibling trap components subscribe to its events in
 * OnEnable and unsubscribe in OnDisable, and callers raise the events through the matching
 * CallEvent methods. Each CallEvent method uses a null-conditional invoke, so raising an event
 * with no subscribers does nothing.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    public class Trap_Master : MonoBehaviour
    {
        #region EVENTS

        public event Action EventExitTrap;
        public void CallEventExitTrap() => EventExitTrap?.Invoke();

        public event Action EventActivateTrap;
        public void CallEventActivateTrap() => EventActivateTrap?.Invoke();

        public event Action EventRemoteActivateTrap;
        public void CallEventRemoteActivateTrap() => EventRemoteActivateTrap?.Invoke();

        public event Action EventDeactivateTrap;
        public void CallEventDeactivateTrap() => EventDeactivateTrap?.Invoke();

        public event Action EventAnimationEvent1Fired;
        public void CallEventAnimationEvent1Fired() => EventAnimationEvent1Fired?.Invoke();

        public event Action EventAnimationEvent2Fired;
        public void CallEventAnimationEvent2Fired() => EventAnimationEvent2Fired?.Invoke();

        public event Action EventDoDamage;
        public void CallEventDoDamage() => EventDoDamage?.Invoke();

        public event Action<int> EventReduceDurability;
        public void CallEventReduceDurability(int value) => EventReduceDurability?.Invoke(value);

        public event Action<int> EventPlayTrapSound;
        /// <summary>
        /// The int is passed unchanged to listeners. The traps here use 0 when activated and 1 when
        /// they hit the player.
        /// </summary>
        public void CallEventPlayTrapSound(int trapSoundIndex = 0) => EventPlayTrapSound?.Invoke(trapSoundIndex);

        public event Action<int[]> EventPlayRandomTrapSound;
        public void CallEventPlayRandomTrapSound(int[] trapSoundIndexs) => EventPlayRandomTrapSound?.Invoke(trapSoundIndexs);

        public event Action EventStopTrapSound;
        public void CallEventStopTrapSound() => EventStopTrapSound?.Invoke();

        /// <summary>
        /// Carries the object that entered, so each listener checks the player tag itself.
        /// </summary>
        public event Action<GameObject> EventEnterTrap;
        public void CallEventEnterTrap(GameObject enteredObject) => EventEnterTrap?.Invoke(enteredObject);

        #endregion
    }
}
