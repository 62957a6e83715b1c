using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls methods after a delay in unscaled time, so delays still run while Time.timeScale is 0.
/// </summary>
public class Invoker : MonoBehaviour
{
    private class Call
    {
        public Invokable method;
        public float time;
    }

    private static Invoker instance;
    private List<Call> calls = new List<Call>();
    private float time;

    public static Invoker Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Invoker").AddComponent<Invoker>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public static void InvokeDelayed(Invokable method, float delay)
    {
        Call call = new Call();
        call.method = method;
        call.time = Instance.time + delay;
        Instance.calls.Add(call);
    }

    public void CancelInvokeDelayed(Invokable method)
    {
        calls.RemoveAll(c => c.method == method);
    }

    public bool IsInvokingDelayed(Invokable method)
    {
        return calls.Exists(c => c.method == method);
    }

    void Update()
    {
        time += Time.unscaledDeltaTime;

        // A call cancelled by an earlier one in this frame is skipped.
        foreach (Call call in calls.FindAll(c => c.time <= time))
        {
            if (calls.Remove(call))
            {
                call.method();
            }
        }
    }
}
