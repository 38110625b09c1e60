// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
namespace VContainer
{
    public static class ContainerBuilderExtensions
    {
        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Lifetime lifetime)
        {
            return builder.Register(new RegistrationBuilder(typeof(T), lifetime, typeof(T)));
        }
    }
}
