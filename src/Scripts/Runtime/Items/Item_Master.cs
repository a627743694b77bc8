/*
 * Acts as the event hub of one item: sibling components subscribe to its events, and other code
 * raises them through the CallEvent methods. Each CallEvent method does nothing when there are no
 * subscribers. The three scroll-value queries return an int and fall back to 0 when nobody is
 * subscribed.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    public class Item_Master : MonoBehaviour
    {
        public event System.Action EventUseItem;
        public event System.Action EventPickUpItem;
        public event System.Action EventPointerClick;
        public event System.Action EventDestroyScroll;
        public event System.Action EventHideItem;
        public event System.Action EventStopAnimations;
        public event System.Action EventUpdatePotionAppearance;
        public event Action<int> EventSetItemID;
        public event Action<float> EventDestroyItem;
        public event ItemScrollValueEventHandler EventGetScrollLuckValue;
        public event ItemScrollValueEventHandler EventGetScrollHealthValue;
        public event ItemScrollValueEventHandler EventGetScrollResurrectionValue;

        /// <summary>
        /// Handler type for the scroll-value queries; it takes nothing and returns the value the
        /// handler reports.
        /// </summary>
        public delegate int ItemScrollValueEventHandler();

        public void CallEventUseItem()
        {
            EventUseItem?.Invoke();
        }

        public void CallEventPickUpItem()
        {
            EventPickUpItem?.Invoke();
        }

        public void CallEventPointerClick()
        {
            EventPointerClick?.Invoke();
        }

        public void CallEventDestroyScroll()
        {
            EventDestroyScroll?.Invoke();
        }

        public void CallEventHideItem()
        {
            EventHideItem?.Invoke();
        }

        public void CallEventStopAnimations()
        {
            EventStopAnimations?.Invoke();
        }

        public void CallEventUpdatePotionAppearance()
        {
            EventUpdatePotionAppearance?.Invoke();
        }

        public void CallEventSetItemID(int itemID)
        {
            EventSetItemID?.Invoke(itemID);
        }

        public void CallEventDestroyItem(float destroyDelay)
        {
            EventDestroyItem?.Invoke(destroyDelay);
        }

        public int CallEventGetScrollLuckValue()
        {
            // With several subscribers every handler runs but only the last one's return value
            // comes back, as with any multicast delegate.
            return EventGetScrollLuckValue?.Invoke() ?? 0;
        }

        public int CallEventGetScrollHealthValue()
        {
            return EventGetScrollHealthValue?.Invoke() ?? 0;
        }

        public int CallEventGetScrollResurrectionValue()
        {
            return EventGetScrollResurrectionValue?.Invoke() ?? 0;
        }
    }
}
