/*
 * Holds the two string flags, "yes" and "no", that mark whether a feature is supported.
 */
namespace MiraLor.AppMode
{
    public static class FeatureSupportConstants
    {
        public const string Supported = "yes";
        public const string NotSupported = "no";
    }
}
