/*
 * Starts a rockfall once: the first EventActivateTrap plays sound 0 and raises
 * EventRemoteActivateTrap on every Trap_Master under this object. GetComponentsInChildren includes
 * this object's own components, so its own Trap_Master is in rocks too.
 */
using UnityEngine;

namespace MelteVan
{
    public class Trap_Rockfall : MonoBehaviour
    {
        // Components/GameObject references
        private Trap_Master trapMaster;

        private Trap_Master[] rocks;

        // Vars references
        private bool activated;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            trapMaster.EventActivateTrap += ActivateTrap;
        }

        private void OnDisable()
        {
            trapMaster.EventActivateTrap -= ActivateTrap;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();
            rocks = GetComponentsInChildren<Trap_Master>();
        }

        private void ActivateTrap()
        {
            // activated is never cleared here, so later activations do nothing, even after the
            // object is re-enabled.
            if (activated)
                return;

            trapMaster.CallEventPlayTrapSound(0);
            activated = true;

            foreach (var rock in rocks)
            {
                rock.CallEventRemoteActivateTrap();
            }
        }
    }
}
