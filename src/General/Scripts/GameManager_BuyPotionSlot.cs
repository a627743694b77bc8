/*
 * Offers the player a paid extra potion slot through the shared confirmation dialog. The price
 * grows geometrically with the current potion bar length. Clicking Buy deducts crystals and calls
 * the action it was given, as long as the player can still afford the slot. Otherwise the crystal
 * shop opens with a callback that reopens this dialog, but only once the balance covers the price.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using I2.Loc;

namespace MelteVan
{
    public class GameManager_BuyPotionSlot : MonoBehaviour
    {
        /// <summary>
        /// The base price, and the factor by which each extra slot raises it.
        /// </summary>
        public int oneSlotPrice;
        public int priceMultiplier;

        void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventShowBuyPotionSlotDialog += ShowBuyPotionSlotDialog;
        }

        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;
            MasterSingleton<GameManager_Master>.Instance.EventShowBuyPotionSlotDialog -= ShowBuyPotionSlotDialog;
        }

        void ShowBuyPotionSlotDialog(UnityAction addSlotAction)
        {
            var price = GetSlotPrice();
            // The price is colored green when the current crystals cover it and red otherwise.
            string colorTag = string.Format("<color={0}>{1}</color>", (GameState.saveData.crystalsQuantity >= price) ? "green" : "red", price);
            string descr = string.Format(ScriptLocalization.Shop.BuyPotionSlotDescr, colorTag);
            // Only the left button has a callback, so the No button just closes the dialog.
            var settings = new DialogSettings { titleText = ScriptLocalization.Shop.BuyPotionSlotTitle, 
                dialogText = descr, 
                leftButtonCallBack = () => OnBuySlotClick(addSlotAction, price), 
                leftButtonColor = Colors.green, 
                leftButtonText = ScriptLocalization.Buttons.Buy,
                button2Color = Colors.orange,
                rightButtonText = ScriptLocalization.Buttons.No };
            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(settings);
        }

        int GetSlotPrice()
        {
            // The first two slots are not counted. Each later slot multiplies the price by (1 +
            // priceMultiplier): a bar length of 4 with a base of 10 and a multiplier of 1 gives
            // 10, then 20, then 40. A length of 2 or less keeps the base price.
            var slotsQuantity = GameState.saveData.potionBarLength - 2;
            var price = oneSlotPrice;
            for (int i = 0; i < slotsQuantity; i++)
            {
                price += price * priceMultiplier;
            }
            return price;
        }

        void OnBuySlotClick(UnityAction addSlotAction, int price)
        {
            // The balance is checked again at click time, since it may have changed while the
            // dialog was open.
            if(GameState.saveData.crystalsQuantity >= price)
            {
                MasterSingleton<Inventory_Master>.Instance.CallEventDeductCrystals(price);
                addSlotAction();
            }
            else
            {
                // After the crystal shop closes, the dialog reopens only if the purchase there
                // made the slot affordable.
                MasterSingleton<Shop_Master>.Instance.CallEventShowCrystalsShop(()=> ShowBuyDialog(addSlotAction, price));
            }
        }

        void ShowBuyDialog(UnityAction addSlotAction, int price)
        {
            if(GameState.saveData.crystalsQuantity >= price)
                MasterSingleton<GameManager_Master>.Instance.CallEventShowBuyPotionSlotDialog(addSlotAction);
        }
    }
}
