// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
namespace Unity.Entities
{
    public abstract class ComponentSystemBase
    {
        internal World m_World;

        public EntityManager EntityManager => m_World.EntityManager;
        public bool Enabled { get; set; } = true;

        protected virtual void OnCreate() { }
        protected virtual void OnDestroy() { }

        public abstract void Update();

        protected internal EntityQuery GetEntityQuery(params ComponentType[] componentTypes) =>
            EntityManager.CreateEntityQuery(componentTypes);

        internal void CreateInstance() => OnCreate();
        internal void DestroyInstance() => OnDestroy();
    }

    public abstract class SystemBase : ComponentSystemBase
    {
        protected abstract void OnUpdate();

        public sealed override void Update()
        {
            // Runs whenever Enabled is set, while Unity also skips a system whose queries match no
            // entities.
            if (Enabled) OnUpdate();
        }
    }
}
