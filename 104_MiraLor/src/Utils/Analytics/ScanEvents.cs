/*
 * Event names for starting and launching a scan.
 */
namespace MiraLor.Utils.Analytics
{
    public static class ScanEvents
    {
        public const string scan_begin = "scan_begin";
        public const string scan_launch = "scan_launch";
    }
}
