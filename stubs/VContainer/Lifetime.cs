// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
namespace VContainer
{
    public enum Lifetime
    {
        Transient,
        Singleton
    }
}
