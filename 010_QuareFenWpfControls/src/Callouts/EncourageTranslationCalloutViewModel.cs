/*
 * Adds language-related state to a simple callout view model: a language id, a flag to never show
 * for that language, and whether that flag is offered. Each setter uses SetProperty, which
 * notifies only when the value actually changes.
 */
namespace QuareFen.Wpf.Controls.Callouts
{
    internal class EncourageTranslationCalloutViewModel : SimpleCalloutViewModel
    {
        private bool neverShowForThisLanguage;

        private bool neverShowForThisLangaugeAvailable;

        private int languageId;

        public EncourageTranslationCalloutViewModel(string id)
            : base(id)
        {
        }

        public bool NeverShowForThisLanguage
        {
            get => neverShowForThisLanguage;
            set => SetProperty(ref neverShowForThisLanguage, value);
        }

        public bool NeverShowForThisLanguageAvailable
        {
            get => neverShowForThisLangaugeAvailable;
            set => SetProperty(ref neverShowForThisLangaugeAvailable, value);
        }

        public int LanguageId
        {
            get => languageId;
            set => SetProperty(ref languageId, value);
        }
    }
}
