/*
 * Copies the inspector-assigned tutorial overlay, text and skip button into static fields on
 * enable for instance-free access.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace MelteVan
{
	public class TutorialReferences : BaseReferences<TutorialReferences>
	{
		public static SpriteRenderer focusOverlay;
		public static TextMeshPro tutorialText;
		public static Button skipButton;
		public static RectTransform skipButtonRectTransform;

		public SpriteRenderer _focusOverlay;
		public TextMeshPro _tutorialText;
		public Button _skipButton;

		void OnEnable ()
		{
			CheckAsserts ();
			focusOverlay = _focusOverlay;
			tutorialText = _tutorialText;
			skipButton = _skipButton;
			// The stored RectTransform belongs to the skip button's parent, not to the button
			// itself.
			skipButtonRectTransform = _skipButton.transform.parent.GetComponent<RectTransform> ();
		}
		
		void CheckAsserts ()
		{
		}
	}
}
