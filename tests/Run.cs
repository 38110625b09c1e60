/*
 * Builds a host from an example setup JSON and captures everything it writes to the console, so
 * tests can search its log lines. The constructor parses the file, lets a test edit the tree,
 * redirects Console.Out and only then loads the host, so output from loading is logged too.
 * Dispose puts the original writer back. Static helpers find setup files, component fields in the
 * JSON, scene objects and ECS entities. Tests run one at a time because the console and the
 * default world belong to the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using NORDEVEX;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test's run: a fresh host on an example setup (optionally edited first), stepped by the example's game
/// loop, with everything the host logged.
/// </summary>
public sealed class Run : IDisposable
{
    /// <summary>
    /// Captured once when the class loads, so Dispose restores the real console even after several
    /// runs.
    /// </summary>
    private static readonly TextWriter Console0 = Console.Out;
    private readonly StringWriter _log = new StringWriter();

    public GameLoop Loop { get; }
    public Host Host { get; }

    public Run(string setup, Action<JsonNode> edit = null)
    {
        // Comments and trailing commas in setup files are accepted.
        var json = JsonNode.Parse(File.ReadAllText(SetupPath(setup)), null, new System.Text.Json.JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = System.Text.Json.JsonCommentHandling.Skip });
        edit?.Invoke(json);
        // Redirecting before loading puts the host's startup lines into this run's log.
        Console.SetOut(_log);
        Host = Host.LoadJson(json.ToJsonString());
        Loop = new GameLoop(Host);
    }

    public static string SetupPath(string setup)
    {
        // Walks up from the test binary's folder until an example/setups folder holds the file, so
        // setups are found from any build output depth.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            var path = Path.Combine(dir.FullName, "example", "setups", setup + ".json");
            if (File.Exists(path))
            {
                return path;
            }
        }
        throw new FileNotFoundException(setup);
    }

    /// <summary>The serialized fields of a component of the named asset, prefab or object (children too).</summary>
    public static JsonObject Fields(JsonNode root, string name, string type)
    {
        // Searches assets, then prefabs, then objects, depth-first into children, and the first
        // match wins. Type is a suffix match, so "RangedWeaponController" also matches a type
        // ending in LoopingRangedWeaponController.
        foreach (var group in new[] { "assets", "prefabs", "objects" })
        {
            foreach (var node in root[group]?.AsArray() ?? new JsonArray())
            {
                var found = Find(node, name, type);
                if (found != null)
                {
                    return found;
                }
            }
        }
        throw new ArgumentException(name + " " + type);
    }

    private static JsonObject Find(JsonNode node, string name, string type)
    {
        if ((string)node["name"] == name)
        {
            if (type == null)
            {
                // A null type selects the node's own fields. A missing fields object is added, so
                // edits land in the tree that gets loaded.
                return (JsonObject)(node["fields"] ??= new JsonObject());
            }
            var component = node["components"]?.AsArray().FirstOrDefault(c => ((string)c["type"]).EndsWith(type));
            if (component != null)
            {
                return (JsonObject)(component["fields"] ??= new JsonObject());
            }
        }
        foreach (var child in node["children"]?.AsArray() ?? new JsonArray())
        {
            var found = Find(child, name, type);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public void Seconds(float seconds)
    {
        // Converts seconds to whole frames, so at a 0.02 s step 0.04 s is two frames. The loop
        // relies on each Step advancing Time.frameCount.
        var end = Time.frameCount + Mathf.RoundToInt(seconds / Host.TimeStep);
        while (Time.frameCount < end)
        {
            Loop.Step();
        }
    }

    public void ToEnd() => Loop.Run();

    /// <summary>
    /// Re-reads the whole log on each call, so results include everything since the constructor.
    /// </summary>
    public string[] Lines => _log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);

    public int Count(string text) => Lines.Count(l => l.Contains(text));

    public static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Single();

    /// <summary>The equipped weapon of the item with that instance id.</summary>
    public static T Weapon<T>(int instanceID) where T : ItemPlayerBase =>
        UnityEngine.Object.FindObjectsOfType<T>().Single(w => w.InstancedItem.InstanceID == instanceID);

    public static EntityManager Entities => World.DefaultGameObjectInjectionWorld.EntityManager;

    /// <summary>The live entities that carry component T (disabled ones too when asked).</summary>
    public static Entity[] With<T>(bool includeDisabled = false)
    {
        var query = includeDisabled
            ? Entities.CreateEntityQuery(typeof(T), ComponentType.ReadOnly<Disabled>())
            : Entities.CreateEntityQuery(typeof(T));
        // The temporary native array is copied to a managed one and disposed before returning.
        var array = query.ToEntityArray(Allocator.Temp);
        var result = array.ToArray();
        array.Dispose();
        return result;
    }

    public void Dispose()
    {
        Console.SetOut(Console0);
    }
}
