// Stand-in for the native OneAuth sign-in library's wrapper: the sign-in provider is not rebuilt.
// It never starts, so it gives no token and reports why.
namespace OfficeSuite.Calendar.Meetings.Teams.Utils
{
    internal static class OneAuthUtils
    {
        private const string NotAvailable = "OneAuth is not available on this machine.";

        public static int Startup(string appVersion, string language, string loggingLevel, bool isOneAuthVerboseLoggingEnabled,
            bool isEnableOneAuthPiiLogging, bool enableDiscoverAccountsOnStartup) => 1;

        public static string TryGetAccessToken(string account, string target, string correlationId, bool enableDiscoverAccountOnReadAccountById) => string.Empty;

        public static string GetLastOneAuthError() => NotAvailable;

        public static void Shutdown()
        {
        }
    }
}
