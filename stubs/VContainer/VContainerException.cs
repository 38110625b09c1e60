// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System;

namespace VContainer
{
    public class VContainerException : Exception
    {
        public readonly Type InvalidType;

        public VContainerException(Type invalidType, string message) : base(message)
        {
            InvalidType = invalidType;
        }
    }
}
