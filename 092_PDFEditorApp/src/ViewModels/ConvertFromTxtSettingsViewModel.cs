/*
 * Backs the settings dialog shown before a text-to-PDF conversion, where the user picks a font, a
 * font size and a text encoding and the dialog closes with a ConvertFromTxtSettingsResult. The
 * constructor sets the defaults before creating the commands: Arial, size "10", and the encoding
 * whose display name matches the system default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using PDFEditorApp.Dialogs.Results;

namespace PDFEditorApp.ViewModels
{
    public class ConvertFromTxtSettingsViewModel : DialogAware
    {
        private const string DefaultFont = "Arial";
        /// <summary>
        /// Kept as a string because FontSize is free text; it is turned into a number only when the
        /// conversion runs.
        /// </summary>
        private const string DefaultFontSize = "10";

        private string fontSize;
        private string fontName;

        private List<System.Text.EncodingInfo> encodings;
        private System.Text.EncodingInfo selectedEncoding;

        public ConvertFromTxtSettingsViewModel()
        {
            // Recent fonts are added first, then all the regular fonts.
            ThemeFontsVM = new ObservableCollection<FontListItemViewModel>();
            foreach (var fontViewModel in RecentFontsViewModel.RecentFonts)
            {
                ThemeFontsVM.Add(fontViewModel as FontListItemViewModel);
            }
            ThemeFontsVM.AddRange(RegularFontsViewModel.RegularFonts);
            FontName = DefaultFont;
            FontSize = DefaultFontSize;

            encodings = new List<System.Text.EncodingInfo>(System.Text.Encoding.GetEncodings());
            // Sorted by display name for the picker.
            encodings.Sort((a, b) => a.DisplayName.CompareTo(b.DisplayName));
            // Matched by name against Encoding.Default; if nothing matches, SelectedEncoding stays
            // null.
            SelectedEncoding = encodings.FirstOrDefault(x => x.DisplayName == System.Text.Encoding.Default.EncodingName);

            CancelCommand = new DelegateCommand(Cancel);
            OkCommand = new DelegateCommand(Ok);
        }

        public List<System.Text.EncodingInfo> EncodingsList
        {
            get
            {
                return encodings;
            }
        }

        public System.Text.EncodingInfo SelectedEncoding
        {
            get
            {
                return selectedEncoding;
            }
            set
            {
                selectedEncoding = value;
                RaisePropertyChanged(nameof(SelectedEncoding));
            }
        }

        public ICommand CancelCommand { get; }

        public ICommand OkCommand { get; }

        public ObservableCollection<FontListItemViewModel> ThemeFontsVM { get; }

        public string FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                RaisePropertyChanged(nameof(FontSize));
            }
        }

        public string FontName
        {
            get { return fontName; }
            set
            {
                fontName = value;
                RaisePropertyChanged(nameof(FontName));
            }
        }

        private void Ok(object obj)
        {
            // Passes the current values as they stand, including a null encoding or a size that
            // has not been checked.
            ConvertFromTxtSettingsResult result = new ConvertFromTxtSettingsResult(FontName, FontSize, SelectedEncoding);
            RaiseRequestClose(result);
        }

        private void Cancel(object obj)
        {
            // Closes with a result built from only the true flag, with none of the chosen
            // settings.
            RaiseRequestClose(new ConvertFromTxtSettingsResult(true));
        }
    }
}
