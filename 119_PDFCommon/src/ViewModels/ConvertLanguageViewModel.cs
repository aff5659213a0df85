/*
 * Represents a selectable language option, whose identity is its Name: equality and hashing ignore
 * the display name, code and selection state.
 */
using Prism.Mvvm;
using System;

namespace PDFCommon.ViewModels
{
    public class ConvertLanguageViewModel : BindableBase, IEquatable<ConvertLanguageViewModel>
    {
        private bool isSelected;

        public ConvertLanguageViewModel(string name, string displayName = null, string languageCode = null)
        {
            Name = name;
            // Without a display name, the raw name is shown.
            DisplayName = displayName ?? name;
            LanguageCode = languageCode;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public string LanguageCode { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Two options with the same Name are equal even if their other fields differ.
        /// </summary>
        public bool Equals(ConvertLanguageViewModel other)
        {
            return other != null &&
                Name == other.Name;
        }

        public override bool Equals(object other)
        {
            return Equals(other as ConvertLanguageViewModel);
        }

        public override int GetHashCode()
        {
            var hashCode = 539060726;
            // Uses only Name, matching Equals; a null Name makes this throw.
            hashCode += Name.GetHashCode();
            return hashCode;
        }
    }
}
