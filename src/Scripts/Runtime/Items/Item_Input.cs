/*
 * Handles pointer input on an inventory item: a click is forwarded to the item master, and
 * dragging lifts the item out of its slot, follows the pointer, and drops it back. OnPointerDown
 * records the source slot index on the item data; a negative index or an empty or Undefined item
 * turns every drag callback into a no-op. While dragging, raycasts pass through the item so the
 * drop target underneath can be found. If the drop misses every slot the item returns to its
 * source slot, and its size is always restored from the inventory item prefab.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_Input : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Tooltip("How long must pointer be down on this object to trigger a long press")]
        public float durationThreshold = 0.5f;

        /// <summary>
        /// Reset on every pointer down; a click fires only while this and itemDragged are both
        /// false.
        /// </summary>
        private bool longClickFired = false;
        private Vector3 screenPoint;
        /// <summary>
        /// World-space gap between the grab point and the item's position, so the item keeps the
        /// same spot under the pointer while it follows it.
        /// </summary>
        private Vector3 offset;

        private Inventory_UI inventoryUI = null;
        private Item_Master itemMaster = null;
        private Item_Data itemData = null;
        private bool itemDragged = false;
        private CanvasGroup canvasGroup = null;
        private Camera uiCamera = null;

        public void OnPointerDown(PointerEventData eventData)
        {
            var inventorySlot = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<Inventory_Slot>();
            // An item not under a slot gets -1, which CanDragItem treats as not draggable.
            itemData.dragFromSlotIndex = inventorySlot != null ? inventorySlot.slotData.slotIndex : -1;

            itemDragged = false;
            longClickFired = false;
            PointerDown();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The click is raised before the drag check, so items that cannot be dragged can still
            // be clicked.
            if (!longClickFired && !itemDragged)
            {
                PointerClick();
            }

            if (!CanDragItem())
            {
                return;
            }

            PointerUp();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
            inventoryUI = MasterSingleton<Inventory_Master>.Instance.GetComponent<Inventory_UI>();
            canvasGroup = GetComponent<CanvasGroup>();
            // References are taken in Start, so they exist only after the first frame this
            // component is active.
            uiCamera = SceneReferences.GetReference<CamerasRefs>().uiCamera;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!CanDragItem())
            {
                return;
            }

            itemDragged = true;
            MasterSingleton<Inventory_Master>.Instance.CallEventHighlightSlots(itemData.itemStack.item);

            offset = uiCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y)) - new Vector3(transform.position.x, transform.position.y);
            offset.z = 0;

            // Moving the item under the inventory's parent takes it out of its slot's hierarchy
            // while it is dragged.
            transform.SetParent(inventoryUI.inventoryObject.transform.parent);

            screenPoint = eventData.position;
            // The z of 1 is the distance in front of the UI camera that ScreenToWorldPoint
            // projects to.
            screenPoint.z = 1;
            transform.position = uiCamera.ScreenToWorldPoint(screenPoint) - offset;

            // Lets pointer raycasts reach what lies under the dragged item, which OnEndDrag needs
            // to find the target slot.
            canvasGroup.blocksRaycasts = false;
        }

        private bool CanDragItem()
        {
            return itemData.dragFromSlotIndex >= 0 && itemData.itemStack.item != null && itemData.itemStack.item.itemType != ItemTypes.Undefined;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!CanDragItem())
            {
                return;
            }

            screenPoint = eventData.position;
            screenPoint.z = 1;
            transform.position = uiCamera.ScreenToWorldPoint(screenPoint) - offset;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!CanDragItem())
            {
                return;
            }

            // Dropped on nothing or on something outside a slot, the item goes back to the slot
            // recorded at pointer down.
            if ((eventData.pointerCurrentRaycast.gameObject == null) || (eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<Inventory_Slot>() == null))
            {
                itemData.transform.SetParent(inventoryUI.slots[itemData.dragFromSlotIndex].transform);
                itemData.transform.position = inventoryUI.slots[itemData.dragFromSlotIndex].transform.position;
            }
            canvasGroup.blocksRaycasts = true;

            //Reset item 
            var prefabRectTransform = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.InventoryItem).GetComponent<RectTransform>();
            var itemSizeDelta = prefabRectTransform.sizeDelta;
            RectTransform rTransform = GetComponent<RectTransform>();
            // Anchors stretched to the parent plus the prefab's sizeDelta give the item its normal
            // in-slot size again after it was reparented.
            rTransform.anchorMin = Vector2.zero;
            rTransform.anchorMax = Vector2.one;
            rTransform.sizeDelta = itemSizeDelta;

            MasterSingleton<Inventory_Master>.Instance.CallEventRemoveHighlightSlots();
        }

        private void PointerDown()
        {
        }

        private void PointerClick()
        {
            itemMaster.CallEventPointerClick();
        }

        private void PointerLongClick()
        {
        }

        private void PointerUp()
        {
        }
    }
}
