/*
 * Caches the block's direct child objects at Awake and subscribes to the block's activate and
 * deactivate events only while enabled, so handlers are not called on a disabled block.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(TerrainBlock_Master))]
    public class TerrainBlock_Activator : MonoBehaviour
    {
        TerrainBlock_Master terrainBlockMaster;
        List<GameObject> childs;

        void Awake()
        {
            SetInitialReferences();
            FillChilds();
        }

        /// <summary>
        /// Awake runs before OnEnable on the same object, so the master reference is already set
        /// when subscribing.
        /// </summary>
        void OnEnable()
        {
            terrainBlockMaster.EventActivateElements += ActivateElements;
            terrainBlockMaster.EventDeactivateElements += DeactivateElements;
        }

        void OnDisable()
        {
            terrainBlockMaster.EventActivateElements -= ActivateElements;
            terrainBlockMaster.EventDeactivateElements -= DeactivateElements;
        }

        void SetInitialReferences()
        {
            terrainBlockMaster = GetComponent<TerrainBlock_Master>();
        }

        void FillChilds()
        {
            childs = new List<GameObject>();
            // Only direct children are collected, in transform order, not deeper descendants.
            for (int i = 0; i < transform.childCount; i++)
            {
                childs.Add(transform.GetChild(i).gameObject);
            }
        }

        void ActivateElements()
        {
        }

        void DeactivateElements()
        {
        }
    }
}
