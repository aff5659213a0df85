/*
 * Event name sent when read mode is launched.
 */
namespace MiraLor.Utils.Analytics
{
    public static class ReadModeEvents
    {
        public const string read_mode_launch = "read_mode_launch";
    }
}
