// Stand-in for the Firebase SDK's app and dependency check (nothing to install here).
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseApp
    {
        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

        public static Task FixDependenciesAsync() { return Task.CompletedTask; }
    }
}
