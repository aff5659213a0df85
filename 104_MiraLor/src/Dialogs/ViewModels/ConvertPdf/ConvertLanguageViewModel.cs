/*
 * Represents one selectable language for PDF conversion, with a name, a display name that falls
 * back to the name, two optional codes and a bindable IsSelected flag. Equality uses Name only, so
 * instances that differ in display name or codes still count as the same language in collections
 * and lookups.
 */
using Prism.Mvvm;
using System;

namespace MiraLor.Dialogs.ViewModels.ConvertPdf
{
    public class ConvertLanguageViewModel : BindableBase, IEquatable<ConvertLanguageViewModel>
    {
        private bool isSelected;

        public ConvertLanguageViewModel(string name, string displayName = null, string languageCode = null, string convertApiLanguageCode = null)
        {
            Name = name;
            DisplayName = displayName ?? name;
            LanguageCode = languageCode;
            ConvertApiLanguageCode = convertApiLanguageCode;
        }

        public string Name { get; }
        public string DisplayName { get; }
        public string LanguageCode { get; }
        public string ConvertApiLanguageCode { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        public bool Equals(ConvertLanguageViewModel other)
        {
            return other != null && Name == other.Name; // DisplayName is ignored since we only care if it's the same language
        }

        public override bool Equals(object other)
        {
            return Equals(other as ConvertLanguageViewModel);
        }

        public override int GetHashCode()
        {
            // The hash matches Equals by using only Name; a null Name contributes 0, leaving the
            // constant alone.
            return 539060726 + (Name?.GetHashCode() ?? 0); // DisplayName is ignored since we only care if it's the same language
        }
    }
}
