/*
 * Returns true only for UpdateChannel.Beta; every other value, undefined ones included, gives
 * false.
 */
namespace QuareFen.Configuration.Installer
{
    public static class UpdateChannelExtensions
    {
        public static bool IsBetaChannel(this UpdateChannel updateChannel)
        {
            return updateChannel == UpdateChannel.Beta;
        }
    }
}
