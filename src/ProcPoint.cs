using Unity.Entities;
using Unity.Mathematics;

namespace NORDEVEX
{
    /// <summary>
    /// One hit handed to a weapon's HandleProc: the attack entity, the entity it hit and where.
    /// </summary>
    public struct ProcPoint
    {
        public Entity atkEn;
        public Entity enProc;
        public float3 position;
        public float3 direction;
        public float3 entityPosition;
        public bool pierce;
        public bool cantDoMainProcEventHandler;
    }
}
