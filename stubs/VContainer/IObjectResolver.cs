// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;

namespace VContainer
{
    public interface IObjectResolver
    {
        object Resolve(Type type);
        void Inject(object instance);
    }

    public static class IObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver)
        {
            return (T)resolver.Resolve(typeof(T));
        }
    }
}
