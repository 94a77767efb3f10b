// Stand-in for UnityEngine.SceneManagement: scenes are built from the start's scene table (Player.Scene) instead of scene files.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            foreach (GameObject g in EngineCore.LiveObjects()) if (ReferenceEquals(g.transform.parentT, null) && g.sceneName == sceneName) l.Add(g);
            return l.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string>();

        // After the loaded scene's Awake and OnEnable, before its Start.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void PlayerReset() { sceneLoaded = null; }

        public static Scene GetSceneByName(string name) { return new Scene(loaded.Contains(name) ? name : null); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        // Built at once from the scene table.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneSpec spec;
            if (sceneName == null || !Player.specs.TryGetValue(sceneName, out spec)) { Player.Log("scene not found: " + sceneName); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (string s in loaded.ToArray()) Unload(s);
                foreach (GameObject g in EngineCore.LiveObjects())
                    if (ReferenceEquals(g.transform.parentT, null) && g.sceneName != EngineCore.DontDestroyScene) EngineCore.DestroyNow(g);
                EngineCore.objects.RemoveAll(g => g.destroyed);
            }
            loaded.Add(sceneName);
            if (mode == LoadSceneMode.Single) EngineCore.activeScene = sceneName;
            SceneBuilder.Build(spec);
            Player.Log("scene loaded: " + sceneName);
            if (sceneLoaded != null) sceneLoaded(new Scene(sceneName), mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { Unload(sceneName); return new AsyncOperation(); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        static bool Unload(string sceneName)
        {
            if (!loaded.Contains(sceneName)) return false;
            foreach (GameObject g in new Scene(sceneName).GetRootGameObjects()) EngineCore.DestroyNow(g);
            loaded.Remove(sceneName);
            if (EngineCore.activeScene == sceneName) EngineCore.activeScene = loaded.Count > 0 ? loaded[loaded.Count - 1] : "";
            EngineCore.objects.RemoveAll(g => g.destroyed);
            Player.Log("scene unloaded: " + sceneName);
            return true;
        }
    }
}

namespace UnityEngine
{
    internal static class SceneBuilder
    {
        // Root with its components, the table's children, filled fields, buttons, Then; then Awake/OnEnable on all.
        internal static void Build(SceneSpec spec)
        {
            string prevBuilding = EngineCore.buildingScene;
            EngineCore.buildingScene = spec.Name;
            EngineCore.suspend++;
            GameObject root;
            try
            {
                root = new GameObject(spec.Name);
                foreach (Type t in spec.rootTypes) root.AddComponent(t);
                foreach (var a in spec.adds)
                {
                    GameObject go = Path(root, a.Key);
                    foreach (Type t in a.Value) if (ReferenceEquals(go.GetComponent(t), null)) go.AddComponent(t);
                }
                Filler.FillTree(root, spec);
                foreach (var b in spec.buttons) b(root);
                foreach (var w in spec.thens)
                {
                    try { w(root); }
                    catch (Exception e) { EngineCore.LogException(e); }
                }
            }
            finally { EngineCore.suspend--; EngineCore.buildingScene = prevBuilding; }
            if (EngineCore.suspend == 0) EngineCore.RefreshAll();
        }

        // The object at a path of names under root, made where missing.
        internal static GameObject Path(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.Find(part);
                if (ReferenceEquals(next, null)) { var go = new GameObject(part); go.transform.SetParentRaw(t); next = go.transform; }
                t = next;
            }
            return t.gameObject;
        }

        internal static void WireButton(GameObject root, string path, Type handlerType, string method, object[] args)
        {
            GameObject go = Path(root, path);
            Button b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            string scene = root.sceneName;
            b.onClick.AddListener(() => Call(scene, go, handlerType, method, args));
        }

        // The handler on the button's object or its parents, else the scene's first of that type.
        static void Call(string scene, GameObject button, Type handlerType, string method, object[] args)
        {
            Component target = null;
            for (Transform t = button.transform; t != null && ReferenceEquals(target, null); t = t.parent) target = t.GetComponent(handlerType);
            if (ReferenceEquals(target, null))
            foreach (GameObject g in Player.Objects(scene))
            {
                target = g.GetComponent(handlerType);
                if (!ReferenceEquals(target, null)) break;
            }
            if (ReferenceEquals(target, null)) { Player.Log("button handler not found: " + handlerType.Name + " in " + scene); return; }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != method || ps.Length != args.Length) continue;
                    var a = new object[args.Length];
                    for (int i = 0; i < a.Length; i++)
                        a[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i]
                            : ps[i].ParameterType.IsEnum ? Enum.ToObject(ps[i].ParameterType, args[i]) : Convert.ChangeType(args[i], ps[i].ParameterType);
                    try { m.Invoke(target, a); }
                    catch (Exception e) { EngineCore.LogException(e); }
                    return;
                }
            Player.Log("button method not found: " + handlerType.Name + "." + method);
        }
    }
}
