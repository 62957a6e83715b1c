// Stand-in for Unity's UnityEvent types (the engine is not here).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        // host: presses the button that owns the event
        public void Invoke() => calls?.Invoke();
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) => calls += call;

        // host: raises the event
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}
