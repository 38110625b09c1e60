// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VContainer.Unity
{
    public static class ContainerBuilderUnityExtensions
    {
        public static RegistrationBuilder RegisterComponent<TInterface>(this IContainerBuilder builder, TInterface component)
        {
            return builder.Register(new RegistrationBuilder(component.GetType(), Lifetime.Singleton, typeof(TInterface), component, true));
        }

        public static RegistrationBuilder RegisterComponentInHierarchy<T>(this IContainerBuilder builder)
        {
            var component = Object.FindObjectsOfType<Component>(true).OfType<T>().FirstOrDefault();
            if (component == null)
                throw new VContainerException(typeof(T), $"Component {typeof(T)} is not in the scene");
            return builder.RegisterComponent(component);
        }
    }
}
