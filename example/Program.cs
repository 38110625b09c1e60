// The example: does the host's part (loads a setup, steps its frames, prints what happens) and stands in
// for the game's hit handling, which the weapon files do not hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NORDEVEX;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Physics.Systems;
using Unity.Transforms;
using UnityEngine;

/// <summary>
/// Command-line entry point that runs one setup file through a GameLoop.
/// </summary>
public static class Program
{
    /// <summary>
    /// Returns 2 when the argument count is wrong, 1 when loading the setup or building the loop
    /// throws, and 0 after the run ends.
    /// </summary>
    public static int Main(string[] args)
    {
        // Exactly one argument is accepted: the path of the setup to load.
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- example/setups/NAME.json");
            return 2;
        }
        GameLoop loop;
        try
        {
            // Both the load and the GameLoop constructor are inside the try, so a failure in
            // either is reported as a single error line.
            loop = new GameLoop(Host.Load(args[0]));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("error: " + e.Message);
            return 1;
        }
        // The run itself is outside the try, so an exception while stepping is not turned into
        // exit code 1.
        loop.Run();
        return 0;
    }
}

/// <summary>
/// Steps a loaded setup frame by frame; after each frame prints the attack entities that appeared and hands
/// every new hit of an attack entity on an enemy to the owning weapon.
/// </summary>
public class GameLoop
{
    private readonly Host _host;
    /// <summary>
    /// Attack entities already printed, so each is logged once for as long as it stays in the
    /// attack query.
    /// </summary>
    private readonly HashSet<Entity> _shown = new HashSet<Entity>();
    /// <summary>
    /// (attack, enemy) pairs that have already hit, so an attack hits a given enemy at most once
    /// while it stays in the query.
    /// </summary>
    private readonly HashSet<(Entity, Entity)> _hitPairs = new HashSet<(Entity, Entity)>();
    /// <summary>
    /// Running number of counted hits per attack entity; it sets the pierce flag and decides when a
    /// projectile is destroyed.
    /// </summary>
    private readonly Dictionary<Entity, int> _hitCounts = new Dictionary<Entity, int>();

    public GameLoop(Host host)
    {
        _host = host;
        var world = World.DefaultGameObjectInjectionWorld;
        // GetOrCreateSystem creates the systems if the world lacks them; both handlers only log
        // the event.
        world.GetOrCreateSystem<ProjectileSystem>().OnCleanDistanceEvent += e =>
            Debug.Log($"clean distance: item {e.itemInstanceID} at {e.entityPosition}");
        world.GetOrCreateSystem<StatusEffectSystem>().OnStopIndicator += c =>
            Debug.Log($"status {c.statusID} ended on entity {c.entity.Index}");
    }

    public void Run()
    {
        // The host's Frames value is the frame count at which the run stops.
        while (Time.frameCount < _host.Frames)
        {
            Step();
        }
    }

    public void Step()
    {
        // The host steps first, so the query below sees the entities as they are after this frame.
        _host.Step();
        var entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
        // A temporary array, disposed at the end of Step.
        var attacks = entityManager.CreateEntityQuery(typeof(AttackComponent)).ToEntityArray(Allocator.Temp);
        foreach (var entity in attacks)
        {
            // HashSet.Add returns false for an entity already shown, which skips the log.
            if (_shown.Add(entity))
            {
                Debug.Log($"attack entity {entity.Index}: {Describe(entityManager, entity)}");
            }
        }
        // A disabled or destroyed entity shows again when it is next enabled (a melee strike).
        var current = new HashSet<Entity>(attacks.ToArray());
        // Entities that left the query are forgotten, so they print again when they come back.
        _shown.RemoveWhere(e => !current.Contains(e));
        // Pairs are dropped with their attack, so a re-enabled melee strike can hit the same enemy
        // again.
        _hitPairs.RemoveWhere(p => !current.Contains(p.Item1));
        // Hits are handled after pruning, so this frame's returning attacks are not blocked by
        // their old pairs.
        HandleHits(entityManager, attacks);
        attacks.Dispose();
    }

    private unsafe void HandleHits(EntityManager entityManager, NativeArray<Entity> attacks)
    {
        // The query runs against the physics world as BuildPhysicsWorld last built it.
        var physics = World.DefaultGameObjectInjectionWorld.GetExistingSystem<BuildPhysicsWorld>().PhysicsWorld;
        var hits = new NativeList<DistanceHit>(Allocator.Temp);
        foreach (var attackEntity in attacks)
        {
            // Only attacks with both a collider and a position can be tested for overlap.
            if (!entityManager.HasComponent<PhysicsCollider>(attackEntity) || !entityManager.HasComponent<Translation>(attackEntity))
            {
                continue;
            }
            var position = entityManager.GetComponentData<Translation>(attackEntity).Value;
            // An attack without a Rotation component is tested unrotated.
            var rotation = entityManager.HasComponent<Rotation>(attackEntity) ? entityManager.GetComponentData<Rotation>(attackEntity).Value : quaternion.identity;
            // CalculateDistance adds to the list, so it is cleared before each attack's query.
            hits.Clear();
            // With MaxDistance 0 only bodies touching or overlapping the attack's collider are
            // returned.
            physics.CollisionWorld.CalculateDistance(new ColliderDistanceInput
            {
                Collider = entityManager.GetComponentData<PhysicsCollider>(attackEntity).ColliderPtr,
                Transform = new RigidTransform(rotation, position),
                MaxDistance = 0f
            }, ref hits);
            foreach (var hit in hits)
            {
                var enemy = hit.Entity;
                // An earlier hit in this loop may have destroyed the attack; then its remaining
                // hits are skipped. Bodies without EnemyComponent are ignored.
                if (!entityManager.Exists(attackEntity) || !entityManager.HasComponent<EnemyComponent>(enemy))
                {
                    continue;
                }
                var attack = entityManager.GetComponentData<AttackComponent>(attackEntity);
                // An attack with useDiscardAtk never hits its own enProc entity; a pair already in
                // the set is skipped.
                if ((attack.useDiscardAtk && attack.enProc == enemy) || !_hitPairs.Add((attackEntity, enemy)))
                {
                    continue;
                }
                // TryGetValue leaves count at 0 for a new attack, so its first hit stores 1.
                _hitCounts.TryGetValue(attackEntity, out var count);
                _hitCounts[attackEntity] = ++count;
                var enemyPosition = entityManager.GetComponentData<Translation>(enemy).Value;
                // A projectile keeps its own direction; otherwise the direction is flattened to
                // the XZ plane. For an attack at (0,0,0) and an enemy at (3,5,4) it is
                // (0.6,0,0.8); an enemy straight above gives zero.
                var direction = entityManager.HasComponent<ProjectileComponent>(attackEntity)
                    ? entityManager.GetComponentData<ProjectileComponent>(attackEntity).direction
                    : math.normalizesafe((enemyPosition - position) * new float3(1, 0, 1));
                Debug.Log($"hit: attack entity {attackEntity.Index} on enemy {enemy.Index}");
                // The owning weapon is the scene's ItemPlayerBase whose item instance ID matches
                // the attack's; it is null when none matches.
                var weapon = UnityEngine.Object.FindObjectsOfType<ItemPlayerBase>().FirstOrDefault(w => w.InstancedItem != null && w.InstancedItem.InstanceID == attack.itemInstanceID);
                // Only an attack that asks for the proc event (forced, or a proc-handler proc that rolls its chance)
                // reaches the weapon, so explosions and sub-shots do not proc again.
                var procs = attack.forceProcEventHandler || (attack.hasProc && attack.procData.useProcHandler && UnityEngine.Random.value < attack.procData.chance);
                // With passthroughCount 2, the first hit passes pierce true and the second passes
                // false.
                if (weapon != null && procs)
                {
                    weapon.HandleProc(new ProcPoint
                    {
                        atkEn = attackEntity,
                        enProc = enemy,
                        position = hit.Position,
                        direction = direction,
                        entityPosition = enemyPosition,
                        pierce = attack.alwayPassthrough || count < attack.passthroughCount,
                        cantDoMainProcEventHandler = attack.cantDoMainProcEventHandler
                    });
                }
                // procData only starts a status when hasProc is set; procData2 is always tried.
                if (attack.hasProc)
                {
                    StartStatus(attack.procData, enemy, attack.itemInstanceID);
                }
                StartStatus(attack.procData2, enemy, attack.itemInstanceID);
                // A projectile is gone once it has used its pass-through hits.
                if (!attack.alwayPassthrough && count >= attack.passthroughCount && entityManager.HasComponent<ProjectileComponent>(attackEntity))
                {
                    entityManager.DestroyEntity(attackEntity);
                }
            }
        }
        // The list is temporary and is freed after all attacks are handled.
        hits.Dispose();
    }

    /// <summary>
    /// Starts the proc's status on the enemy unless the proc goes through the proc handler, has no
    /// status, or loses its chance roll.
    /// </summary>
    private static void StartStatus(ProcData proc, Entity enemy, int itemInstanceID)
    {
        // Random.value lies in 0 to 1, so a chance of 0 never starts a status.
        if (proc.useProcHandler || proc.statusEffectID == StatusEffectID.None || UnityEngine.Random.value >= proc.chance)
        {
            return;
        }
        Debug.Log($"status {proc.statusEffectID} on enemy {enemy.Index} for {proc.duration}s");
        World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<StatusEffectSystem>().StartIndicator(new StatusEffectCommand
        {
            entity = enemy,
            statusID = proc.statusEffectID,
            instancedItemID = itemInstanceID,
            duration = proc.duration
        });
    }

    /// <summary>
    /// Lists every component of the entity as its type name followed by its non-default fields,
    /// separated by spaces.
    /// </summary>
    private static string Describe(EntityManager entityManager, Entity entity)
    {
        var text = new StringBuilder();
        foreach (var type in entityManager.GetComponentTypes(entity))
        {
            // For a tag component, NonDefault returns an empty string when the boxed value is
            // null, so only the type name is printed.
            var managed = type.GetManagedType();
            var value = entityManager.GetComponentDataBoxed(entity, managed);
            text.Append(text.Length > 0 ? " " : "").Append(managed.Name).Append(NonDefault(value));
        }
        return text.ToString();
    }

    // The fields of a component value that differ from the default, nested structs included.
    private static string NonDefault(object value)
    {
        if (value == null)
        {
            return "";
        }
        var type = value.GetType();
        // A default instance of the same type is the baseline; for a struct every field is zero.
        var empty = Activator.CreateInstance(type);
        var parts = new List<string>();
        foreach (var field in type.GetFields())
        {
            var a = field.GetValue(value);
            var b = field.GetValue(empty);
            // Equals on the boxed values compares them by value, so unchanged fields are left out.
            if (Equals(a, b))
            {
                continue;
            }
            var isPlain = field.FieldType.IsPrimitive || field.FieldType.IsEnum || field.FieldType.Namespace == "Unity.Mathematics" || field.FieldType == typeof(Entity) || field.FieldType == typeof(BlobAssetReference<Unity.Physics.Collider>);
            // Plain and reference-type fields are formatted directly, and other structs recurse.
            // An AttackComponent with only damage 10 prints {damage=10}.
            parts.Add(field.Name + "=" + (isPlain || !field.FieldType.IsValueType ? Format(a) : NonDefault(a)));
        }
        return parts.Count == 0 ? "" : "{" + string.Join(", ", parts) + "}";
    }

    /// <summary>
    /// Floats keep up to three decimals, quaternions print as whole-degree Euler angles, a matrix
    /// prints its diagonal as scale, and colliders print their shape.
    /// </summary>
    private static string Format(object value) => value switch
    {
        float f => f.ToString("0.###"),
        Entity e => "entity " + e.Index,
        float2 v => ((Vector2)v).ToString(),
        float3 v => ((Vector3)v).ToString(),
        quaternion q => "euler" + ((Quaternion)q).eulerAngles.ToString("F0"),
        float4x4 m => "scale" + new Vector3(m.c0.x, m.c1.y, m.c2.z).ToString(),
        BlobAssetReference<Unity.Physics.Collider> c => Shape(c),
        _ => value?.ToString()
    };

    // A collider's shape and size (the size an attack's area is given).
    private static unsafe string Shape(BlobAssetReference<Unity.Physics.Collider> c) => c.Value.Type switch
    {
        ColliderType.Box => "box " + (Vector3)((Unity.Physics.BoxCollider*)c.GetUnsafePtr())->Geometry.Size,
        ColliderType.Cylinder => "cylinder r=" + ((CylinderCollider*)c.GetUnsafePtr())->Geometry.Radius.ToString("0.###"),
        _ => "sphere r=" + ((Unity.Physics.SphereCollider*)c.GetUnsafePtr())->Geometry.Radius.ToString("0.###")
    };
}
