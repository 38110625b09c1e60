// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Entities
{
    public class World : IDisposable
    {
        readonly List<ComponentSystemBase> m_Systems = new List<ComponentSystemBase>();

        public static World DefaultGameObjectInjectionWorld { get; set; }

        public string Name { get; }
        public EntityManager EntityManager { get; }

        public World(string name)
        {
            Name = name;
            EntityManager = new EntityManager(new EntityManager.Store());
        }

        public T GetExistingSystem<T>() where T : ComponentSystemBase => (T)GetExistingSystem(typeof(T));

        public ComponentSystemBase GetExistingSystem(Type type)
        {
            // Subclasses match too, while Unity looks a system up by its exact type.
            foreach (var system in m_Systems)
                if (type.IsInstanceOfType(system))
                    return system;
            return null;
        }

        public T GetOrCreateSystem<T>() where T : ComponentSystemBase => (T)GetOrCreateSystem(typeof(T));

        public ComponentSystemBase GetOrCreateSystem(Type type) => GetExistingSystem(type) ?? CreateSystem(type);

        ComponentSystemBase CreateSystem(Type type)
        {
            var system = (ComponentSystemBase)Activator.CreateInstance(type, true);
            system.m_World = this;
            m_Systems.Add(system);
            system.CreateInstance();
            return system;
        }

        /// <summary>Updates every system once, in creation order, with BuildPhysicsWorld first.</summary>
        public void Update()
        {
            // Unity's World.Update runs only the root system groups, while this stub runs every
            // system; the stable sort puts BuildPhysicsWorld first and keeps creation order for
            // the rest.
            var systems = m_Systems.OrderBy(s => IsPhysicsBuild(s) ? 0 : 1).ToList();
            foreach (var system in systems)
                if (m_Systems.Contains(system))
                    system.Update();
        }

        static bool IsPhysicsBuild(ComponentSystemBase system) => system.GetType().FullName == "Unity.Physics.Systems.BuildPhysicsWorld";

        public void Dispose()
        {
            for (int i = m_Systems.Count - 1; i >= 0; i--)
                m_Systems[i].DestroyInstance();
            m_Systems.Clear();
            if (DefaultGameObjectInjectionWorld == this)
                DefaultGameObjectInjectionWorld = null;
        }

        public override string ToString() => Name;
    }
}
