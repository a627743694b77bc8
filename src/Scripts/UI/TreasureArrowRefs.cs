/*
 * Holds a treasure arrow's world-space sprite and miles text for lookup through the AutoReferencer
 * base.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MelteVan
{
	public class TreasureArrowRefs : AutoReferencer<TreasureArrowRefs>
	{
		public SpriteRenderer arrowSprite;
		public TextMeshPro milesText;

		void OnEnable ()
		{
			CheckAsserts ();
		}

		void CheckAsserts ()
		{
		}
	}
}
