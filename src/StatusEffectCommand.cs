/*
 * The request StatusEffectSystem uses to start or restart an indicator; duration seeds its
 * countdown.
 */
using Unity.Entities;

namespace NORDEVEX
{
    public struct StatusEffectCommand
    {
        public Entity entity;
        public Entity indicatorEntity;
        public StatusEffectID statusID;
        public int instancedItemID;
        public float duration;
    }
}
