// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
namespace VContainer
{
    public interface IContainerBuilder
    {
        T Register<T>(T registrationBuilder) where T : RegistrationBuilder;
    }
}
