/*
 * Slot component that forwards a drop of a dragged item object to Inventory_Master's drop event,
 * passing this slot and the dropped item's data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelteVan
{
    public class Inventory_Slot : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDropHandler
    {
        [HideInInspector] public InventorySlotData slotData;
        [HideInInspector] public Item_Data itemData;
    
        public void OnPointerDown(PointerEventData eventData) { }
    
        public void OnBeginDrag(PointerEventData eventData) { }

        public void OnDrop(PointerEventData eventData)
        {
            var item = eventData.pointerDrag.GetComponent<Item_Data>();
        
            // Objects without Item_Data, or holding an item of type None, are ignored, so no drop
            // event fires for them.
            if (item == null || item.itemStack.item.itemType == ItemTypes.None)
                return;

            Inventory_Master.Instance.CallEventOnDropItemInSlot(this, item);
        }
    }
}
