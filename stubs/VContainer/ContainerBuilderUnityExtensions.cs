// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.

namespace VContainer.Unity
{
    public static class ContainerBuilderUnityExtensions
    {
        public static RegistrationBuilder RegisterComponent<TInterface>(this IContainerBuilder builder, TInterface component)
        {
            return builder.Register(new RegistrationBuilder(component.GetType(), Lifetime.Singleton, typeof(TInterface), component, true));
        }
    }
}
