using System.Threading;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace OfficeSuite.Tests.Helpers
{
    internal static class TestStartup
    {
        // Many tests wait on answers from servers that run in this same process; Mono's thread pool grows
        // slowly on a machine with few cores, so it starts with enough threads for them.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RaiseThreadPoolMinimum() => ThreadPool.SetMinThreads(64, 64);
    }
}
