/*
 * Shows a dialog where the user picks a numbering scheme, a starting number, a bullet size and a
 * bullet colour, and previews them live. The constructor fills the controls from the caller's
 * values. Only then does it attach its handlers, so the setup itself does not trigger them. The
 * handlers rebuild the preview list through the caller's getBullets callback, redraw the preview
 * label and enable or disable controls for the current selection. The caller reads the public
 * properties back after OK.
 */
using DocumentLibrary;
using QuareFen.Wpf.Controls;
using OfficeSuite.Localization.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TextEditing;
using Color = System.Windows.Media.Color;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for SetStartNumberDialog.xaml
    /// </summary>
    public partial class SetStartNumberDialog
    {
        public SetStartNumberDialog(int startNumber, int maxNumber, bool rtl,
            BaseBulletInfo<NumberingScheme> selectedBullet, float? sizeOfText,
            IEnumerable<ColorItem> mainPalette, IEnumerable<ColorItem> headerPalette, IEnumerable<ColorItem> standardPalette, ColorItem bulletColor, Color automaticColor,
            Func<ColorItem, int, IEnumerable<BaseBulletInfo<NumberingScheme>>> getBullets)
        {
            InitializeComponent();

            StartNumber = startNumber;
            StartNumberNumeric.Maximum = maxNumber;

            // This handler is attached before the selection is set, so setting the initial item
            // already runs UpdateControls.
            PreviewList.SelectionChanged += PreviewList_SelectionChanged;
            PreviewList.SelectedItem = selectedBullet;

            // The size is rounded to a whole number, for example 10.6 becomes 11. A null size
            // leaves the box empty.
            SizeOfTextNumeric.Value = sizeOfText is null ? null : (decimal)Math.Round(sizeOfText.Value);

            ColorPicker.ThemePaletteItemsSource = mainPalette;
            ColorPicker.MainPaletteItemsSource = headerPalette;
            ColorPicker.StandardPaletteItemsSource = standardPalette;
            ColorPicker.SelectedItem = bulletColor;


            ColorPicker.AutomaticColor = automaticColor;

            // These handlers are attached only after every control has its initial value, so setup
            // causes no repeated preview rebuilds.
            ColorPicker.SelectedColorChanged += ColorPicker_SelectedColorChanged;
            StartNumberNumeric.ValueChanged += StartNumberNumeric_ValueChanged;
            StartNumberNumeric.PreviewKeyUp += StartNumberNumeric_PreviewKeyUp;
            PreviewList.SelectionChanged += PreviewListSelectionChanged;

            Init();
            UpdateControls();

            void Init()
            {
                UpdatePreviewList(); UpdatePreviewLabel();
            }

            void StartNumberNumeric_ValueChanged(object sender, RoutedEventArgs e) => Init();
            // Key-up refreshes the preview as the user types, before the control commits Value.
            void StartNumberNumeric_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e) => Init();
            void PreviewListSelectionChanged(object sender, SelectionChangedEventArgs e) => UpdatePreviewLabel();
            void PreviewList_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateControls();
            void ColorPicker_SelectedColorChanged(object sender, EventArgs e) => UpdatePreviewList();


            // Reads the typed text rather than Value, allowing thousands separators in invariant
            // culture, so "1,000" parses as 1000.
            bool IsValidNumber(out int number)
                => int.TryParse(StartNumberNumeric.ValueText.ToString(), NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number);

            void UpdatePreviewList()
            {
                // The start number is capped at maxNumber: with a max of 10, typing 25 previews
                // 10. Text that cannot be parsed falls back to the committed StartNumber.
                PreviewList.ItemsSource = getBullets(
                    TextEditorViewModel.GetPreviewBulletColor(Color),
                    IsValidNumber(out var startNumber) ? Math.Min(maxNumber, startNumber) : StartNumber);
            }

            void UpdatePreviewLabel()
            {

                // Text that cannot be parsed leaves the previous label in place. With no scheme,
                // or NONE, only the label prefix is shown.
                Preview.Content = !IsValidNumber(out var startNumber)
                    ? Preview.Content
                    : OfficeStrings.PreviewLabel + " " + (Scheme == null || Scheme == NumberingScheme.NONE ? string.Empty : CommonDotNetBE.generateNumberingText(Scheme.Value, Math.Min(maxNumber, startNumber), rtl)); ;
            }

            void UpdateControls()
            {
                var noneSelectedItem = PreviewList.SelectedItem is null;
                var notNoneItemSelected = PreviewList.SelectedItem is BaseBulletInfo<NumberingScheme> b && b.ItemID != NumberingScheme.NONE;

                // Size and colour stay editable when nothing is selected. The start number and the
                // preview need a real scheme.
                SizeAndColorGrid.IsEnabled = noneSelectedItem || notNoneItemSelected;
                StartNumberNumeric.IsEnabled = notNoneItemSelected;
                Preview.IsEnabled = notNoneItemSelected;
            }
        }

        public int StartNumber
        {
            // An empty box reads as 1, and the decimal value is truncated to an int.
            get => (int)(StartNumberNumeric.Value ?? 1);
            set => StartNumberNumeric.Value = value;
        }

        public NumberingScheme? Scheme => (PreviewList.SelectedItem as BaseBulletInfo<NumberingScheme>)?.ItemID;
        public ColorItem Color => ColorPicker.SelectedItem as ColorItem;
        /// <summary>
        /// This is false when no colour item is selected, because the null lifted colour never
        /// equals the automatic colour.
        /// </summary>
        public bool IsAutoColor => Color?.Color == ColorPicker.AutomaticColor;

        public decimal? Size => SizeOfTextNumeric.Value is decimal s ? s : null as decimal?;

        private ColorPickerMoreColors ColorPicker => BulletColorPicker.ColorPicker;
        private NumericUpDownCrtl SizeOfTextNumeric => BulletSizePicker.SizeOfTextNumeric;
        private NumericUpDownCrtl StartNumberNumeric => BulletStartPicker.StartNumberNumeric;
        private Label Preview => BulletStartPicker.Preview;

        /// <summary>
        /// The dialog result is set only here, on OK.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
