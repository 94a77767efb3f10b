// Not Unity API: the host's side of the engine stand-in (scene table, frames, reset, log), used by the start program and the tests.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameSeconds = 1f / 60;
        internal static readonly Dictionary<string, SceneSpec> specs = new Dictionary<string, SceneSpec>();
        static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();

        // Every line the engine prints goes through this.
        public static Action<string> Log = Console.WriteLine;

        // Registers (or replaces) a scene: a root object named after the scene carrying these components.
        public static SceneSpec Scene(string name, params Type[] rootComponents)
        {
            var s = new SceneSpec(name, rootComponents);
            specs[name] = s;
            return s;
        }

        public static void Tick(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds * 60));
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            EngineCore.inFrame = true;
            try
            {
                Time.Advance(FrameSeconds);
                EngineCore.StartAndUpdate();
                Coroutines.Run();
                try { DG.Tweening.DOTween.PlayerStep(Time.deltaTime, Time.unscaledDeltaTime); }
                catch (Exception e) { EngineCore.LogException(e); }
                Coroutines.RunEndOfFrame();
                RunLater();
                EngineCore.FlushDestroys();
                Input.PlayerEndFrame();
            }
            finally { EngineCore.inFrame = false; }
        }

        // Runs the action at the end of the frame that many frames from now.
        public static void Later(int frames, Action action) { later.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(0, frames), action)); }

        static void RunLater()
        {
            var due = later.FindAll(p => p.Key <= Time.frameCount);
            later.RemoveAll(p => p.Key <= Time.frameCount);
            foreach (var p in due)
            {
                try { p.Value(); }
                catch (Exception e) { EngineCore.LogException(e); }
            }
        }

        public static void Reset(bool keepPlayerPrefs = false)
        {
            EngineCore.Clear();
            SceneManager.loaded.Clear();
            SceneManager.PlayerReset();
            specs.Clear();
            later.Clear();
            Resources.PlayerReset();
            DG.Tweening.DOTween.PlayerReset();
            Time.Reset();
            PlayerPrefs.PlayerReload();
            if (!keepPlayerPrefs) PlayerPrefs.DeleteAll();
            Input.PlayerReset();
            TouchScript.TouchManager.PlayerReset();
            GoogleMobileAds.Api.RewardBasedVideoAd.PlayerReset();
            SelleDor.Unity.PPPlugController.PlayerReset();
        }

        // Scene names in load order; objects kept with DontDestroyOnLoad count as the scene "DontDestroyOnLoad" (first).
        public static IReadOnlyList<string> LoadedScenes
        {
            get
            {
                var l = new List<string>();
                foreach (GameObject g in EngineCore.LiveObjects()) if (g.sceneName == EngineCore.DontDestroyScene) { l.Add(g.sceneName); break; }
                l.AddRange(SceneManager.loaded);
                return l;
            }
        }

        // Every live object of the scene: roots in creation order, each followed by its children depth first.
        public static IEnumerable<GameObject> Objects(string scene)
        {
            var l = new List<GameObject>();
            foreach (GameObject g in EngineCore.LiveObjects())
                if (ReferenceEquals(g.tf.parentT, null) && g.sceneName == scene) AddTree(g, l);
            return l;
        }
        static void AddTree(GameObject g, List<GameObject> l) { l.Add(g); foreach (Transform k in g.tf.kids) AddTree(k.gameObject, l); }

        // The Android back key, down for the next frame.
        public static void Back() { Input.PlayerKeyDown(KeyCode.Escape); }
    }

    // A scene table entry: what the scene file would hold.
    public class SceneSpec
    {
        public readonly string Name;
        internal readonly Type[] rootTypes;
        internal readonly List<KeyValuePair<string, Type[]>> adds = new List<KeyValuePair<string, Type[]>>();
        internal readonly Dictionary<string, string> prefabs = new Dictionary<string, string>();
        internal readonly Dictionary<string, int> lengths = new Dictionary<string, int>();
        internal readonly List<Action<GameObject>> buttons = new List<Action<GameObject>>();
        internal readonly List<Action<GameObject>> thens = new List<Action<GameObject>>();

        internal SceneSpec(string name, Type[] rootTypes) { Name = name; this.rootTypes = rootTypes ?? Type.EmptyTypes; }

        // A child at path ("a/b" nests; existing objects are reused) carrying these components, made before filling.
        public SceneSpec Add(string path, params Type[] components) { adds.Add(new KeyValuePair<string, Type[]>(path, components ?? Type.EmptyTypes)); return this; }
        // field = "TypeName.fieldName": that field gets the Resources prefab (or asset) at resourcePath.
        public SceneSpec Prefab(string field, string resourcePath) { prefabs[field] = resourcePath; return this; }
        // field = "TypeName.fieldName": that array or list gets this many elements.
        public SceneSpec Length(string field, int length) { lengths[field] = length; return this; }
        // A button at path whose click calls method (any access) with args on the scene's component of handlerType.
        public SceneSpec Button(string path, Type handlerType, string method, params object[] args)
        {
            buttons.Add(root => SceneBuilder.WireButton(root, path, handlerType, method, args ?? new object[0]));
            return this;
        }
        // Runs after filling, before Awake, with the scene root.
        public SceneSpec Then(Action<GameObject> wire) { thens.Add(wire); return this; }
    }
}
