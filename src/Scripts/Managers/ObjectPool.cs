using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Pooling of prefab instances. Spawn makes an instance of the prefab, reusing one given back
    /// before, and activates it; Recycle deactivates an instance and keeps it for the next Spawn of
    /// its prefab (an object not made by Spawn is destroyed instead).
    /// </summary>
    public static class ObjectPool
    {
        #region Fields

        private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

        #endregion

        #region Spawn

        public static GameObject Spawn(this GameObject prefab)
        {
            return Spawn(prefab, null, prefab.transform.localPosition, prefab.transform.localRotation);
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent)
        {
            return Spawn(prefab, parent, prefab.transform.localPosition, prefab.transform.localRotation);
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
        {
            return Spawn(prefab, parent, position, Quaternion.identity);
        }

        /// <summary>
        /// An active instance of the prefab under parent, at the local position and rotation.
        /// </summary>
        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
        {
            GameObject obj = TakePooledObject(prefab);
            if (obj == null)
            {
                obj = Object.Instantiate(prefab, parent, false);
            }
            else
            {
                obj.transform.SetParent(parent, false);
            }

            obj.transform.localPosition = position;
            obj.transform.localRotation = rotation;
            spawnedObjects[obj] = prefab;
            obj.SetActive(true);
            return obj;
        }

        private static GameObject TakePooledObject(GameObject prefab)
        {
            if (!pooledObjects.TryGetValue(prefab, out var pool))
            {
                return null;
            }

            // instances parked under an unloaded scene are gone
            pool.RemoveAll(pooled => pooled == null);
            if (pool.Count == 0)
            {
                return null;
            }

            GameObject obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            return obj;
        }

        #endregion

        #region Recycle

        public static void Recycle(this GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            if (!spawnedObjects.TryGetValue(obj, out var prefab))
            {
                Object.Destroy(obj);
                return;
            }

            spawnedObjects.Remove(obj);
            if (!pooledObjects.TryGetValue(prefab, out var pool))
            {
                pool = new List<GameObject>();
                pooledObjects.Add(prefab, pool);
            }
            pool.Add(obj);

            obj.SetActive(false);
            var container = PrefabContainer.Instance;
            obj.transform.SetParent(container != null ? container.transform : null, false);
        }

        /// <summary>
        /// Recycles the object after delay seconds (scaled time), unless it is recycled or deactivated before.
        /// </summary>
        public static void Recycle(this GameObject obj, float delay)
        {
            if (obj == null)
            {
                return;
            }

            if (delay <= 0f || !obj.activeInHierarchy)
            {
                obj.Recycle();
                return;
            }

            var timer = obj.GetComponent<RecycleTimer>();
            if (timer == null)
            {
                timer = obj.AddComponent<RecycleTimer>();
            }
            timer.StartCoroutine(RecycleAfter(obj, delay));
        }

        private static IEnumerator RecycleAfter(GameObject obj, float delay)
        {
            yield return new WaitForSeconds(delay);
            obj.Recycle();
        }

        public static void RecycleChildren(this Transform parent)
        {
            foreach (var child in parent.GetAllChildren())
            {
                child.Recycle();
            }
        }

        #endregion

        /// <summary>
        /// Runs the delayed recycles of its object.
        /// </summary>
        private class RecycleTimer : MonoBehaviour
        {
        }
    }
}
