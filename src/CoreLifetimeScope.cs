/*
 * Sets up the VContainer scope. Configure registers the three scene components and five services
 * as singletons under their interfaces. Awake then publishes the built container through the
 * static SharedContainer.
 */
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace NORDEVEX
{
    /// <summary>The game's scope: registers the scene's hero, level layout and impact spawner and the plain services.</summary>
    public class CoreLifetimeScope : LifetimeScope
    {
        public static IObjectResolver SharedContainer { get; private set; }

        [SerializeField] private Hero hero;
        [SerializeField] private LevelLayout levelLayout;
        [SerializeField] private ImpactSpawner impactSpawner;

        protected override void Awake()
        {
            base.Awake();
            // Assigned after base.Awake, so readers get this scope's container; before this Awake
            // runs it is null.
            SharedContainer = Container;
        }

        protected override void Configure(IContainerBuilder builder)
        {
            // Hero is also registered as itself, because AnchorProvider's constructor takes a
            // Hero; the other types resolve only through their interfaces.
            builder.RegisterComponent(hero).AsImplementedInterfaces().AsSelf();
            builder.RegisterComponent(levelLayout).AsImplementedInterfaces();
            builder.RegisterComponent(impactSpawner).AsImplementedInterfaces();
            builder.Register<WeaponStatProvider>(Lifetime.Singleton).AsImplementedInterfaces();
            builder.Register<ProximityProvider>(Lifetime.Singleton).AsImplementedInterfaces();
            builder.Register<SoundPlayer>(Lifetime.Singleton).AsImplementedInterfaces();
            builder.Register<AnchorProvider>(Lifetime.Singleton).AsImplementedInterfaces();
            builder.Register<EntityPropProvider>(Lifetime.Singleton).AsImplementedInterfaces();
        }
    }
}
