/*
 * Holds shared values; AutoDetectLanguage is null and serves as the default source language code.
 */
namespace OfficeSuite.Translation
{
    public static class Constants
    {
        public const string AutoDetectLanguage = null;
    }
}
