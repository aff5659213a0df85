/*
 * Edits a fill color and a font color side by side, each through a FillPageViewModel bound to its
 * own part of the window. The two-color constructor wraps each color in a solid-pattern Format. OK
 * copies each non-null Result pattern back into its Format and sets the matching modified flag.
 * Callers then read those flags together with FillColor and FontColor.
 */
using System.Windows;
using System.Windows.Media;
using ExcelLibInterop;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.ViewModels.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for FontColorAndFillFormat.xaml
    /// </summary>
    public partial class FontColorAndFillFormat : DialogWindow2
    {
        private Format _dataFill;
        private Format _dataFont;

        /// <summary>
        /// An unset ForeColor is reported as transparent.
        /// </summary>
        internal Color FillColor =>
            _dataFill.Pattern.ForeColor ?? Colors.Transparent;

        internal Color FontColor =>
            _dataFont.Pattern.ForeColor ?? Colors.Transparent;      

        internal bool IsFillModified { get; private set; }
        internal bool IsFontModified { get; private set; }

        public FontColorAndFillFormat()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both formats start as solid patterns, so each page view model opens on the given color.
        /// </summary>
        public FontColorAndFillFormat(Color fill, Color font)
        {
            InitializeComponent();

            _dataFill = new Format
            {
                Pattern = new Pattern
                {
                    ForeColor = fill,
                    Type = EPatternType.xlPatternSolid
                }
            };

            _dataFont = new Format
            {
                Pattern = new Pattern
                {
                    ForeColor = font,
                    Type = EPatternType.xlPatternSolid
                }
            };

            this.FillFormatDialog.DataContext = new FillPageViewModel(_dataFill, false);
            FontColorFormatDialog.DataContext = new FillPageViewModel(_dataFont, false);
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // A null Result counts as unchanged, and the matching flag stays false.
            if ((this.FillFormatDialog.DataContext as FillPageViewModel)?.Result is { } newFill)
            {
                _dataFill.Pattern = newFill;
                IsFillModified = true;
            }
            
            if ((FontColorFormatDialog.DataContext as FillPageViewModel)?.Result is { } newFont)
            {
                _dataFont.Pattern = newFont;
                IsFontModified = true;
            }
            
            // Cancel closes with false and leaves both flags unchanged.
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
