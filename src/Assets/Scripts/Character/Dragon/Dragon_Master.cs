/*
 * Acts as a singleton event hub for the dragon. Each CallEvent method raises the matching event
 * with a null-conditional invoke, so a call with no subscribers does nothing. Dragon components
 * such as Dragon_Grow, Dragon_Sleep and Dragon_Sounds subscribe in OnEnable and unsubscribe in
 * OnDisable, so a disabled component stops receiving events. Handlers run synchronously in
 * subscription order. A CallEvent made inside a handler, as Dragon_Grow does with
 * CallEventBreatheFire, therefore runs to completion before the outer call returns.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Dragon_Master : MasterSingleton<Dragon_Master>
    {
        public event System.Action EventStartAttackAnimation;
        public event System.Action EventAttack;
        public event System.Action EventEndAttack;
        public event System.Action EventGrow;
        public event System.Action EventBreatheFire;
        public event System.Action EventSleep;
        public event System.Action EventWakeUp;
        public event System.Action EventStopMove;
        public event System.Action EventStartMove;
        public event System.Action EventPlayStepSound;
        /// <summary>
        /// Unlike the others, this event has no Event prefix; CallEventDisableDragon raises it.
        /// </summary>
        public event System.Action DisableDragon;
        public event System.Action EventPlayerAttacked;
        /// <summary>
        /// The bool is the needFlame flag that Dragon_Grow stores to decide whether to breathe fire
        /// on the next grow.
        /// </summary>
        public event System.Action<bool> EventStartGrowAnimation;
        /// <summary>
        /// The int is used directly as an index into Dragon_Sounds' dragonSounds and its matching
        /// AudioSource list.
        /// </summary>
        public event System.Action<int> EventPlaySound;
        public event System.Action<float> EventSpeedIncrease;
        public event System.Action<float> EventSpeedDeduction;

        private Dragon_FollowPath dragonFollowPath;

        /// <summary>
        /// Requires a Dragon_FollowPath on the same GameObject. The reference is only set in
        /// OnEnable, so reading this earlier dereferences null.
        /// </summary>
        public float DistanceToPlayer => dragonFollowPath.GetDistanceToPlayer();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetInitialReferences();
            CheckAsserts();
        }

        private void SetInitialReferences()
        {
            dragonFollowPath = GetComponent<Dragon_FollowPath>();
        }

        private void CheckAsserts()
        {
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public void CallEventStartAttackAnimation()
        {
            EventStartAttackAnimation?.Invoke();
        }

        public void CallEventAttack()
        {
            EventAttack?.Invoke();
        }

        public void CallEventEndAttack()
        {
            EventEndAttack?.Invoke();
        }

        public void CallEventGrow()
        {
            EventGrow?.Invoke();
        }

        public void CallEventBreatheFire()
        {
            EventBreatheFire?.Invoke();
        }

        public void CallEventSleep()
        {
            EventSleep?.Invoke();
        }

        public void CallEventWakeUp()
        {
            EventWakeUp?.Invoke();
        }

        public void CallEventStartGrowAnimation(bool needFlame)
        {
            EventStartGrowAnimation?.Invoke(needFlame);
        }

        public void CallEventStopMove()
        {
            EventStopMove?.Invoke();
        }

        public void CallEventStartMove()
        {
            EventStartMove?.Invoke();
        }

        public void CallEventPlayStepSound()
        {
            EventPlayStepSound?.Invoke();
        }

        public void CallEventDisableDragon()
        {
            DisableDragon?.Invoke();
        }

        public void CallEventPlayerAttacked()
        {
            EventPlayerAttacked?.Invoke();
        }

        /// <summary>
        /// The index is not checked here; Dragon_Sounds indexes its arrays with it unchanged.
        /// </summary>
        public void CallEventPlaySound(int soundIndex)
        {
            EventPlaySound?.Invoke(soundIndex);
        }

        public void CallEventSpeedIncrease(float value)
        {
            EventSpeedIncrease?.Invoke(value);
        }

        public void CallEventSpeedDeduction(float value)
        {
            EventSpeedDeduction?.Invoke(value);
        }
    }
}
