/*
 * Deactivates this object at start unless settings are missing or showMaskImageForTesting is on.
 */
using UnityEngine;

namespace MelteVan
{
    public class MaskImageVisibility : MonoBehaviour
    {
        private void Start()
        {
             if( Settings.gameSettings  != null && !Settings.gameSettings.showMaskImageForTesting )
                gameObject.SetActive(false);
        }
    }
}
