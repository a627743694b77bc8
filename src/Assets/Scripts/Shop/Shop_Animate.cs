/*
 * Plays a purchase animation in which a copy of the bought item's picture flies from its shop
 * button to the inventory button. On enable the component caches the inventory button and the shop
 * window references, then subscribes to the shop master's bought-item event. Each event starts a
 * coroutine that waits 0.2 s and spawns a pooled copy of the matching button's three-layer image
 * at the same spot. The copy is tweened to the inventory button while it grows and then shrinks,
 * and it is recycled when the sequence completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using DG.Tweening;
using System.Linq;

namespace MelteVan
{
	public class Shop_Animate: MonoBehaviour
	{
		/// <summary>
		/// Total flight time in seconds; the grow phase takes one fifth of it and the shrink phase
		/// takes the rest.
		/// </summary>
		[Range(0.3f, 3f)]
		public float buyAnimationTime = 1f;
		public Ease buyAnimationEase;

		private GameObject inventoryButton;
		private ShopWindowRefs shopWindowRefs;

		void OnEnable ()
		{
			SetInitialReferences ();

			MasterSingleton<Shop_Master>.Instance.EventAnimateBoughtItem += EventAnimateBoughtItem;
		}

		void OnDisable ()
		{
			// When the shop master is already gone there is no event left to unsubscribe from.
			if (MasterSingleton<Shop_Master>.Instance == null)
				return;

			MasterSingleton<Shop_Master>.Instance.EventAnimateBoughtItem -= EventAnimateBoughtItem;
		}

		void SetInitialReferences ()
		{
			ButtonsPanelRefs buttonsPanelRefs = SceneReferences.GetReference<ButtonsPanelRefs> ();
			inventoryButton = buttonsPanelRefs.inventoryButton.gameObject;

			shopWindowRefs = SceneReferences.GetReference<ShopWindowRefs> ();
		}

		void EventAnimateBoughtItem (ShopItem shopItem)
		{
			StartCoroutine (AnimateBoughtItem (shopItem));
		}

		IEnumerator AnimateBoughtItem (ShopItem shopItem)
		{
			yield return new WaitForSeconds (0.2f);

			GameObject itemImage = CreateItemImageCopy (shopItem);
			// If no button in the content grid shows this item, for example because another
			// category is open, nothing is animated.
			if (itemImage == null)
				yield break;

			Vector3 inventoryPosition = inventoryButton.transform.position;
			// Example: with buyAnimationTime 1, the image grows to 1.5 over 0.2 s, then shrinks to
			// 0 over the next 0.8 s, while it moves for the full 1 s.
			float scaleAnimationTime = buyAnimationTime / 5f;

			Sequence buyAnimation = DOTween.Sequence ();
			buyAnimation.Append (itemImage.transform.DOScale (1.5f, scaleAnimationTime));
			buyAnimation.Insert (0, itemImage.transform.DOMove (inventoryPosition, buyAnimationTime));
			buyAnimation.Insert (scaleAnimationTime, itemImage.transform.DOScale (0, buyAnimationTime - scaleAnimationTime));
			// The ease is set on the whole sequence, so it shapes the combined timeline rather
			// than each tween separately.
			buyAnimation.SetEase (buyAnimationEase);
			buyAnimation.OnComplete (() => AfterBuyAnimationComplete (itemImage));
		}

		void AfterBuyAnimationComplete (GameObject itemImage)
		{
			// Returns the copy to the pool instead of destroying it, so later purchases can reuse
			// it.
			itemImage.Recycle ();
		}

		GameObject CreateItemImageCopy (ShopItem shopItem)
		{
			GameObject shopButtonImage = GetButtonImage (shopItem);
			if (shopButtonImage == null)
				return null;

			GameObject prefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab (PrefabNames.ShopButtonImage);
			// The copy is spawned under the same parent as the original so that the copied anchors
			// and anchoredPosition place it exactly over the button.
			GameObject copy = prefab.Spawn (shopButtonImage.transform.parent);
			copy.transform.localScale = prefab.transform.localScale;

			RectTransform copyTransform = copy.GetComponent<RectTransform> ();
			RectTransform shopButtonTransform = shopButtonImage.GetComponent<RectTransform> ();
			copyTransform.anchorMax = shopButtonTransform.anchorMax;
			copyTransform.anchorMin = shopButtonTransform.anchorMin;
			copyTransform.anchoredPosition = shopButtonTransform.anchoredPosition;

			ShopButtonImagesRefs buyItemImagesRefs = copy.GetComponent<ShopButtonImagesRefs> ();
			// The first three Image components in hierarchy order are mapped to the back, middle
			// and top layers, so the button's image group needs at least three.
			Image[] itemImages = shopButtonImage.GetComponentsInChildren<Image> ();

			buyItemImagesRefs.backImage.sprite = itemImages [0].sprite;
			buyItemImagesRefs.backImage.color = itemImages [0].color;
			buyItemImagesRefs.middleImage.sprite = itemImages [1].sprite;
			buyItemImagesRefs.middleImage.color = itemImages [1].color;
			buyItemImagesRefs.topImage.sprite = itemImages [2].sprite;
			buyItemImagesRefs.topImage.color = itemImages [2].color;

			return copy;
		}

		GameObject GetButtonImage (ShopItem shopItem)
		{

			// Scans the content grid's direct children for the ShopButton holding this exact item
			// and returns its "Item Images" child, or null when none matches.
			return shopWindowRefs.shopContentGrid.transform
				.Cast<Transform> ()
				.Select (child => child.GetComponent<ShopButton> ())
				.Where (shopButton => shopButton.shopItem == shopItem)
				.Select (shopButton => shopButton.gameObject.transform.Find ("Item Images").gameObject)
				.FirstOrDefault ();
		}
	}
}
