// Stand-in for Firebase Analytics (events are recorded, nothing is sent).
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string name;
        internal object value;

        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }

        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Only records the event; nothing is sent to Firebase.
        /// </summary>
        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Engine.Record("FirebaseAnalytics " + name + " {" + string.Join(",", parameters.Select(p => p.name + "=" + p.value)) + "}");
        }
    }
}
