/*
 * Hit data carried by one attack entity: damage, force, impact and shake, pass-through, crit,
 * lifesteal and proc settings. The example loop reads passthroughCount and alwayPassthrough to set
 * pierce and to remove projectiles. It reads useDiscardAtk with enProc to skip that entity,
 * hasProc, procData and procData2 to start statuses, and itemInstanceID to find the owning weapon.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace NORDEVEX
{
    public struct AttackComponent : IComponentData
    {
        public int weapon;
        public int itemInstanceID;
        public float damage;
        public float force;
        public float3 forceOrigin;
        public ImpactType impactType;
        public ImpactType secondImpact;
        public bool changeImpactOnLastHit;
        public ShakeType shakeType;
        public bool alwayPassthrough;
        public int passthroughCount;
        public bool passthroughOnCrit;
        public bool changeLogicPassthrough;
        public float ratioDamagePassThrough;
        public float critChance;
        public float critModifier;
        public float lifesteal;
        public float extraLifeStealOnKill;
        public bool multihit;
        public bool stampReset;
        public bool isHit;
        public bool manually;
        public bool hasProc;
        public ProcData procData;
        public ProcData procData2;
        public bool forceProcEventHandler;
        public bool cantDoMainProcEventHandler;
        public bool useDiscardAtk;
        public Entity enProc;
        // x: chance of gold on hit, y: chance of a poison cloud on hit
        public float2 chanceGiveItemOnHit;
        public bool killTrack;
        public bool cleanByDislocating;
        public bool forceCleanDislocating;
    }
}
