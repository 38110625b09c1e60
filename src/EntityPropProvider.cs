/*
 * Converts prefabs to entities in the default world, caching by prefab so each prefab is converted
 * once. All conversions share one blob asset store that lives as long as the provider.
 * ConvertManagedEntity makes the same call.
 */
using System.Collections.Generic;
using Unity.Entities;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>Converts each prefab to an entity prefab in the default world once and returns the cached entity after that.</summary>
    public class EntityPropProvider : IEntityPropProvider
    {
        private readonly Dictionary<GameObject, Entity> _entities = new Dictionary<GameObject, Entity>();
        private readonly BlobAssetStore _blobAssetStore = new BlobAssetStore();

        public Entity ConvertEntity(GameObject prefab)
        {
            if (!_entities.TryGetValue(prefab, out var entity))
            {
                // The shared store lets blob assets be reused across conversions instead of being
                // rebuilt for each prefab.
                var settings = GameObjectConversionSettings.FromWorld(World.DefaultGameObjectInjectionWorld, _blobAssetStore);
                entity = GameObjectConversionUtility.ConvertGameObjectHierarchy(prefab, settings);
                _entities.Add(prefab, entity);
            }
            return entity;
        }

        public Entity ConvertManagedEntity(GameObject prefab)
        {
            return ConvertEntity(prefab);
        }
    }
}
