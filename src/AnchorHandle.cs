/*
 * Pairs an anchor's index with its transform; release matches handles by id.
 */
using UnityEngine;

namespace NORDEVEX
{
    public struct AnchorHandle
    {
        public int id;
        public Transform transform;
    }
}
