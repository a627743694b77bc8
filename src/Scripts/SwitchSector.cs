using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    public class SwitchSector : MonoBehaviour
    {
        public bool switchOn;

        [HideInInspector]
        public List<GameObject> sectorObjects;

        private void OnEnable()
        {
            GetSectorObjects();
        }

        /// <summary>
        /// Sector content starts inactive; only becoming visible with switchOn set, or TurnOn,
        /// activates it.
        /// </summary>
        private void Start()
        {
            SwitchSectorObjects(false);
        }

        /// <summary>
        /// Collects the parent's children that lack a SpriteRenderer; children with one are never
        /// toggled.
        /// </summary>
        private void GetSectorObjects()
        {
            sectorObjects = new List<GameObject>();

            for (var i = 0; i < transform.parent.childCount; i++)
            {
                if (!transform.parent.GetChild(i).GetComponent<SpriteRenderer>())
                {
                    sectorObjects.Add(transform.parent.GetChild(i).gameObject);
                }
            }
        }
        
        private void OnBecameVisible()
        {
            if (switchOn)
            {
                SwitchSectorObjects(true);
            }
        }

        /// <summary>
        /// Once switchOn is set, leaving the view no longer deactivates the sector.
        /// </summary>
        private void OnBecameInvisible()
        {
            if (!switchOn)
            {
                SwitchSectorObjects(false);
            }
        }
        
        public void TurnOn()
        {
            SwitchSectorObjects(true);
        }

        private void SwitchSectorObjects(bool enable)
        {
            foreach (var obj in sectorObjects)
            {
                obj.SetActive(enable);
            }
        }
    }
}
