// Stand-in for small Unity packages the project calls: Unity Services core (UnityServices.InitializeAsync).
// A plain service: initialising succeeds at once and reaches nothing.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}
