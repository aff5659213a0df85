/*
 * String constants that name feature-result statuses, including an expired case and a
 * too-many-devices case.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public static class FeaturesResultStatuses
    {
        public const string Yes = "yes";
        public const string No = "no";
        public const string Expired = "expired";
        public const string TooManyDevices = "tooManyDevices";
    }
}
