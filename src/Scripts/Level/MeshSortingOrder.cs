/*
 * Applies layerName and order to the MeshRenderer's sorting settings on Awake and whenever
 * inspector values change. It also reapplies them every frame if anything else altered them.
 */
using UnityEngine;

// Выставление слоя отображения и sortingOrder для MeshRenderer

namespace MelteVan
{
    public class MeshSortingOrder : MonoBehaviour
    {
        public string layerName;
        public int order = 0;

        private MeshRenderer rend;

        void Awake()
        {
            rend = GetComponent<MeshRenderer>();
            rend.sortingLayerName = layerName;
            rend.sortingOrder = order;
        }

        public void Update()
        {
            // Values are assigned only on a mismatch, so unchanged frames write nothing.
            if (rend.sortingLayerName != layerName)
            {
                rend.sortingLayerName = layerName;
            }

            if (rend.sortingOrder != order)
            {
                rend.sortingOrder = order;
            }
        }

        public void OnValidate()
        {
            rend = GetComponent<MeshRenderer>();
            rend.sortingLayerName = layerName;
            rend.sortingOrder = order;
        }
    }
}
