// Stand-in for UnityEngine.SceneManagement (the engine is not here); host/ builds each scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }

        public static bool operator ==(Scene a, Scene b) { return a.name == b.name; }

        public static bool operator !=(Scene a, Scene b) { return a.name != b.name; }

        public override bool Equals(object o) { return o is Scene s && s == this; }

        public override int GetHashCode() { return name?.GetHashCode() ?? 0; }
    }

    public static class SceneManager
    {
        internal static string active = "", pending;

        // host: builds the objects of the scene that was just loaded
        public static Action<string> sceneBuilder;

        public static Scene GetActiveScene() { return new Scene(active); }

        public static Scene GetSceneByName(string name) { return new Scene(name); }

        // host: the scene changes at the end of the frame
        public static void LoadScene(string sceneName) { pending = sceneName; }
    }
}
