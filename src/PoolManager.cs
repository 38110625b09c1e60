/*
 * Static registries map each prefab to its single pool and each spawned instance back to the pool
 * that made it. An instance counts as free when it is inactive. RetrieveObject reuses the first
 * inactive instance or creates a new one, then places and activates it, while ReleaseObject only
 * deactivates it. Instances destroyed elsewhere are pruned at the start of each retrieve.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NORDEVEX
{
    /// <summary>One pool of reusable instances per prefab.</summary>
    public class PoolManager
    {
        private static readonly Dictionary<GameObject, PoolManager> Pools = new Dictionary<GameObject, PoolManager>();
        /// <summary>
        /// Lets PoolOf find a pool from an instance alone; an entry is added only when the instance
        /// is created.
        /// </summary>
        private static readonly Dictionary<GameObject, PoolManager> Owners = new Dictionary<GameObject, PoolManager>();

        private readonly GameObject _prefab;
        private readonly List<GameObject> _instances = new List<GameObject>();

        private PoolManager(GameObject prefab)
        {
            _prefab = prefab;
        }

        public static PoolManager GetPool(GameObject prefab)
        {
            if (!Pools.TryGetValue(prefab, out var pool))
            {
                pool = new PoolManager(prefab);
                Pools.Add(prefab, pool);
            }
            return pool;
        }

        /// <summary>The pool an instance came from, or null.</summary>
        public static PoolManager PoolOf(GameObject instance)
        {
            return Owners.TryGetValue(instance, out var pool) ? pool : null;
        }

        public GameObject RetrieveObject(Vector3 position)
        {
            return RetrieveObject(position, Quaternion.identity);
        }

        public GameObject RetrieveObject(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            // Unity's bool check on a UnityEngine.Object is false once the object is destroyed, so
            // instances destroyed elsewhere are dropped before searching.
            _instances.RemoveAll(x => !x);
            // Active state is the only in-use marker, so anything that deactivates an instance
            // puts it back in circulation.
            var obj = _instances.Find(x => !x.activeSelf);
            if (!obj)
            {
                obj = Object.Instantiate(_prefab);
                _instances.Add(obj);
                Owners[obj] = this;
            }
            // Parenting happens before positioning, so position and rotation are world values; a
            // null parent moves the instance to the scene root.
            obj.transform.SetParent(parent);
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            Debug.Log("effect " + _prefab.name + " at " + position);
            return obj;
        }

        public void ReleaseObject(GameObject obj)
        {
            if (obj)
            {
                obj.SetActive(false);
            }
        }
    }
}
