/*
 * Publishes the inspector-assigned tutorial UI references to static fields on enable, so other
 * code can reach them without an instance. The canvas group and canvas are taken from the text
 * panel itself. Both the gesture images and the text panel start hidden. The statics keep the
 * values of the most recently enabled instance and are not cleared on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MelteVan
{
	public class TutorialGUIRefs : AutoReferencer<TutorialGUIRefs>
	{
		public static Animator tutorialGestureImages;
		public static RectTransform tutorialTextPanel;
		public static Image tutorialTextBackground;
		public static Canvas tutorialTextCanvas;
		public static TextMeshProUGUI tutorialText;
		public static RectTransform tutorialsGUI;
		public static CanvasGroup tutorialTextCanvasGroup;

		public Animator _tutorialGestureImages;
		public RectTransform _tutorialTextPanel;
		public TextMeshProUGUI _tutorialText;
		public RectTransform _tutorialsGUI;
		public Image _tutorialTextBackground;

		void OnEnable ()
		{
			CheckAsserts ();

			tutorialGestureImages = _tutorialGestureImages;
			tutorialTextPanel = _tutorialTextPanel;
			tutorialText = _tutorialText;
			tutorialsGUI = _tutorialsGUI;
			tutorialTextBackground = _tutorialTextBackground;
			// GetComponent returns null when the text panel lacks a CanvasGroup or Canvas, leaving
			// the matching static null.
			tutorialTextCanvasGroup = _tutorialTextPanel.GetComponent<CanvasGroup> ();
			tutorialTextCanvas = _tutorialTextPanel.GetComponent<Canvas> ();

			tutorialGestureImages.gameObject.SetActive (false);
			tutorialTextPanel.gameObject.SetActive (false);
		}

		void CheckAsserts ()
		{
		}
	}
}
