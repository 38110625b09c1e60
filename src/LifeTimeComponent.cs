/*
 * Countdown data that LifeTimeSystem reads and decrements each frame.
 */
using Unity.Entities;

namespace NORDEVEX
{
    public struct LifeTimeComponent : IComponentData
    {
        public float lifetime;
        public float totalLifetime;
        public bool keepAlive;
    }
}
