/*
 * Checkable language entry for the translation language list. Equality, hashing and the ==
 * operators use DisplayName alone with an ordinal, case-sensitive test, while CompareTo orders by
 * DisplayName ignoring case.
 */
namespace MiraLor.ViewModels.Translation
{
    using OfficeSuite.Translation;
    using Prism.Mvvm;
    using System;

    public class TranslationLanguageViewModel : BindableBase, IComparable<TranslationLanguageViewModel>
    {
        private bool isChecked;
        private Language language;

        public TranslationLanguageViewModel(string twoLetterISOLanguageName, string displayName, bool isChecked)
        {
            TwoLetterISOLanguageName = twoLetterISOLanguageName;
            IsChecked = isChecked;
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        public bool IsChecked
        {
            get => this.isChecked;
            set => this.SetProperty(ref this.isChecked, value);
        }

        public string TwoLetterISOLanguageName { get; }

        public Language ToLanguage()
        {
            // Built on the first call and cached; both inputs are read-only, so the cached
            // Language stays valid.
            if (this.language == null)
            {
                this.language = new Language(TwoLetterISOLanguageName, DisplayName);
            }

            return this.language;
        }

        public override bool Equals(object other) => this.Equals(other as TranslationLanguageViewModel);

        public bool Equals(TranslationLanguageViewModel other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Entries with different codes but the same display name are equal.
            return string.Equals(DisplayName, other.DisplayName);
        }

        public override int GetHashCode()
        {
            if (DisplayName == null)
            {
                return 0;
            }

            return DisplayName.GetHashCode();
        }

        /// <summary>
        /// object.Equals handles null on either side before calling the overridden Equals.
        /// </summary>
        public static bool operator ==(TranslationLanguageViewModel left, TranslationLanguageViewModel right) => object.Equals(left, right);

        public static bool operator !=(TranslationLanguageViewModel left, TranslationLanguageViewModel right) => !object.Equals(left, right);

        public int CompareTo(TranslationLanguageViewModel other)
        {
            // Null sorts before any entry; "english" and "English" compare as 0 yet are not Equal.
            if (other == null)
            {
                return 1;
            }

            return string.Compare(this.DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
