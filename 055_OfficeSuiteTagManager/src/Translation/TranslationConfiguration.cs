/*
 * Carries one flag saying whether translation is on.
 */
namespace OfficeSuite.TagManager.Translation
{
    public class TranslationConfiguration
    {
        public TranslationConfiguration(bool isTranslationEnabled)
        {
            this.IsTranslationEnabled = isTranslationEnabled;
        }

        /// <summary>
        /// Each access returns a fresh instance with translation turned off.
        /// </summary>
        public static TranslationConfiguration Default => new TranslationConfiguration(false);

        public bool IsTranslationEnabled { get; private set; }
    }
}
