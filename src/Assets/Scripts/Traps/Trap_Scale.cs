/*
 * Gives this object and its direct children one random uniform scale between 3.7 and 4.2 on x and
 * y, leaving z at 1. Awake caches the child transforms, and SetRandomScale applies the value and
 * logs it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Trap_Master))]
    public class Trap_Scale : MonoBehaviour
    {
        private const float minScale = 3.7f;
        private const float maxScale = 4.2f;

        private Transform[] childs;
        private Trap_Master trapMaster;

        private void Awake()
        {
            SetInitialReferences();
            FillChilds();
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();
        }

        private void SetRandomScale()
        {
            // A disabled component leaves the scale unchanged.
            if (!enabled)
                return;

            var scale = UnityEngine.Random.Range(minScale, maxScale);
            Debug.Log($"Stalactite scale = {scale}");
            transform.localScale = new Vector3(scale, scale, 1f);

            foreach (var child in childs)
            {
                child.localScale = new Vector3(scale, scale, 1f);
            }
        }

        private void FillChilds()
        {
            var childsList = new List<Transform>();

            // Only direct children are collected, in hierarchy order, so grandchildren keep their
            // own local scale.
            for (int i = 0; i < transform.childCount; i++)
            {
                childsList.Add(transform.GetChild(i));
            }

            childs = childsList.ToArray();
        }
    }
}
