// Stand-in for the Unity engine: Animator and AudioSource components that only store what they are
// told, plain named assets, Resources, Application and SceneManager (with the host's scene hook).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Stores parameters; there is no state machine, so a trigger stays set until reset.</summary>
    public class Animator : Behaviour
    {
        public bool logWarnings = true;
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>Stand-in only: whether SetTrigger was called.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);
    }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;

        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class Material : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; private set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// A TextAsset from the build output's Resources/ folder (path.json, .txt, .bytes or the
        /// exact path), or a Sprite named after path.png there; null for any other type or when no
        /// file is there.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (systemTypeInstance.IsAssignableFrom(typeof(Sprite)))
                return File.Exists(Path.Combine(root, path + ".png")) ? new Sprite { name = Path.GetFileName(path) } : null;
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string extension in new[] { ".json", ".txt", ".bytes", "" })
            {
                string file = Path.Combine(root, path + extension);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        /// <summary>The folder in SAVE_DATA_DIR, else LocalApplicationData/PartyGame; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SAVE_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PartyGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public class AsyncOperation { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Stand-in only: the host registers the builder that plays a scene file's part.</summary>
        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        /// <summary>Destroys every live object (at the end of the frame) and builds the scene now.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Action build;
            if (!builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' is not registered");
                return null;
            }
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.transform.parent == null) Object.Destroy(go);
            build();
            return new AsyncOperation();
        }
    }
}
