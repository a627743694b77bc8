/*
 * Hides a set of black mask terrains once the player starts interacting with the object. Every
 * time the component is enabled, all masks are switched back on and the handler is subscribed to
 * Interactable_Master's begin-interact event. Disabling removes the handler.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_BlackMask : MonoBehaviour
    {
        public Ferr2DT_PathTerrain[] blackMaskTerrains;
        
        Interactable_Master interactableMaster;

        void Awake()
        {
            SetInitialReferences();
        }

        /// <summary>
        /// ResetMask runs on every enable, so a pooled or reused object shows its masks again
        /// before the next interaction.
        /// </summary>
        void OnEnable()
        {
            ResetMask();
            interactableMaster.EventBeginInteract += HideMask;
        }

        void OnDisable()
        {
            interactableMaster.EventBeginInteract -= HideMask;
        }

        void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
        }
        
        /// <summary>
        /// Deactivates the terrains' GameObjects rather than only their renderers.
        /// </summary>
        void HideMask()
        {
            foreach (var mask in blackMaskTerrains)
            {
                mask.gameObject.SetActive(false);
            }
        }

        void ResetMask()
        {
            foreach (var mask in blackMaskTerrains)
            {
                mask.gameObject.SetActive(true);
            }
        }
    }
}
