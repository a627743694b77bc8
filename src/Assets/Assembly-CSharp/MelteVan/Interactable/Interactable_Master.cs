/*
 * Acts as the event hub for one interactable object. Sibling components raise interaction and
 * progress events through its Call methods and subscribe to the events they need. Interaction
 * events carry no data. Progress events carry a float: the duration for BeginProgress, and a
 * percentage for Progress and EndProgress.
 */
using UnityEngine;

namespace MelteVan
{
    public class Interactable_Master : MonoBehaviour
    {
        public event System.Action EventBeginInteract;
        public event System.Action EventEndInteract;
        public event System.Action EventInteractCompleted;
        public event System.Action EventDisableInteract;

        public event System.Action<float> EventBeginProgress;
        public event System.Action<float> EventProgress;
        public event System.Action<float> EventEndProgress;

        public void CallEventBeginInteract()
        {
            // The delegate is copied to a local first, so a subscriber that unsubscribes between
            // the null check and the call cannot cause a null invocation. The other Call methods
            // follow the same pattern.
            var handler = EventBeginInteract;
            if (handler != null) handler();
        }

        public void CallEventEndInteract()
        {
            var handler = EventEndInteract;
            if (handler != null) handler();
        }

        public void CallEventInteractCompleted()
        {
            var handler = EventInteractCompleted;
            if (handler != null) handler();
        }

        /// <summary>
        /// Raises EventDisableInteract, not an event named after Destroy.
        /// </summary>
        public void CallEventDestroy()
        {
            var handler = EventDisableInteract;
            if (handler != null) handler();
        }

        public void CallEventBeginProgress(float progressDuration)
        {
            var handler = EventBeginProgress;
            if (handler != null) handler(progressDuration);
        }

        public void CallEventProgress(float currentProgress)
        {
            var handler = EventProgress;
            if (handler != null) handler(currentProgress);
        }

        /// <summary>
        /// Receives the last reported percent, 0 to 100, when the progress circle is hidden.
        /// </summary>
        public void CallEventEndProgress(float progressStopPercent)
        {
            var handler = EventEndProgress;
            if (handler != null) handler(progressStopPercent);
        }
    }
}
