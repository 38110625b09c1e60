// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;
using System.Collections.Generic;

namespace VContainer
{
    /// <summary>One registration: the type to build (or a ready instance), its lifetime and the types it answers to.</summary>
    public class RegistrationBuilder
    {
        internal readonly Type ImplementationType;
        internal readonly Lifetime Lifetime;
        internal readonly object Instance;
        internal readonly bool InjectInstance;
        internal readonly Type DefaultType;
        internal readonly List<Type> InterfaceTypes = new List<Type>();

        internal RegistrationBuilder(Type implementationType, Lifetime lifetime, Type defaultType, object instance = null, bool injectInstance = false)
        {
            ImplementationType = implementationType;
            Lifetime = lifetime;
            DefaultType = defaultType;
            Instance = instance;
            InjectInstance = injectInstance;
        }

        public RegistrationBuilder As(Type interfaceType)
        {
            if (!interfaceType.IsAssignableFrom(ImplementationType))
                throw new VContainerException(interfaceType, $"{ImplementationType} is not assignable from {interfaceType}");
            if (!InterfaceTypes.Contains(interfaceType)) InterfaceTypes.Add(interfaceType);
            return this;
        }

        public RegistrationBuilder AsSelf()
        {
            return As(ImplementationType);
        }

        public RegistrationBuilder AsImplementedInterfaces()
        {
            foreach (var type in ImplementationType.GetInterfaces()) As(type);
            return this;
        }

        // Without As*, a registration answers to the type it was registered with.
        internal IEnumerable<Type> ServiceTypes => InterfaceTypes.Count > 0 ? InterfaceTypes : new[] { DefaultType };
    }
}
