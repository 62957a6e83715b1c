// Stand-in for UnityEngine's Application, Input and Resources (the engine is not here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    // GAME_PLATFORM takes a name or Unity's number of a platform
    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Application
    {
        // host: set once Quit was called
        public static bool quitCalled;

        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("GAME_NETWORK") == "none" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static RuntimePlatform platform
        {
            // GAME_PLATFORM decides it, with Android when unset or unknown; Unity reports the real
            // platform.
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android; }
        }

        public static string version { get { return Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0"; } }

        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url) { Engine.Record("OpenURL " + url); }

        public static void Quit()
        {
            quitCalled = true;
            Engine.Record("Quit");
        }
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        // host: the key is down during the next frame
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        internal static void Frame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Engine.prefabs.TryGetValue(path, out var asset)) return asset;
            // Only .txt files load, as TextAssets; Unity loads any asset type.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { _name = Path.GetFileName(path) } : null;
        }
    }
}
