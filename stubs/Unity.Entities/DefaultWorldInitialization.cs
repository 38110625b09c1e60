// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.Entities
{
    public static class DefaultWorldInitialization
    {
        /// <summary>Replaces the default world with a new one holding every auto-created SystemBase.</summary>
        public static World Initialize(string defaultWorldName, bool editorWorld = false)
        {
            World.DefaultGameObjectInjectionWorld?.Dispose();
            var world = new World(defaultWorldName);
            World.DefaultGameObjectInjectionWorld = world;
            foreach (var type in GetAllSystems())
                world.GetOrCreateSystem(type);
            return world;
        }

        static IEnumerable<Type> GetAllSystems()
        {
            LoadReferencedAssemblies();
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(SystemBase).IsAssignableFrom(t)
                            && !t.IsDefined(typeof(DisableAutoCreationAttribute), false)
                            && !t.Assembly.IsDefined(typeof(DisableAutoCreationAttribute)))
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
        }

        // The game's assemblies may not be loaded yet when the world is created at start-up.
        static void LoadReferencedAssemblies()
        {
            var entry = Assembly.GetEntryAssembly();
            if (entry == null) return;
            foreach (var name in entry.GetReferencedAssemblies())
            {
                try { Assembly.Load(name); } catch (Exception) { }
            }
        }
    }
}
