// Stand-in for Unity Ads' Advertisement (the engine is not here); Initialize is recorded.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            Engine.Record("Advertisement.Initialize " + gameId);
            isInitialized = true;
        }
    }
}
