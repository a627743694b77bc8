/*
 * Renames the GameObject to a configured interactable name on Start. It can also report duplicate
 * names among objects flagged as requiring uniqueness.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_Name : MonoBehaviour
    {
        public string interactableName;
        public bool mustBeUnique;

        private void Start()
        {
            CheckAsserts();

            SetItemName();
        }

        private void SetItemName()
        {
            transform.name = interactableName;
        }

        private void CheckAsserts()
        {
        }

        private void CheckUniqueness()
        {
            // Groups flagged objects by name and skips the first object in each group, so every
            // extra duplicate is logged. For example, three objects named "Key" give two errors.
            foreach (var interactable in FindObjectsOfType<Interactable_Name>().Where(i => i.mustBeUnique).GroupBy(s => s.interactableName).SelectMany(grp => grp.Skip(1)))
                Log.Error("Item name must be unique for: {0}", interactable.gameObject.name);
        }
    }
}
