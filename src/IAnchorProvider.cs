/*
 * Anchor operations: hold or release a persistent anchor, aim it, mount a transform on it, or get
 * a point above the hero.
 */
using UnityEngine;

namespace NORDEVEX
{
    public interface IAnchorProvider
    {
        AnchorHandle GetPersistentAnchor(IAnchoredItem item);
        void ReleasePersistentAnchor(AnchorHandle handle);
        void SetAnchorLockOnTarget(AnchorHandle handle, Vector3 target);
        void Mount(AnchorHandle handle, Transform item);
        Vector3 GetTemporaryAnchor(float height);
    }
}
