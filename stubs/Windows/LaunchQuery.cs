// Stand-in for the Windows Runtime's launcher query types (Windows.System): what a URI launch query asks and answers.
namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri = 0,
        UriForResults = 1,
    }

    public enum LaunchQuerySupportStatus
    {
        Available = 0,
        AppNotInstalled = 1,
        AppUnavailable = 2,
        NotSupported = 3,
        Unknown = 4,
    }
}
