// Stand-in for VContainer (VContainer, VContainer.Unity): only what this project calls.
using UnityEngine;

namespace VContainer.Unity
{
    /// <summary>Builds its container in Awake from Configure.</summary>
    public class LifetimeScope : MonoBehaviour
    {
        public IObjectResolver Container { get; private set; }

        protected virtual void Awake()
        {
            Build();
        }

        public void Build()
        {
            var builder = new ContainerBuilder();
            Configure(builder);
            Container = builder.Build();
        }

        protected virtual void Configure(IContainerBuilder builder)
        {
        }
    }
}
