/*
 * Parameter keys for the application and document theme events.
 */
namespace MiraLor.Utils.Analytics
{
    internal static class ThemeEventParameters
    {
        /// <summary>
        /// nameof makes the value equal the identifier, so renaming the constant also changes the
        /// key that is sent.
        /// </summary>
        public const string theme = nameof(theme);
        public const string theme_user_preference = "theme_user_preferance";
        public const string trigger = nameof(trigger);

        // Document Theme event parameters
        public const string theme_document = nameof(theme_document);
        public const string theme_application = nameof(theme_application);
    }
}
