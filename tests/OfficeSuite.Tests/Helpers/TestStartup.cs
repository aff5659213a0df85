using System.Text;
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

        // Under Mono the code-pages provider (which AngleSharp registers) asks Windows for the system code page
        // when code page 0 is asked for (log4net's file appender does) and fails; registered first, this answers it.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void AnswerTheSystemCodePage() => Encoding.RegisterProvider(new SystemCodePageProvider());

        private sealed class SystemCodePageProvider : EncodingProvider
        {
            public override Encoding GetEncoding(int codepage) => codepage == 0 ? Encoding.Default : null;

            public override Encoding GetEncoding(string name) => null;
        }
    }
}
