/*
 * Holds the three stacked Image layers of a shop item picture; Shop_Animate copies sprites and
 * colours into them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MelteVan
{
	public class ShopButtonImagesRefs : AutoReferencer<ShopButtonImagesRefs>
	{
		public Image backImage;
		public Image middleImage;
		public Image topImage;

		void OnEnable ()
		{
			CheckAsserts ();
		}

		void CheckAsserts ()
		{
		}
	}
}
