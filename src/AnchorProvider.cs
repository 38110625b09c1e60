using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>Hands out the hero's anchor points: one persistent anchor per item until it is released.</summary>
    public class AnchorProvider : IAnchorProvider
    {
        private readonly Hero _hero;
        private readonly Dictionary<IAnchoredItem, AnchorHandle> _held = new Dictionary<IAnchoredItem, AnchorHandle>();

        public AnchorProvider(Hero hero)
        {
            _hero = hero;
        }

        // The item's anchor if it holds one, else the first free anchor point (a new one at the hero when all are taken).
        public AnchorHandle GetPersistentAnchor(IAnchoredItem item)
        {
            if (_held.TryGetValue(item, out var handle))
            {
                return handle;
            }

            var points = _hero.AnchorPoints;
            var index = points.FindIndex(p => p != null && !IsHeld(p));
            if (index < 0)
            {
                var point = new GameObject("Anchor" + points.Count).transform;
                point.SetParent(_hero.transform, false);
                points.Add(point);
                index = points.Count - 1;
            }

            handle = new AnchorHandle { id = index, transform = points[index] };
            _held[item] = handle;
            return handle;
        }

        public void ReleasePersistentAnchor(AnchorHandle handle)
        {
            foreach (var pair in _held)
            {
                if (pair.Value.id == handle.id)
                {
                    _held.Remove(pair.Key);
                    return;
                }
            }
        }

        // Turns the anchor about Y to face the target.
        public void SetAnchorLockOnTarget(AnchorHandle handle, Vector3 target)
        {
            var direction = (target - handle.transform.position).ToPinnedY();
            if (direction.sqrMagnitude > 0f)
            {
                handle.transform.rotation = Quaternion.LookRotation(direction);
            }
        }

        public void Mount(AnchorHandle handle, Transform item)
        {
            item.SetParent(handle.transform, false);
            item.localPosition = Vector3.zero;
            item.localRotation = Quaternion.identity;
        }

        // A point above the hero, raised by height.
        public Vector3 GetTemporaryAnchor(float height)
        {
            return _hero.transform.position + Vector3.up * height;
        }

        private bool IsHeld(Transform point)
        {
            foreach (var handle in _held.Values)
            {
                if (handle.transform == point)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
