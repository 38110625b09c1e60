// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;

namespace VContainer
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }
}
