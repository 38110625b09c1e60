using UnityEngine;

namespace NORDEVEX
{
    /// <summary>The level's bounds on the ground plane (x, z).</summary>
    public class LevelLayout : MonoBehaviour, ILevelLayoutProvider
    {
        // x: world x, y: world z
        [SerializeField] private Vector2 center;
        [SerializeField] private Vector2 size = new Vector2(20f, 20f);

        public bool IsWithinLevelLayout(Vector3 position)
        {
            return Mathf.Abs(position.x - center.x) <= size.x * 0.5f && Mathf.Abs(position.z - center.y) <= size.y * 0.5f;
        }
    }
}
