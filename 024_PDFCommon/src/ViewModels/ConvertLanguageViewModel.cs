/*
 * Selectable language item for a bindable list. DisplayName falls back to Name, and equality uses
 * Name only, so two items with the same name but different display text, code or selection compare
 * equal.
 */
using System;
using MiraLor.Utils.FilesConversion.Models.Batch;
using Prism.Mvvm;

namespace PDFCommon.ViewModels
{
    public class ConvertLanguageViewModel : BindableBase, IEquatable<ConvertLanguageViewModel>
    {
        private bool isSelected;

        public ConvertLanguageViewModel(string name, string displayName = null, string languageCode = null)
        {
            this.Name = name;
            this.DisplayName = displayName ?? name;
            this.LanguageCode = languageCode;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public string LanguageCode { get; }

        public bool IsSelected
        {
            get => this.isSelected;
            set => this.SetProperty(ref this.isSelected, value);
        }
        /// <summary>
        /// GetHashCode also uses only Name, which keeps it consistent with Equals; it needs Name to
        /// be non-null.
        /// </summary>
        public bool Equals(ConvertLanguageViewModel other) => other is not null && this.Name == other.Name;
        public override bool Equals(object other) => this.Equals(other as ConvertLanguageViewModel);
        public override int GetHashCode() => 539060726 + this.Name.GetHashCode();
    }
}
