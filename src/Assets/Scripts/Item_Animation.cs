using UnityEngine;
using DG.Tweening;

namespace MelteVan {
	/// <summary>
	/// Item_Animation handles the Item's inventory sprite animation.
	/// </summary>
	public class Item_Animation : MonoBehaviour
    {
		#region Variables

		/// <summary> The Item's inventory sprite animation type. </summary>
		public ItemAnimationTypes itemAnimationType;

		/// <summary> The item's Animation Power. Higher value -- higher animation offset. </summary>
		public float animationPower = 0.3f;

		/// <summary> Animation's cicle time in seconds. </summary>
		public float animationCicleTime = 0.9f;
		/// <summary>
		/// This ease is applied to every step of the looping tween.
		/// </summary>
		public Ease animationEase = Ease.Linear;
		
		/// <summary> Roll object rotation handling. </summary>
		private bool turnRight;

		// Original local position Vector3 of a gameObject
		private Vector3 originValue;

		/// <summary> Hidden reference to parent Item_Master script. </summary>
		private Item_Master itemMaster;

		/// <summary>
		/// Kept so StopAnimations can kill the running loop. Each step's OnComplete replaces it
		/// with the next tween.
		/// </summary>
		private Tweener activeTweener;

		#endregion
		
		// ***************************************
		// Unity API
		// ***************************************
		
		/// <summary>
		/// Awake this instance.
		/// Handles and connects initial all external references for this class.
		/// </summary>
		void Awake()
        {
			SetInitialReferences();
		}

		/// <summary>
		/// When enabled, subscribe to coresponding events.
		/// </summary>
		void OnEnable()
        {
			// Awake runs before OnEnable, so itemMaster is already set here. This needs an
			// Item_Master on the same GameObject.
			itemMaster.EventStopAnimations += StopAnimations;
		}

		/// <summary>
		/// When disabled, unsubscribe from coresponding events.
		/// </summary>
		void OnDisable()
        {
			itemMaster.EventStopAnimations -= StopAnimations;
		}

		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences()
        {
			itemMaster = GetComponent<Item_Master>();
		}

		private void StopAnimations()
        {
			if (activeTweener != null)
				activeTweener.Kill();
		}

		/// <summary>
		/// Start animation depending of item's assigned animation type.
		/// </summary>
		void Start()
        {

			// The rest pose is captured once in Start; every later step compares against it.
			switch (itemAnimationType)
            {
				case ItemAnimationTypes.TopDown:
					originValue = transform.localPosition;
					ShowAnimationTopDown();
					break;
				case ItemAnimationTypes.Rotate:
					originValue = transform.localRotation.eulerAngles;
					ShowAnimationRotate();
					break;
				case ItemAnimationTypes.Scale:
					originValue = transform.localScale;
					ShowAnimationScale();
					break;
			}
		}
		
		// ***************************************
		// Private Methods
		// ***************************************

		/// <summary>
		/// Shows 'top-down' style animation, depending on item's animation power.
		/// </summary>
		void ShowAnimationTopDown()
        {
			Vector3 moveBy;
			float time = animationCicleTime;

			// The first step moves by power over half a cycle. Later steps swing by twice power
			// across the origin, so motion stays within origin ± power. Example: power 0.3, cycle
			// 0.9 gives +0.3 in 0.45s, then -0.6 in 0.9s, then +0.6.
			if (transform.localPosition.y > originValue.y)
            {
				moveBy = new Vector3(0, -animationPower * 2, 0);
			}
			else if (transform.localPosition.y < originValue.y)
            {
				moveBy = new Vector3(0, animationPower * 2, 0);
			}
			else
			{
				moveBy = new Vector3(0, animationPower, 0);
				time /= 2;
            }

			activeTweener = transform.DOBlendableLocalMoveBy(moveBy, time).SetEase(animationEase).OnComplete(ShowAnimationTopDown);
		}

		/// <summary>
		/// Shows 'scale' style animation, depending on item's animation power.
		/// </summary>
		void ShowAnimationScale()
		{
			Vector3 moveBy;
			float time = animationCicleTime;

			// Only the y scale is compared and changed.
			if (transform.localScale.y > originValue.y)
			{
				moveBy = new Vector3(0, -animationPower * 2, 0);
			}
			else if (transform.localScale.y < originValue.y)
			{
				moveBy = new Vector3(0, animationPower * 2, 0);
			}
			else
			{
				moveBy = new Vector3(0, animationPower, 0);
				time /= 2;
			}

			activeTweener = transform.DOBlendableScaleBy(moveBy, time).SetEase(animationEase).OnComplete(ShowAnimationScale);
		}

		/// <summary>
		/// Shows 'rotate' style animation, depending on item's animation power.
		/// </summary>
		void ShowAnimationRotate()
        {
            Vector3 rotateBy;
			float time = animationCicleTime;

			// Equal to the origin only before the first step. After that, turnRight alternates the
			// swing; since it starts false, the first full swing is negative.
			if (transform.localRotation.eulerAngles.z == originValue.z)
            {
				rotateBy = new Vector3(0, 0, animationPower);
				time /= 2;
			} else
            {
				if (turnRight)
                {
					rotateBy = new Vector3(0, 0, animationPower * 2);
					turnRight = false;
				} else
                {
					rotateBy = new Vector3(0, 0, -animationPower*2);
					turnRight = true;
				}
            }
			activeTweener = transform.DOBlendableRotateBy(rotateBy, time).SetEase(animationEase).OnComplete(ShowAnimationRotate);
		}		
	}
}
