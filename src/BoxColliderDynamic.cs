/*
 * Resizes box colliders from a stored default. GetDefaultBoxGeometry must run first; it copies a
 * box entity's geometry, scaled, and its collision filter. Both resize methods start from that
 * copy on every call, so repeated calls do not compound. Each writes a newly created box with the
 * same filter to the target entity.
 */
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using BoxCollider = Unity.Physics.BoxCollider;

namespace NORDEVEX
{
    /// <summary>Keeps an entity's default box collider geometry and gives entities resized copies of it.</summary>
    public class BoxColliderDynamic
    {
        public enum Dimension
        {
            X,
            Y,
            Z
        }

        private BoxGeometry _defaultGeometry;
        private CollisionFilter _filter;

        public unsafe void GetDefaultBoxGeometry(EntityManager entityManager, Entity entity, float scale = 1f)
        {
            var collider = entityManager.GetComponentData<PhysicsCollider>(entity);
            // The cast treats the entity's collider as a box, so the source entity must carry a
            // box collider.
            var box = (BoxCollider*)collider.ColliderPtr;
            _defaultGeometry = box->Geometry;
            _defaultGeometry.Size *= scale;
            _defaultGeometry.Center *= scale;
            _filter = collider.Value.Value.Filter;
        }

        /// <summary>
        /// Stretches the default box by ratio along one axis; the centre moves with it, so the box
        /// still starts at the same end.
        /// </summary>
        public void ChangeOneDimensionEntityCollider(EntityManager entityManager, Entity entity, Dimension dimension, float ratio)
        {
            var geometry = _defaultGeometry;
            var axis = dimension == Dimension.X ? new float3(1f, 0f, 0f) : dimension == Dimension.Y ? new float3(0f, 1f, 0f) : new float3(0f, 0f, 1f);
            // Size (1,1,2) with Z and ratio 1.5 gives growth (0,0,1) and size (1,1,3); the centre
            // moves 0.5 along the box's rotated Z, so the -Z face stays put.
            var growth = axis * geometry.Size * (ratio - 1f);
            geometry.Size += growth;
            // Size is in the box's own axes, so the shift is rotated by Orientation before it is
            // added to the centre.
            geometry.Center += math.mul(geometry.Orientation, growth * 0.5f);
            SetBox(entityManager, entity, geometry);
        }

        public void UpdateColliderEntity(EntityManager entityManager, Entity entity, float scale)
        {
            var geometry = _defaultGeometry;
            geometry.Size *= scale;
            geometry.Center *= scale;
            SetBox(entityManager, entity, geometry);
        }

        private void SetBox(EntityManager entityManager, Entity entity, BoxGeometry geometry)
        {
            // Every call creates a new collider blob.
            entityManager.SetComponentData(entity, new PhysicsCollider { Value = BoxCollider.Create(geometry, _filter) });
        }
    }
}
