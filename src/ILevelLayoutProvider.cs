/*
 * Answers whether a position lies inside the level layout.
 */
using UnityEngine;

namespace NORDEVEX
{
    public interface ILevelLayoutProvider
    {
        bool IsWithinLevelLayout(Vector3 position);
    }
}
