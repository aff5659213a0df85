/*
 * A font dialog that edits the text editor view model's font settings. On load it copies the view
 * model's font, size, colour and style flags into the controls, then hooks every control to
 * SelectionChanged, which rebuilds the preview text box from the current control state. Nothing
 * reaches the view model until OK, which passes the same values to SetFontSettings in one call and
 * then closes.
 */
using QuareFen.Wpf.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TextEditing;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for FontSettingsDialog.xaml
    /// </summary>
    public partial class FontSettingsDialog : QuareFen.Wpf.Dialogs.DialogWindow2
    {
        private TextEditorViewModel ViewModel { get; }

        public FontSettingsDialog(TextEditorViewModel vm)
        {
            this.InitializeComponent();
            this.ViewModel = vm;
        }

        /// <summary>
        /// Rebuilds the whole preview on each call, so it doesn't need to know which control
        /// changed, and one shared handler serves the combo boxes, colour picker and toggle
        /// buttons.
        /// </summary>
        private void SelectionChanged(object sender, EventArgs e)
        {
            // Decorations are cleared first and re-added below; without this, each call would
            // stack another underline or strikethrough.
            txtBoxPreview.TextDecorations.Clear();
            var fontFamilyName = (string)this.cbFont.SelectedFontName;
            if (fontFamilyName != null)
            {
                txtBoxPreview.FontFamily = new FontFamily(fontFamilyName);
            }
            txtBoxPreview.Foreground = new SolidColorBrush(this.cpFontColor.SelectedColor);
            txtBoxPreview.FontWeight = (btnBold.IsChecked ?? false) ? FontWeights.Bold : FontWeights.Normal;
            txtBoxPreview.FontStyle = (btnItalic.IsChecked ?? false) ? FontStyles.Italic : FontStyles.Normal;
            // A size chosen from the list is an int item; a typed size that matches no item is
            // read from Value instead.
            txtBoxPreview.FontSize = (this.cbFontSize.SelectedItem is int ? (int)this.cbFontSize.SelectedItem : (int)this.cbFontSize.Value);
            if (btnUnderline.IsChecked ?? false)
            {
                txtBoxPreview.TextDecorations.Add(TextDecorations.Underline);
            }
            if (btnStrikethrough.IsChecked ?? false)
            {
                txtBoxPreview.TextDecorations.Add(TextDecorations.Strikethrough);
            }
            var isSuperscript = btnSuperscript.IsChecked ?? false;
            var isSubscript = btnSubscript.IsChecked ?? false;
            // Super- and subscript are imitated by shrinking the preview to 70% around its
            // horizontal centre: at the top edge for superscript (origin 0.5, 0.0) and at the
            // bottom edge for subscript (0.5, 1.0). Plain text scales by 1, where the origin has
            // no effect.
            var scale = (isSuperscript || isSubscript) ? 0.7 : 1.0;
            var scaleX = (isSuperscript || isSubscript) ? 0.5 : 1.0;
            var scaleY = isSuperscript ? 0.0 : 1.0;
            txtBoxPreview.RenderTransformOrigin = new System.Windows.Point(scaleX, scaleY);
            txtBoxPreview.RenderTransform = new ScaleTransform(scale, scale);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.cbFont.SelectedFontName = this.ViewModel.FontName;
            // The current size is merged into the preset list so that it can be selected even when
            // it isn't a preset, and Distinct drops it when it already is one; for example,
            // presets 12 and 14 with size 13 give 12, 13, 14.
            this.cbFontSize.ItemsSource = TextEditorViewModel.FontSizes.Concat(new[] { (int)this.ViewModel.FontSize }).Distinct().OrderBy(fs => fs);
            this.cbFontSize.SelectedValue = (int)this.ViewModel.FontSize;
            this.cbFontSize.Value = (int)this.ViewModel.FontSize;
            this.cpFontColor.MainPaletteItemsSource = this.ViewModel.ThemeColorsViewModel.HeaderPaletteColors;
            this.cpFontColor.ThemePaletteItemsSource = this.ViewModel.ThemeColorsViewModel.MainPaletteColors;
            this.cpFontColor.StandardPaletteItemsSource = this.ViewModel.ThemeColorsViewModel.StandardPaletteItems;
            this.cpFontColor.SelectedItem = this.ViewModel.FontColor;
            this.btnBold.IsChecked = this.ViewModel.IsBold;
            this.btnItalic.IsChecked = this.ViewModel.IsItalic;
            this.btnUnderline.IsChecked = this.ViewModel.IsUnderline;
            this.btnStrikethrough.IsChecked = this.ViewModel.IsStrikethrough;
            this.btnSubscript.IsChecked = this.ViewModel.IsSubscript;
            this.btnSuperscript.IsChecked = this.ViewModel.IsSuperscript;
            
            // Handlers are attached only after the controls hold the view model's values, so
            // filling them fires no preview updates; the final call draws the first preview.
            cbFont.Command = new MiraLor.DelegateCommand(arg => this.SelectionChanged(this, EventArgs.Empty));
            this.cpFontColor.SelectedColorChanged += new EventHandler(this.SelectionChanged);
            this.cbFontSize.SelectionChanged += new SelectionChangedEventHandler(this.SelectionChanged);

            foreach (var b in new[] { this.btnBold, this.btnItalic, this.btnUnderline, this.btnStrikethrough, this.btnSubscript, this.btnSuperscript })
            {
                b.Checked += new RoutedEventHandler(this.SelectionChanged);
                b.Unchecked += new RoutedEventHandler(this.SelectionChanged);
            }
            // can't have both super- and subscript
            this.btnSuperscript.Checked += new RoutedEventHandler((s, ev) => this.btnSubscript.IsChecked = false);
            // Clearing the other button raises its Unchecked event, which redraws the preview
            // again after the earlier redraw done while both flags were set.
            this.btnSubscript.Checked += new RoutedEventHandler((s, ev) => this.btnSuperscript.IsChecked = false);
            this.SelectionChanged(this, EventArgs.Empty);
        }

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            // The size is read by the same rule as in the preview, so the applied size matches the
            // one shown.
            this.ViewModel.SetFontSettings((string)this.cbFont.SelectedFontName, (this.cbFontSize.SelectedItem is int ? (int)this.cbFontSize.SelectedItem : (int)this.cbFontSize.Value), (ColorItem)this.cpFontColor.SelectedItem, this.btnBold.IsChecked ?? false, this.btnItalic.IsChecked ?? false, this.btnUnderline.IsChecked ?? false, this.btnStrikethrough.IsChecked ?? false, this.btnSubscript.IsChecked ?? false, this.btnSuperscript.IsChecked ?? false);
            this.Close();
        }
    }
}
