// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System.Linq;
using Unity.Collections;

namespace Unity.Entities
{
    public class EntityQuery
    {
        readonly EntityManager m_Manager;
        readonly ComponentType[] m_Types;
        readonly bool m_Universal;

        internal EntityQuery(EntityManager manager, ComponentType[] types, bool universal)
        {
            m_Manager = manager;
            m_Types = types;
            m_Universal = universal;
        }

        // Disabled and Prefab entities match only when the query names those tags (the universal query takes all).
        bool Matches(Entity entity)
        {
            var components = m_Manager.m_Store.components[entity.Index];
            foreach (var type in m_Types)
                if (components.ContainsKey(type.GetManagedType()) == (type.AccessModeType == ComponentType.AccessMode.Exclude))
                    return false;
            if (m_Universal) return true;
            foreach (var tag in new[] { typeof(Disabled), typeof(Prefab) })
                if (components.ContainsKey(tag) && !m_Types.Any(t => t.GetManagedType() == tag))
                    return false;
            return true;
        }

        public NativeArray<Entity> ToEntityArray(Allocator allocator) =>
            new NativeArray<Entity>(m_Manager.LiveEntities().Where(Matches).ToArray(), allocator);
    }
}
