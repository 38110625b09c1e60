// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using UnityEngine;
using Unity.Transforms;

namespace Unity.Entities
{
    public interface IConvertGameObjectToEntity
    {
        void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem);
    }

    public class GameObjectConversionSettings
    {
        public World DestinationWorld;

        /// <summary>
        /// The blobAssetStore argument is ignored in this stub, while Unity's settings keep it for
        /// blob assets made during conversion.
        /// </summary>
        public static GameObjectConversionSettings FromWorld(World destinationWorld, BlobAssetStore blobAssetStore) =>
            new GameObjectConversionSettings { DestinationWorld = destinationWorld };
    }

    public class GameObjectConversionSystem
    {
        internal GameObjectConversionSystem() { }
    }

    public static class GameObjectConversionUtility
    {
        /// <summary>Converts the object: its transform, then every authoring component on it. Prefab assets get the Prefab tag.</summary>
        public static Entity ConvertGameObjectHierarchy(GameObject root, GameObjectConversionSettings settings)
        {
            var manager = settings.DestinationWorld.EntityManager;
            var transform = root.transform;
            var entity = manager.CreateEntity();
            manager.AddComponentData(entity, new Translation { Value = transform.position });
            manager.AddComponentData(entity, new Rotation { Value = transform.rotation });
            var scale = transform.lossyScale;
            if (scale != Vector3.one)
                manager.AddComponentData(entity, new NonUniformScale { Value = scale });
            if (!root.scene.IsValid())
                manager.AddComponentData(entity, new Prefab());
            var conversionSystem = new GameObjectConversionSystem();
            // Only components on the root object are converted here, while Unity also converts
            // every child in the hierarchy.
            foreach (var component in root.GetComponents<Component>())
                if (component is IConvertGameObjectToEntity authoring)
                    authoring.Convert(entity, manager, conversionSystem);
            return entity;
        }
    }
}
