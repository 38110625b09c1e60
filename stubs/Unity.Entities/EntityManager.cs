// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace Unity.Entities
{
    public struct EntityManager
    {
        // Stand-in storage: one boxed value per component type per live entity.
        internal sealed class Store
        {
            internal readonly List<int> versions = new List<int>();
            internal readonly List<Dictionary<Type, object>> components = new List<Dictionary<Type, object>>();
            internal readonly Stack<int> free = new Stack<int>();
        }

        internal Store m_Store;

        internal EntityManager(Store store) => m_Store = store;

        public bool Exists(Entity entity) =>
            entity.Index >= 0 && entity.Index < m_Store.versions.Count && entity.Version > 0 &&
            m_Store.versions[entity.Index] == entity.Version && m_Store.components[entity.Index] != null;

        public Entity CreateEntity(params ComponentType[] types)
        {
            int index;
            if (m_Store.free.Count > 0)
            {
                index = m_Store.free.Pop();
                m_Store.versions[index]++;
                m_Store.components[index] = new Dictionary<Type, object>();
            }
            else
            {
                index = m_Store.versions.Count;
                m_Store.versions.Add(1);
                m_Store.components.Add(new Dictionary<Type, object>());
            }
            var entity = new Entity { Index = index, Version = m_Store.versions[index] };
            foreach (var type in types)
                AddComponentBoxed(entity, Activator.CreateInstance(type.GetManagedType()));
            return entity;
        }

        /// <summary>A new entity with copies of every component of the source, without the Prefab tag.</summary>
        public Entity Instantiate(Entity srcEntity)
        {
            // Only this one entity is copied, whereas Unity also clones every entity listed in the
            // source's LinkedEntityGroup.
            var source = Components(srcEntity);
            var entity = CreateEntity();
            var target = m_Store.components[entity.Index];
            foreach (var pair in source)
                if (pair.Key != typeof(Prefab))
                    target[pair.Key] = pair.Value;
            return entity;
        }

        /// <summary>
        /// An entity that does not exist is ignored, and only this entity goes, whereas Unity also
        /// destroys every entity in its LinkedEntityGroup.
        /// </summary>
        public void DestroyEntity(Entity entity)
        {
            if (!Exists(entity)) return;
            m_Store.components[entity.Index] = null;
            m_Store.free.Push(entity.Index);
        }

        public bool HasComponent<T>(Entity entity) => Exists(entity) && m_Store.components[entity.Index].ContainsKey(typeof(T));

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData
        {
            if (!Components(entity).TryGetValue(typeof(T), out var value))
                throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity.");
            return (T)value;
        }

        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            var components = Components(entity);
            if (!components.ContainsKey(typeof(T)))
                throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity.");
            components[typeof(T)] = componentData;
        }

        /// <summary>Adds the component, or sets its value when the entity already has it. True when it was added.</summary>
        public bool AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData =>
            AddComponentBoxed(entity, componentData);

        public bool RemoveComponent<T>(Entity entity) => Exists(entity) && m_Store.components[entity.Index].Remove(typeof(T));

        /// <summary>
        /// Only this entity gets or loses the Disabled tag, whereas Unity also enables or disables
        /// every entity in its LinkedEntityGroup.
        /// </summary>
        public void SetEnabled(Entity entity, bool enabled)
        {
            if (enabled) RemoveComponent<Disabled>(entity);
            else AddComponentData(entity, new Disabled());
        }

        public bool GetEnabled(Entity entity) => !HasComponent<Disabled>(entity);

        public NativeArray<ComponentType> GetComponentTypes(Entity entity, Allocator allocator = Allocator.Temp) =>
            new NativeArray<ComponentType>(Components(entity).Keys.Select(t => new ComponentType(t)).ToArray(), allocator);

        public EntityQuery CreateEntityQuery(params ComponentType[] requiredComponents) =>
            new EntityQuery(this, requiredComponents, false);

        /// <summary>Stand-in only: the boxed value of one component (the example prints attack entities with it).</summary>
        public object GetComponentDataBoxed(Entity entity, Type type) =>
            Components(entity).TryGetValue(type, out var value) ? value
                : throw new ArgumentException($"A component with type:{type.Name} has not been added to the entity.");

        // Stand-in only: adds or overwrites a boxed IComponentData (conversion of ComponentDataAuthoring).
        internal bool AddComponentBoxed(Entity entity, object componentData)
        {
            var components = Components(entity);
            bool added = !components.ContainsKey(componentData.GetType());
            components[componentData.GetType()] = componentData;
            return added;
        }

        internal Dictionary<Type, object> Components(Entity entity)
        {
            if (!Exists(entity))
                throw new ArgumentException($"{entity} does not exist.");
            return m_Store.components[entity.Index];
        }

        internal IEnumerable<Entity> LiveEntities()
        {
            for (int i = 0; i < m_Store.components.Count; i++)
                if (m_Store.components[i] != null)
                    yield return new Entity { Index = i, Version = m_Store.versions[i] };
        }
    }
}
