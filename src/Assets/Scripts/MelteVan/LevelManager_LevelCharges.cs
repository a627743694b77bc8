/*
 * Runs the pre-level preparation window, where the player picks one scroll and loads potions from
 * the inventory into a potion bar before a level begins. On enable it caches scene references and
 * tutorial objects, then waits for the level-before-start event. StartLevelCharges either skips
 * the window (settings flag or episode index 0) or spawns one button per inventory item plus the
 * potion-bar slots and shows the window. Clicks move counts between SlotButton entries and either
 * a PotionBarSlot or the selected-scroll display. The continue button runs StartLevel and then
 * AddScrollIntoGame, which pass the chosen potions and scroll to the game and unpause it once the
 * window has animated out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

using I2.Loc;
using DG.Tweening;

using TMPro;
using DoozyUI;


namespace MelteVan
{
	public class LevelManager_LevelCharges : MonoBehaviour
	{
		#region fields

		[SerializeField]
		protected PotionBarSlot potionBarSlotPrefab = null;
		
		[SerializeField]
		protected UIButton buyPotionSlotButtonPrefab = null;
		
		[SerializeField]
		protected AudioClip scrollSound = null;

		[SerializeField]
		protected AudioClip potionSound = null;

		private ObjectivesWindowRefs objectivesWindow = null;
		private UIElement objectivesElement = null;
		private InfoPanelRefs infoPanel = null;
		/// <summary>
		/// One entry per inventory item spawned in LoadItemsFromInventory; looked up by item
		/// reference when a potion or scroll is returned to its button.
		/// </summary>
		private List<SlotButton> slotButtons = null;

		/// <summary>
		/// Cap on the amount stacked in one bar slot; GetFirstSuitableSlotIndex refuses a matching
		/// slot that has reached it.
		/// </summary>
		private const int maxPotionsInSlot = 9;
		/// <summary>
		/// Filled by AddPotionSlot in bar order; StartLevel reads the entries that hold an item,
		/// and GetFirstSuitableSlotIndex searches it.
		/// </summary>
		public List<PotionBarSlot> slots = null;

		/// <summary>
		/// Set to the first scroll and first potion button spawned; a non-null value is what
		/// enables the matching tutorial.
		/// </summary>
		private Transform firstScrollTransform = null;
		private Transform firstPotionTransform = null;
		/// <summary>
		/// Found by tutorial name in SetTutorialReferences; each is set to null once the player
		/// removes an item of its kind, which stops later clicks from driving it.
		/// </summary>
		private Tutorial_Master scrollTutorial = null;
		private Tutorial_Master potionTutorial = null;
		private UIButton buyPotionSlotButton = null;

		#endregion


		#region MonoBehaviour

		/// <summary>
		/// References are resolved before subscribing because StartLevelCharges uses them.
		/// </summary>
		private void OnEnable()
		{
			SetInitialReferences();
			SetTutorialReferences();
			
			MasterSingleton<LevelManager_Master>.Instance.EventLevelBeforeStart += StartLevelCharges;
		}

		private void OnDisable()
		{
			// The master singleton may already be gone during teardown, so unsubscribing is
			// skipped in that case.
			if (MasterSingleton<LevelManager_Master>.Instance == null) return;
			
			MasterSingleton<LevelManager_Master>.Instance.EventLevelBeforeStart -= StartLevelCharges;
		}

		#endregion


		#region methods

		private void SetInitialReferences()
		{
			objectivesWindow = SceneReferences.GetReference<ObjectivesWindowRefs>();
			objectivesElement = objectivesWindow.GetComponent<UIElement>();
			infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
			slotButtons = new List<SlotButton>();
			
			// The in-game scroll display starts hidden; AddScrollIntoGame activates it when the
			// level starts.
			infoPanel.activeScroll.gameObject.SetActive(false);
		}

		private void SetTutorialReferences()
		{
			// Tutorials are matched by their Tutorial_Name string; either one can be absent, which
			// leaves its field null and disables that tutorial.
			var tutorialNames = FindObjectsOfType<Tutorial_Name>();
			if (tutorialNames == null) return;

			var scrollTutorialName = tutorialNames.FirstOrDefault(t => t.tutorialName == "ScrollTutorial");
			if (scrollTutorialName != null) scrollTutorial = scrollTutorialName.GetComponent<Tutorial_Master>();

			var potionTutorialName = tutorialNames.FirstOrDefault(t => t.tutorialName == "PotionTutorial");
			if (potionTutorialName != null) potionTutorial = potionTutorialName.GetComponent<Tutorial_Master>();
		}

		/// <summary>
		/// Order matters: the inventory buttons must exist before the empty-container text checks
		/// slotButtons.Count, and the first-button transforms must be set before
		/// ShowTutorialsIfNeeded reads them.
		/// </summary>
		private void StartLevelCharges()
		{
			if (HidePrepareWindow())
			{
				StartCoroutine(SkipPrepareWindow());
				return;
			}

			LoadItemsFromInventory();
			AddButtonsListeners();
			SpawnPotionSlots();

			ShowObjectivesWindow();
			ShowPrepareScroll(true);

			// The listeners run in this order on continue: StartLevel reports the potion contents
			// and starts the level, then AddScrollIntoGame moves the selected scroll to the info
			// panel.
			objectivesWindow.continueButton.OnClick.AddListener(StartLevel);
			objectivesWindow.continueButton.OnClick.AddListener(AddScrollIntoGame);

			// The window opens with no scroll chosen, which also hides the remove button.
			RemoveItemFromSelectedScrollSlot();
			objectivesWindow.emptyItemContainerText.gameObject.SetActive(slotButtons.Count == 0);

			StartCoroutine(ShowTutorialsIfNeeded());
		}

		/// <summary>
		/// Skip path: hides the window instantly and starts the level, waits in real time for the
		/// load overlay's out animation (1 second if there is no overlay), then unpauses and fills
		/// the bar with empty arrays.
		/// </summary>
		private IEnumerator SkipPrepareWindow()
		{
			UIManager.HideUiElement(objectivesElement.elementName, objectivesElement.elementCategory, true);
			MasterSingleton<LevelManager_Master>.Instance.CallEventLevelStarted();

			var loadOverlayRefs = SceneReferences.GetReference<LoadOverlayRefs>();
			var loadScreenOutDuration = loadOverlayRefs != null ? loadOverlayRefs.loadOverlay.outAnimations.TotalDuration : 1;
			yield return new WaitForSecondsRealtime(loadScreenOutDuration);

			GameManager_Pause.gamePaused = false;
			MasterSingleton<GameManager_Master>.Instance.CallEventUnPause();
			MasterSingleton<GameManager_Master>.Instance.gamePlaying = true;
			MasterSingleton<GameManager_Master>.Instance.CallEventFillPotionBar(new int[0], new int[0]);
		}

		/// <summary>
		/// True when the settings disable the window or the current episode index is 0.
		/// </summary>
		private bool HidePrepareWindow()
		{
			return Settings.gameSettings.hidePrepareWindow || GameState.currentEpisodeIndex == 0;
		}

		private void ShowPrepareScroll(bool visible)
		{
			objectivesWindow.scrollPrepare.gameObject.SetActive(visible);
		}

		/// <summary>
		/// Waits until the end of the frame before targeting buttons spawned this frame. At most
		/// one tutorial starts here; the potion tutorial can still follow through the chain set up
		/// in ShowScrollTutorial.
		/// </summary>
		private IEnumerator ShowTutorialsIfNeeded()
		{
			yield return new WaitForEndOfFrame();

			if (CanShowScrollTutorial())
			{
				ShowScrollTutorial();
				yield break;
			}
			else if (CanShowPotionTutorial())
			{
				ShowPotionTutorial();
				yield break;
			}
		}

		private bool CanShowScrollTutorial()
		{
			return scrollTutorial != null && firstScrollTransform != null;
		}

		private bool CanShowPotionTutorial()
		{
			return potionTutorial != null && firstPotionTransform != null;
		}

		/// <summary>
		/// Step 0 points at the first scroll button and step 1 at the remove button. If a potion
		/// tutorial is also possible, it is chained to start when the scroll tutorial finishes.
		/// </summary>
		private void ShowScrollTutorial()
		{
			scrollTutorial.CallEventSetStepTarget(0, firstScrollTransform);
			scrollTutorial.CallEventSetStepTarget(1, objectivesWindow.scrollRemoveButton.transform);
			scrollTutorial.CallEventShowGUITutorial();

			if (CanShowPotionTutorial())
				scrollTutorial.EventTutorialFinished += ShowPotionTutorial;
		}

		private void ShowPotionTutorial()
		{
			potionTutorial.CallEventSetStepTarget(0, firstPotionTransform);
			potionTutorial.CallEventShowGUITutorial();
		}

		private void StartLevel()
		{
			Debug.Log("StartLevel 1");
			// Zeroes the alpha of the first Image under the active scroll display.
			Colors.SetAlpha(infoPanel.activeScroll.GetComponentInChildren<Image>(), 0);
			
			// Both arrays use the same filter and order, so index i in each describes the same
			// slot. For example, slots (A,3), empty, (B,1) give [A,B] and [3,1].
			var itemIDs = slots
				.Where(t => t.item != null)
				.Select(t => t.item.id)
				.ToArray();

			var amounts = slots
				.Where(t => t.item != null)
				.Select(t => t.amount)
				.ToArray();

			Debug.Log("StartLevel 2");
			MasterSingleton<LevelManager_Master>.Instance.CallEventLevelStarted();
			MasterSingleton<GameManager_Master>.Instance.CallEventFillPotionBar(itemIDs, amounts);
			Debug.Log("StartLevel 3");
			// The window hides after a short real-time delay, and the game unpauses only when its
			// out animations end.
			StartCoroutine(HideWindow());
		}

		private void ShowObjectivesWindow()
		{
			UIManager.ShowUiElement(objectivesElement.elementName, objectivesElement.elementCategory, true);
		}

		private IEnumerator HideWindow()
		{
			yield return new WaitForSecondsRealtime(0.1f);

			// Clearing first leaves UnPauseGame as the only listener for this hide.
			objectivesElement.OnOutAnimationsFinish.RemoveAllListeners();
			objectivesElement.OnOutAnimationsFinish.AddListener(UnPauseGame);
			UIManager.HideUiElement(objectivesElement.elementName, objectivesElement.elementCategory);
		}

		private void UnPauseGame()
		{
			GameManager_Pause.gamePaused = false;
			MasterSingleton<GameManager_Master>.Instance.CallEventUnPause();
			MasterSingleton<GameManager_Master>.Instance.gamePlaying = true;
		}

		private void LoadItemsFromInventory()
		{
			// Only scroll and potion items are offered.
			var itemTypes = new ItemTypes[2]
			{
				ItemTypes.Scroll,
				ItemTypes.Potion
			};

			var items = MasterSingleton<Inventory_Master>.Instance
				.GetItemsByTypes(itemTypes)
				.OrderBy(x => x.itemType.ToString())
				.ToArray();

			var slotButtonPrefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.SlotButton);

			foreach (var item in items)
			{
				// One button per inventory entry, parented to the items layout, with its scale
				// reset to one after spawning.
				var slotButtonGameObject = slotButtonPrefab.Spawn(objectivesWindow.itemsLayoutGroup.transform);
				slotButtonGameObject.transform.localScale = Vector3.one;

				var slotButton = slotButtonGameObject.GetComponent<SlotButton>();
				slotButton.item = item;
				slotButtons.Add(slotButton);

				var actionItem = item;
				UnityAction onButtonClickAction = null;

				if (item.itemType == ItemTypes.Potion)
				{
					onButtonClickAction = () => OnPotionButtonClick(slotButton, actionItem);

					// Only the first potion button becomes the tutorial target; the scroll branch
					// below does the same for scrolls.
					if (firstPotionTransform == null)
						firstPotionTransform = slotButton.transform;
				}
				else if (item.itemType == ItemTypes.Scroll)
				{
					onButtonClickAction = () => OnScrollButtonClick(slotButton, actionItem);

					if (firstScrollTransform == null)
						firstScrollTransform = slotButton.transform;
				}

				slotButton.UpdateUI(item, onButtonClickAction);
			}
		}

		/// <summary>
		/// Returns the index of a slot that can take one more of this item. That is a slot already
		/// holding it, or -1 if that slot has reached maxPotionsInSlot; otherwise the last empty
		/// slot; otherwise -1. For example, if slot 0 holds the item at amount 9, the result is -1
		/// even when other slots are empty.
		/// </summary>
		private int GetFirstSuitableSlotIndex(Item item)
		{
			var firstSuitableSlot = slots.FirstOrDefault(s => s.item == item);
			if (firstSuitableSlot != null)
			{
				if (firstSuitableSlot.amount >= maxPotionsInSlot) return -1;
				return slots.IndexOf(firstSuitableSlot);
			}

			firstSuitableSlot = slots.LastOrDefault(s => s.item == null);
			if (firstSuitableSlot != null) return slots.IndexOf(firstSuitableSlot);

			return -1;
		}

		/// <summary>
		/// Matches by reference; returns null if no button holds this item.
		/// </summary>
		private SlotButton GetSlotButtonByItem(Item item)
		{
			return slotButtons.Where(t => t.item == item)
				.FirstOrDefault();
		}

		/// <summary>
		/// Hides the buy button once the bar length equals the configured maximum; nothing here
		/// shows it again.
		/// </summary>
		private void UpdateBuySlotButtonVisibility()
		{
			if (GameState.saveData.potionBarLength == Settings.gameSettings.potionPanelMaxSlotCount)
				buyPotionSlotButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Clears the bar and spawns the buy button first, so it is the bar's first child, then
		/// adds one slot per saved bar length.
		/// </summary>
		private void SpawnPotionSlots()
		{
			objectivesWindow.potionBar.transform.DestroyChildren();

			SpawnBuyPotionSlotButton();
			UpdateBuySlotButtonVisibility();

			for (int i = 0; i < GameState.saveData.potionBarLength; i++)
			{
				AddPotionSlot();
			}
		}

		private void SpawnBuyPotionSlotButton()
		{
			buyPotionSlotButton = Instantiate(buyPotionSlotButtonPrefab, objectivesWindow.potionBar.transform);
			buyPotionSlotButton.OnClick.AddListener(OnTryBuyPotionSlotButtonClick);
		}

		/// <summary>
		/// A new slot starts empty with its remove button hidden; OnPotionButtonClick shows the
		/// button once the slot is filled.
		/// </summary>
		private void AddPotionSlot()
		{
			var potionBarSlot = Instantiate(potionBarSlotPrefab, objectivesWindow.potionBar.transform);
			potionBarSlot.AddEmptyItemIntoSlot();
			potionBarSlot.ShowRemoveButton(false);
			this.slots.Add(potionBarSlot);
		}

		/// <summary>
		/// Resets the display to the localized not-selected state, with transparent images and no
		/// item, which AddScrollIntoGame treats as no scroll.
		/// </summary>
		private void RemoveItemFromSelectedScrollSlot()
		{
			objectivesWindow.selectedScrollTitle.text = ScriptLocalization.Unsorted.ScrollNotSelected;
			objectivesWindow.selectedScrollTitle.color = Color.red;

			objectivesWindow.selectedScrollItem.backImage.sprite = null;
			objectivesWindow.selectedScrollItem.backImage.color =
				Colors.GetChangedAlpha(Color.white, 0);

			objectivesWindow.selectedScrollItem.middleImage.sprite = null;
			objectivesWindow.selectedScrollItem.middleImage.color =
				Colors.GetChangedAlpha(Color.white, 0);

			objectivesWindow.selectedScrollItem.topImage.sprite = null;
			objectivesWindow.selectedScrollItem.topImage.color =
				Colors.GetChangedAlpha(Color.white, 0);

			objectivesWindow.selectedScrollItem.itemData.itemStack.item = null;

			objectivesWindow.scrollRemoveButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Each layer image is made opaque only when the item supplies a sprite for it.
		/// </summary>
		private void AddItemIntoSelectedScrollSlot(Item item)
		{
			objectivesWindow.selectedScrollTitle.text = item.TitleText;
			objectivesWindow.selectedScrollTitle.color = Colors.whiteBrown;

			objectivesWindow.selectedScrollItem.backImage.sprite = item.BackSprite;
			objectivesWindow.selectedScrollItem.backImage.color =
				Colors.GetChangedAlpha(Color.white, item.BackSprite != null ? 1 : 0);

			objectivesWindow.selectedScrollItem.middleImage.sprite = item.MiddleSprite;
			objectivesWindow.selectedScrollItem.middleImage.color =
				Colors.GetChangedAlpha(Color.white, item.MiddleSprite != null ? 1 : 0);

			objectivesWindow.selectedScrollItem.topImage.sprite = item.TopSprite;
			objectivesWindow.selectedScrollItem.topImage.color =
				Colors.GetChangedAlpha(Color.white, item.TopSprite != null ? 1 : 0);

			objectivesWindow.selectedScrollItem.itemData.itemStack.item = item;

			objectivesWindow.scrollRemoveButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Runs on continue after StartLevel. With no scroll (null, or an id not above 0) it only
		/// reveals the empty active-scroll display; the early return also skips the inventory
		/// removal, so nothing is consumed.
		/// </summary>
		private void AddScrollIntoGame()
		{
			var scrollBackImage = infoPanel.scrollImage;
			var scrollTopImage = infoPanel.scrollIconImage;
			Colors.SetAlpha(scrollBackImage, 0);
			Colors.SetAlpha(scrollTopImage, 0);

			infoPanel.activeScroll.gameObject.SetActive(true);
			var scroll = objectivesWindow.selectedScrollItem.itemData.itemStack.item;

			if (scroll == null || scroll.id <= 0) return;

			var scrollGameObject = objectivesWindow.selectedScrollItem.gameObject;
			// Gathered here so that every layer image of the moving scroll fades out.
			var scrollImages = scrollGameObject.GetComponentsInChildren<Image>();
			
			// Its own overriding Canvas sorts the flying scroll with fixed layer and order values.
			var canvas = scrollGameObject.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingLayerID = 627645301;
			canvas.sortingOrder = 1999;

			var scrollScale = new Vector3(0.85f, 0.85f, 1f);
			scrollGameObject.transform.SetParent(infoPanel.activeScroll.transform.parent);
			// SetUpdate(true) makes every tween here use unscaled time. The scroll moves for 3 s
			// while the scale tween shrinks it to 0.85 and destroys the object when it completes.
			scrollGameObject.transform
				.DOMove(infoPanel.activeScroll.transform.position, 3f)
				.SetEase(Ease.OutQuint)
				.SetUpdate(true);

			scrollGameObject.transform
				.DOScale(scrollScale, 3f)
				.SetUpdate(true)
				.OnComplete(() => Destroy(scrollGameObject));

			// A 0.5 s fade starting at 2.5 s, so it ends together with the 3 s move.
			foreach (var image in scrollImages)
				image.DOFade(0f, 0.5f).SetDelay(2.5f).SetUpdate(true);

			var scrollData = infoPanel.activeScroll.GetComponent<Item_Data>();

			scrollBackImage.sprite = scroll.BackSprite;
			scrollTopImage.sprite = scroll.TopSprite;

			// The panel images fade in from 2 s to 2.5 s, and the glow starts when the back
			// image's fade begins.
			scrollBackImage.DOFade(1, 0.5f).SetDelay(2).SetUpdate(true)
				.OnStart(() => infoPanel.scrollGlow.Play(true));

			scrollTopImage.DOFade(1, 0.5f).SetDelay(2).SetUpdate(true);

			// The scroll is handed to the panel's Item_Data before CallEventUseItem, then removed
			// from the inventory by id.
			scrollData.itemStack.item = scroll;

			infoPanel.activeScroll.CallEventUseItem();

			MasterSingleton<Inventory_Master>.Instance.CallEventRemoveItem(scroll.id);
		}

		/// <summary>
		/// Wires scroll removal and item-list paging; calling onValueChanged once applies the
		/// short-list rule immediately.
		/// </summary>
		private void AddButtonsListeners()
		{
			objectivesWindow.scrollRemoveButton.onClick.AddListener(
				() => OnRemoveScrollButtonClick());

			objectivesWindow.buttonScrollLeft.OnClick.AddListener(ScrollLeft);
			objectivesWindow.buttonScrollRight.OnClick.AddListener(ScrollRight);
			objectivesWindow.itemsContainer.onValueChanged.AddListener(onValueChanged);
			onValueChanged(Vector2.zero);
		}

		/// <summary>
		/// Returns one potion from a bar slot to its inventory button and clears the slot when its
		/// amount reaches zero. Any potion removal ends the potion tutorial for good by nulling it.
		/// </summary>
		private void OnRemoveItemButtonClick(PotionBarSlot slot)
		{
			slot.amount--;

			var slotButton = GetSlotButtonByItem(slot.item);
			slotButton.amount++;
			slotButton.UpdateAmountText();

			if (slot.amount == 0)
				slot.ClearSlot();

			Singleton<SoundManager>.Instance.PlaySingle(potionSound);
			
			if (potionTutorial == null) return;
			
			potionTutorial.CallEventHideTutorial();
			potionTutorial = null;
		}

		/// <summary>
		/// A scroll with an id above 0 goes back to its button's count before the slot is cleared.
		/// invokeTutorial is false when called from OnScrollButtonClick, so swapping scrolls does
		/// not end the scroll tutorial.
		/// </summary>
		private void OnRemoveScrollButtonClick(bool invokeTutorial = true)
		{
			var scroll = objectivesWindow.selectedScrollItem.itemData.itemStack.item;

			if (scroll != null && scroll.id > 0)
			{
				var slotButton = GetSlotButtonByItem(scroll);
				slotButton.amount++;
				slotButton.UpdateAmountText();
			}

			RemoveItemFromSelectedScrollSlot();
			Singleton<SoundManager>.Instance.PlaySingle(scrollSound);

			if (!invokeTutorial || scrollTutorial == null) return;

			scrollTutorial.CallEventHideTutorial();
			scrollTutorial = null;
		}

		/// <summary>
		/// Opens the purchase dialog only while the bar is below the maximum, passing
		/// AddNewPotionSlot as the dialog's callback.
		/// </summary>
		private void OnTryBuyPotionSlotButtonClick()
		{
			if (GameState.saveData.potionBarLength < Settings.gameSettings.potionPanelMaxSlotCount)
				MasterSingleton<GameManager_Master>.Instance.CallEventShowBuyPotionSlotDialog(AddNewPotionSlot);
		}

		/// <summary>
		/// Grows the saved bar length, appends one slot, hides the buy button at the cap, and
		/// saves.
		/// </summary>
		private void AddNewPotionSlot()
		{
			GameState.saveData.potionBarLength++;
			AddPotionSlot();
			UpdateBuySlotButtonVisibility();
			Singleton<SocialManager_Master>.Instance.CallEventSaveData();
		}

		/// <summary>
		/// Selecting a scroll first returns any current selection to its button without ending the
		/// tutorial. It then shows the new scroll and decrements this button's count.
		/// </summary>
		private void OnScrollButtonClick(SlotButton slotButton, Item item)
		{
			OnRemoveScrollButtonClick(false);
			AddItemIntoSelectedScrollSlot(item);
			Singleton<SoundManager>.Instance.PlaySingle(scrollSound);
			if (scrollTutorial != null)
				scrollTutorial.CallEventNextTutorialStep();

			slotButton.amount--;
		}

		/// <summary>
		/// Moves one potion from the button into the first suitable slot. Nothing happens if no
		/// slot fits or the button's count is 0; for example, a button with amount 2 clicked three
		/// times fills two potions and ignores the third.
		/// </summary>
		private void OnPotionButtonClick(SlotButton slotButton, Item item)
		{
			var slotIndex = GetFirstSuitableSlotIndex(item);

			if (slotIndex == -1 || slotButton.amount == 0)
				return;

			slotButton.amount--;

			slots[slotIndex].AddPotionIntoSlot(item.id);
			// The listener is replaced, so a slot refilled with the same item keeps a single
			// remove handler; the lambda captures slotIndex, a local of this call.
			slots[slotIndex].removeButton.onClick.RemoveAllListeners();
			slots[slotIndex].removeButton.onClick.AddListener(
				() => OnRemoveItemButtonClick(slots[slotIndex]));

			slots[slotIndex].ShowRemoveButton(true);
			Singleton<SoundManager>.Instance.PlaySingle(potionSound);
			
			if (potionTutorial == null) return;
			
			// Step 1 of the potion tutorial is aimed at the remove button of the slot just filled.
			potionTutorial.CallEventSetStepTarget(1, slots[slotIndex].removeButton.transform);
			potionTutorial.CallEventNextTutorialStep();
		}

		private void ScrollLeft()
		{
			StaticFunctions.ScrollRectMoveLeft(objectivesWindow.itemsContainer, 6);
		}

		private void ScrollRight()
		{
			StaticFunctions.ScrollRectMoveRight(objectivesWindow.itemsContainer, 6);
		}

		/// <summary>
		/// With five or fewer item buttons, the list is pinned to the start and both paging buttons
		/// are hidden; with more, this handler changes nothing.
		/// </summary>
		private void onValueChanged(Vector2 value)
		{
			if (objectivesWindow.itemsLayoutGroup.transform.childCount <= 5)
			{
				objectivesWindow.itemsContainer.horizontalNormalizedPosition = 0;
				objectivesWindow.buttonScrollLeft.gameObject.SetActive(false);
				objectivesWindow.buttonScrollRight.gameObject.SetActive(false);
			}
		}
		#endregion
	}
}
