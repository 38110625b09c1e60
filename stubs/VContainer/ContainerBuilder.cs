// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using System.Collections.Generic;

namespace VContainer
{
    public class ContainerBuilder : IContainerBuilder
    {
        private readonly List<RegistrationBuilder> _registrations = new List<RegistrationBuilder>();

        public T Register<T>(T registrationBuilder) where T : RegistrationBuilder
        {
            _registrations.Add(registrationBuilder);
            return registrationBuilder;
        }

        public IObjectResolver Build()
        {
            return new Container(_registrations);
        }
    }
}
