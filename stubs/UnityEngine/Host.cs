// Stand-in only (no Unity counterpart): the engine's player loop. Loads a setup file into assets, prefabs and
// scene objects, and steps frames: time, Start/Update, coroutines, DOTween, the ECS world, deferred destroys.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Host
    {
        public int Frames { get; }
        public float TimeStep { get; }

        private Host(int frames, float timeStep)
        {
            Frames = frames;
            TimeStep = timeStep;
        }

        public static Host Load(string path)
        {
            string full = Path.GetFullPath(path);
            if (!File.Exists(full)) throw new FileNotFoundException("Setup file not found: " + full, full);
            string json;
            try { json = File.ReadAllText(full); }
            catch (Exception e) { throw new IOException("Setup file could not be read: " + full + ": " + e.Message, e); }
            try { return LoadJson(json, Path.GetFileNameWithoutExtension(full)); }
            catch (InvalidDataException e) { throw new InvalidDataException("Setup file " + full + ": " + e.Message, e); }
        }

        public static Host LoadJson(string json) => LoadJson(json, "Scene");

        private static Host LoadJson(string json, string sceneName)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions
                    { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e) { throw new InvalidDataException("not valid JSON: " + e.Message, e); }

            JsonElement root = doc.RootElement;
            int seed = root.TryGetProperty("seed", out var s) ? s.GetInt32() : 0;
            float timeStep = root.TryGetProperty("timeStep", out var ts) ? ts.GetSingle() : 0.02f;
            int frames = root.TryGetProperty("frames", out var fr) ? fr.GetInt32() : 0;

            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            EngineState.Reset(sceneName);
            Time.time = 0f;
            Time.deltaTime = timeStep;
            Time.frameCount = 0;
            Random.InitState(seed);
            DG.Tweening.DOTween.KillAll();
            SetupLoader.LoadReferencedAssemblies();
            Unity.Entities.DefaultWorldInitialization.Initialize("Default World");

            new SetupLoader().Load(root);
            return new Host(frames, timeStep);
        }

        public void Step()
        {
            Time.frameCount++;
            Time.deltaTime = TimeStep;
            Time.time = (float)((double)Time.frameCount * TimeStep);
            EngineState.StartAndUpdate();
            EngineState.RunCoroutines();
            DG.Tweening.DOTween.HostUpdate(Time.deltaTime);
            Unity.Entities.World.DefaultGameObjectInjectionWorld?.Update();
            EngineState.RunDestroys();
        }
    }
}
