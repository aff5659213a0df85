// Stand-in for the Windows App SDK's app lifecycle API (Microsoft.Windows.AppLifecycle), which has no .NET Framework
// build: the suite's calls only. The system's activation is not rebuilt: the process was launched as a program is
// from its command line, and no other instance hands its activation on to this one.
using System;

namespace Microsoft.Windows.AppLifecycle
{
    public enum ExtendedActivationKind
    {
        Launch = 0,
        ShareTarget = 2,
        ToastNotification = 1006,
    }

    public sealed class AppActivationArguments
    {
        public AppActivationArguments(ExtendedActivationKind kind, object data)
        {
            Kind = kind;
            Data = data;
        }

        public ExtendedActivationKind Kind { get; }

        public object Data { get; }
    }

    public sealed class AppInstance
    {
        private static readonly AppInstance current = new AppInstance();

        private AppInstance()
        {
        }

        /// <summary>
        /// Raised when another instance redirects its activation to this one; none does here.
        /// </summary>
        public event EventHandler<AppActivationArguments> Activated
        {
            add { }
            remove { }
        }

        public static AppInstance GetCurrent() => current;

        public AppActivationArguments GetActivatedEventArgs() => new AppActivationArguments(ExtendedActivationKind.Launch, null);
    }
}
