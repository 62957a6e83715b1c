// Stand-in for UnityEngine's CanvasGroup (the engine is not here).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}
