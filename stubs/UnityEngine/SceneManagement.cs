// Stand-in for UnityEngine.SceneManagement: a scene is a builder that the host registers under the scene's name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Scene
    {
        public string name { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";
        static (string name, AsyncOperation op)? pending;

        /// <summary>The host's scene: the builder creates what the scene holds.</summary>
        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName)) pending = (sceneName, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            if (Known(sceneName)) pending = (sceneName, op);
            return op;
        }

        static bool Known(string name)
        {
            if (builders.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        // At the end of a frame: the old scene's objects go, but those kept by DontDestroyOnLoad, and the new scene is built.
        internal static void LoadPending()
        {
            if (pending == null) return;
            var (name, op) = pending.Value;
            if (!op.allowSceneActivation) { op.progress = 0.9f; return; }
            pending = null;
            foreach (var root in Engine.roots.ToList().Where(r => !r.keepOnLoad)) Object.DestroyNow(root);
            active = name;
            Build(builders[name]);
            op.Complete();
        }

        // As Unity loads a scene: every object is built with its fields set, then woken up.
        static void Build(Action builder)
        {
            var before = Engine.roots.ToList();
            Engine.loadingScene = true;
            try { builder(); }
            finally { Engine.loadingScene = false; }
            foreach (var root in Engine.roots.Except(before).ToList()) Engine.Awaken(root);
        }

        internal static void Clear() { pending = null; active = ""; }
    }
}
