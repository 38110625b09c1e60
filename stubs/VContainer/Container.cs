// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VContainer
{
    /// <summary>The built container: creates singletons on first Resolve through their constructor, then injects [Inject] members.</summary>
    public sealed class Container : IObjectResolver
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly Dictionary<Type, RegistrationBuilder> _map = new Dictionary<Type, RegistrationBuilder>();
        private readonly Dictionary<RegistrationBuilder, object> _shared = new Dictionary<RegistrationBuilder, object>();

        internal Container(List<RegistrationBuilder> registrations)
        {
            foreach (var registration in registrations)
                foreach (var type in registration.ServiceTypes)
                    _map[type] = registration;
            _map[typeof(IObjectResolver)] = new RegistrationBuilder(typeof(Container), Lifetime.Singleton, typeof(IObjectResolver), this);
            // Registered components are injected when the container is built.
            foreach (var registration in registrations)
                if (registration.InjectInstance) Inject(registration.Instance);
        }

        public object Resolve(Type type)
        {
            if (!_map.TryGetValue(type, out var registration))
                throw new VContainerException(type, $"No such registration of type: {type}");
            if (registration.Instance != null) return registration.Instance;
            if (registration.Lifetime != Lifetime.Transient && _shared.TryGetValue(registration, out var shared)) return shared;
            // A type whose constructor or [Inject] members need the type itself, directly or
            // through others, recurses here until the stack overflows in this stub; VContainer
            // itself reports circular dependencies with a VContainerException.
            var instance = Create(registration.ImplementationType);
            if (registration.Lifetime != Lifetime.Transient) _shared[registration] = instance;
            return instance;
        }

        public void Inject(object instance)
        {
            for (var type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Members))
                    if (field.IsDefined(typeof(InjectAttribute), true)) field.SetValue(instance, Resolve(field.FieldType));
                foreach (var property in type.GetProperties(Members))
                    if (property.IsDefined(typeof(InjectAttribute), true)) property.SetValue(instance, Resolve(property.PropertyType));
                foreach (var method in type.GetMethods(Members))
                    if (method.IsDefined(typeof(InjectAttribute), true)) method.Invoke(instance, ResolveParameters(method));
            }
        }

        // The [Inject] constructor, else the public one with the most parameters.
        private object Create(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                              ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new VContainerException(type, $"Type does not have a usable constructor: {type}");
            var instance = constructor.Invoke(ResolveParameters(constructor));
            Inject(instance);
            return instance;
        }

        private object[] ResolveParameters(MethodBase method)
        {
            return method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
        }
    }
}
