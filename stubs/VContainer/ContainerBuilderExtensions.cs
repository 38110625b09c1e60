// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
namespace VContainer
{
    public static class ContainerBuilderExtensions
    {
        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Lifetime lifetime)
        {
            return builder.Register(new RegistrationBuilder(typeof(T), lifetime, typeof(T)));
        }

        public static RegistrationBuilder Register<TInterface, TImplement>(this IContainerBuilder builder, Lifetime lifetime)
            where TImplement : TInterface
        {
            return builder.Register<TImplement>(lifetime).As<TInterface>();
        }

        public static RegistrationBuilder RegisterInstance<TInterface>(this IContainerBuilder builder, TInterface instance)
        {
            return builder.Register(new RegistrationBuilder(instance.GetType(), Lifetime.Singleton, typeof(TInterface), instance));
        }
    }
}
