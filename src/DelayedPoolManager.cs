/*
 * Queues objects with a countdown and, each frame, returns those whose time has run out to the
 * pool they came from. Objects destroyed in the meantime are dropped without a release. The single
 * instance is created on first access to Instance, as a new GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>Releases pooled objects back to their pool after a delay.</summary>
    public class DelayedPoolManager : MonoBehaviour
    {
        private class Pending
        {
            public GameObject obj;
            public float remaining;
        }

        private static DelayedPoolManager _instance;
        private readonly List<Pending> _pending = new List<Pending>();

        public static DelayedPoolManager Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = new GameObject("DelayedPoolManager").AddComponent<DelayedPoolManager>();
                }
                return _instance;
            }
        }

        public void AddToPoolLater(GameObject obj, float delay)
        {
            _pending.Add(new Pending { obj = obj, remaining = delay });
        }

        private void Update()
        {
            // The predicate also decrements, so every pending entry loses the frame's delta each
            // Update; a delay of 0.25 at 60 frames per second ends after about 15 frames.
            var released = _pending.FindAll(x =>
            {
                x.remaining -= Time.deltaTime;
                return x.remaining <= 0f || !x.obj;
            });
            foreach (var item in released)
            {
                _pending.Remove(item);
                if (item.obj)
                {
                    // When PoolOf finds no pool, the object is left as it is.
                    PoolManager.PoolOf(item.obj)?.ReleaseObject(item.obj);
                }
            }
        }
    }
}
