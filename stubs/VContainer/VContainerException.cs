// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;

namespace VContainer
{
    public class VContainerException : Exception
    {
        public VContainerException(Type invalidType, string message) : base(message) { }
    }
}
