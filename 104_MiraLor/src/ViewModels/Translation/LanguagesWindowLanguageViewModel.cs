/*
 * Language entry for a languages window, adding a settable IsDefault flag to the base translation
 * language model.
 */
namespace MiraLor.ViewModels.Translation
{
    public class LanguagesWindowLanguageViewModel : TranslationLanguageViewModel
    {
        public LanguagesWindowLanguageViewModel(string twoLetterISOLanguageName, string displayName, bool isChecked) : base(twoLetterISOLanguageName, displayName, isChecked)
        {
        }
        public bool IsDefault { get; set; }
    }
}
