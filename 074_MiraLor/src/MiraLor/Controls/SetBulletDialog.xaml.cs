/*
 * A modal WPF dialog for choosing a bullet scheme, its color and size, or a custom symbol or
 * picture in its place. The constructor fills the pickers from caller-supplied palettes and
 * current values, then wires the handlers. Every time the preview list is rebuilt, it comes from
 * the caller's getBullets callback, which receives the preview color, Symbol, Font and whether
 * PictureSelection is Same. Symbol, Font and PictureSelection are state shared by the color,
 * symbol and reset handlers. Callers read the public properties once the dialog closes with
 * DialogResult true.
 */
using DocumentLibrary;
using QuareFen.Wpf.Controls;
using MiraLor.Controls.SideBars;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using TextEditing;
using Color = System.Windows.Media.Color;
using MiraLor.Controls.SideBars.ThemesSideBar;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for SetBulletDialog.xaml
    /// </summary>
    public partial class SetBulletDialog
    {
        /// <summary>
        /// Null when nothing is selected or the selected item is not a
        /// BaseBulletInfo&lt;PredefinedBulletScheme&gt;.
        /// </summary>
        public PredefinedBulletScheme? Scheme => (PreviewList.SelectedItem as BaseBulletInfo<PredefinedBulletScheme>)?.ItemID;

        public ColorItem Color => ColorPicker.SelectedItem as ColorItem;

        /// <summary>
        /// False when no color item is selected, because a null color never equals the automatic
        /// color.
        /// </summary>
        public bool IsAutoColor => Color?.Color == ColorPicker.AutomaticColor;

        public decimal? Size => SizeOfTextNumeric.Value != null ? (decimal?)SizeOfTextNumeric.Value : null;

        private ColorPickerMoreColors ColorPicker => BulletColorPicker.ColorPicker;

        private NumericUpDownCrtl SizeOfTextNumeric => BulletSizePicker.SizeOfTextNumeric;

        public int? Symbol { get; private set; }
        public string Font { get; private set; }

        private BulletMultipleSelection PictureSelection { get; set; }

        /// <summary>
        /// Set only by the picture button, and only when its path and MIME type are both non-empty
        /// does the dialog close with DialogResult true.
        /// </summary>
        public string PicturePath { get; set; }

        public string PictureMime { get; set; }

        public SetBulletDialog(BaseBulletInfo<PredefinedBulletScheme> selectedBullet, float? sizeOfText, IEnumerable<ColorItem> mainPalette, IEnumerable<ColorItem> headerPalette, IEnumerable<ColorItem> standardPalette, ColorItem bulletColor, Color automaticColor, bool hasAnyPictureBullet, bool hasSamePictureBullet, int? bulletSymbol, string font, Func<ColorItem, int?, string, bool, IEnumerable<BaseBulletInfo<PredefinedBulletScheme>>> getBullets)
        {
            InitializeComponent();

            Symbol = bulletSymbol;
            Font = font;

            PreviewList.SelectedItem = selectedBullet;
            PreviewList.SelectionChanged += (_, _) => UpdateTabsStatus();

            // Math.Round uses banker's rounding here, so 10.5 shows as 10 and 11.5 shows as 12.
            SizeOfTextNumeric.Value = sizeOfText != null ? (decimal?)Math.Round(sizeOfText.Value) : null;

            ColorPicker.ThemePaletteItemsSource = mainPalette;
            ColorPicker.MainPaletteItemsSource = headerPalette;
            ColorPicker.StandardPaletteItemsSource = standardPalette;
            ColorPicker.SelectedItem = bulletColor;

            ColorPicker.AutomaticColor = automaticColor;

            // PictureSelection is read when the event fires, so the later assignment and the
            // symbol and reset handlers change what this handler passes.
            ColorPicker.SelectedColorChanged += (_, _)
                                                => PreviewList.ItemsSource = getBullets(TextEditorViewModel.GetPreviewBulletColor(Color), Symbol,
                                                    Font, PictureSelection == BulletMultipleSelection.Same);

            // Same wins over Any, so a selection with both flags true counts as Same.
            PictureSelection = hasSamePictureBullet
                ? BulletMultipleSelection.Same
                : hasAnyPictureBullet
                    ? BulletMultipleSelection.Any
                    : BulletMultipleSelection.None;

            // This runs after PictureSelection is assigned, because the flag passed to getBullets
            // depends on it.
            PreviewList.ItemsSource = getBullets(TextEditorViewModel.GetPreviewBulletColor(Color), Symbol, Font,
                PictureSelection == BulletMultipleSelection.Same);
            UpdateTabsStatus();

            BulletChangeTo.BtnSymbol.Click += (_, _) =>
            {
                // Arial is used as the starting font when no bullet font was supplied.
                var viewModel = new InsertSymbolViewModel
                {
                    SelectedFont = Font != null
                        ? new FontListItemViewModel(Font, FontListItemViewModel.EFontListItemType.RegularFont, FontScriptType.Latin, FontListItemViewModel.EFontListItemCollection.RegularFonts)
                        : new FontListItemViewModel("Arial", FontListItemViewModel.EFontListItemType.RegularFont, FontScriptType.Latin, FontListItemViewModel.EFontListItemCollection.RegularFonts)
                };

                var dlg = new InsertSymbolDialog(false) { DataContext = viewModel };

                // The current symbol is preselected in both the main and recent symbol lists.
                if (Symbol.HasValue)
                {
                    viewModel.SelectedSymbol = Symbol.Value;
                    viewModel.SelectedRecentSymbol = Symbol.Value;
                }

                dlg.SymbolControl.InsertCharacter += (sender, symbol, fontListItem) =>
                {
                    // A chosen symbol replaces any picture bullet, so the color picker and reset
                    // button become usable again. The preview is rebuilt with the new symbol and
                    // font, and the custom entry is selected.
                    Symbol = symbol;
                    Font = fontListItem.FontName;

                    PictureSelection = BulletMultipleSelection.None;
                    BtnReset.IsEnabled = true;
                    ColorPicker.IsEnabled = true;

                    dlg.Close();

                    PreviewList.ItemsSource = getBullets(TextEditorViewModel.GetPreviewBulletColor(Color), Symbol, Font,
                        PictureSelection == BulletMultipleSelection.Same);
                    PreviewList.SelectedItem = new BaseBulletInfo<PredefinedBulletScheme>(PredefinedBulletScheme.custom);
                };

                dlg.ShowDialog();
            };
            BulletChangeTo.BtnPicture.Click += (_, _) =>
            {
                // Item1 is the picture path and Item2 its MIME type. If either is empty, the
                // dialog stays open.
                var pictureInfo = UIUtils.InsertPicture();
                PicturePath = pictureInfo.Item1;
                PictureMime = pictureInfo.Item2;

                if (!string.IsNullOrEmpty(PicturePath) && !string.IsNullOrEmpty(PictureMime))
                {
                    DialogResult = true;
                    Close();
                }
            };

            BtnReset.Click += (_, _) =>
            {
                // Clearing the symbol and font makes getBullets return the default schemes.
                // Checkmark is then selected, and the button disables itself until another symbol
                // is chosen.
                Symbol = null;
                Font = null;

                PictureSelection = BulletMultipleSelection.None;

                PreviewList.ItemsSource = getBullets(TextEditorViewModel.GetPreviewBulletColor(Color), null, null,
                    PictureSelection == BulletMultipleSelection.Same);
                PreviewList.SelectedItem = new BaseBulletInfo<PredefinedBulletScheme>(PredefinedBulletScheme.checkmark);
                BtnReset.IsEnabled = false;
            };
        }

        /// <summary>Handles the Click event of the ButtonOK control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window shown with ShowDialog also closes it.
            DialogResult = true;
        }

        private void UpdateTabsStatus()
        {
            // With no selection, or the no_bullet scheme selected, the size and color controls are
            // disabled.
            var isNoBullet = PreviewList.SelectedItem == null || ((BaseBulletInfo<PredefinedBulletScheme>)PreviewList.SelectedItem).ItemID == PredefinedBulletScheme.no_bullet;
            // Color can be edited only for the custom entry or when no picture bullets are
            // involved. For example, PictureSelection Any with a non-custom scheme selected leaves
            // the picker disabled.
            var isCustom = PreviewList.SelectedItem != null &&
                           (((BaseBulletInfo<PredefinedBulletScheme>)PreviewList.SelectedItem).ItemID == PredefinedBulletScheme.custom ||
                            PictureSelection == BulletMultipleSelection.None);

            SizeAndColorGrid.IsEnabled = !isNoBullet;
            ColorPicker.IsEnabled = isCustom;
        }

        /// <summary>
        /// None means neither picture flag was passed, Any means only hasAnyPictureBullet was true,
        /// and Same means hasSamePictureBullet was true.
        /// </summary>
        private enum BulletMultipleSelection
        {
            None,
            Any,
            Same
        }
    }
}
