/*
 * Event hub for the alchemy feature: components subscribe to its events, and other code raises
 * them through the matching CallEvent methods. Because each event is invoked with the
 * null-conditional operator, raising one that has no subscribers does nothing. Subscribers
 * unsubscribe in OnDisable, so a disabled component stops receiving events.
 */
using UnityEngine;

namespace MelteVan
{
    public class Alchemy_Master : MasterSingleton<Alchemy_Master>
    {
        public event System.Action EventShowAlchemyWindow;
        public event System.Action EventUpdateUI;
        public event System.Action EventUpdateCraftButtonText;
        public event System.Action EventPotionCrafted;
        public event System.Action<AlchemyRecipe> EventRecipeSelected;

        public void CallEventShowAlchemyWindow()
        {
            EventShowAlchemyWindow?.Invoke();
        }

        public void CallEventUpdateUI()
        {
            EventUpdateUI?.Invoke();
        }

        public void CallEventRecipeSelected(AlchemyRecipe alchemyRecipe)
        {
            EventRecipeSelected?.Invoke(alchemyRecipe);
        }

        public void CallEventUpdateCraftButtonText()
        {
            EventUpdateCraftButtonText?.Invoke();
        }

        public void CallEventPotionCrafted()
        {
            EventPotionCrafted?.Invoke();
        }

    }
}
