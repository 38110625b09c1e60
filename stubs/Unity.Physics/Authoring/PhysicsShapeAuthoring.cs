// Stand-in for Unity Physics authoring (Unity.Physics.Authoring): only what this project calls.
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace Unity.Physics.Authoring
{
    public enum ShapeType
    {
        Box = 0,
        Sphere = 2,
        Cylinder = 3,
    }

    /// <summary>Adds a PhysicsCollider on conversion. Sizes are scaled by the object's world scale.
    /// Cylinder: axis along Z, height size.z, radius half the larger of size.x and size.y. Sphere: radius half the largest size.</summary>
    public class PhysicsShapeAuthoring : MonoBehaviour, IConvertGameObjectToEntity
    {
        public ShapeType shapeType = ShapeType.Box;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public uint belongsTo = ~0u;
        public uint collidesWith = ~0u;

        public void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem)
        {
            float3 scale = math.abs((float3)transform.lossyScale);
            float3 c = (float3)center * scale, s = math.abs((float3)size) * scale;
            var filter = new CollisionFilter { BelongsTo = belongsTo, CollidesWith = collidesWith };
            BlobAssetReference<Collider> collider;
            switch (shapeType)
            {
                case ShapeType.Sphere:
                    collider = SphereCollider.Create(new SphereGeometry { Center = c, Radius = 0.5f * math.max(s.x, math.max(s.y, s.z)) }, filter);
                    break;
                case ShapeType.Cylinder:
                    collider = CylinderCollider.Create(new CylinderGeometry
                    {
                        Center = c, Orientation = quaternion.identity, Height = s.z, Radius = 0.5f * math.max(s.x, s.y)
                    }, filter);
                    break;
                default:
                    collider = BoxCollider.Create(new BoxGeometry { Center = c, Orientation = quaternion.identity, Size = s }, filter);
                    break;
            }
            dstManager.AddComponentData(entity, new PhysicsCollider { Value = collider });
        }
    }
}
