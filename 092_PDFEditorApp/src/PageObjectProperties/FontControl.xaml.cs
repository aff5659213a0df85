/*
 * Mirrors the formatting of a TextBlockEditor's selection into dependency properties for the font
 * panel, and sends the user's font choices back to that editor. Assigning Editor moves the event
 * subscriptions to the new editor. The editor's SelectionFormatted notifications then refresh the
 * display properties. The size commands step through FontSizesViewModel.FontSizes, and the family
 * combo box applies a typeface through FormatSelection. The private IsTypefaceUpdatingEnabled flag
 * links the combo handlers: a selection made with keyboard focus arms it, a dropdown close applies
 * it, and Escape or an editor Typeface change disarms it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Fluent;
using MiraLor;
using OfficeSuite.Localization;
using PDF.Controls.Editing;
using PDFCommon;

namespace PDFEditorApp.PageObjectProperties
{
    public partial class FontControl : UserControl
    {
        /// <summary>
        /// When true, applying a value does not move keyboard focus back to the editor. Every
        /// UpdateSource and UpdateTypeface call here passes this setting along.
        /// </summary>
        public bool IsContextMenuContext
        {
            get; set;
        }

        #region Initialization
        public FontControl()
        {
            InitializeComponent();
            // The control starts disabled and stays so until an editable editor is assigned.
            // OnEditorChanged and OnEditorPropertyChanged recompute this state.
            IsEnabled = false;
        }
        #endregion Initialization

        #region Dependency properties

        public double HorizontalTextScaling
        {
            get => (double)GetValue(HorizontalTextScalingProperty);
            set => SetValue(HorizontalTextScalingProperty, value);
        }

        /// <summary>
        /// The change callback OnEditorChanged is what wires this control to an editor. Without it,
        /// SelectionFormatted would never update the display properties.
        /// </summary>
        public static readonly DependencyProperty EditorProperty =
            DependencyProperty.Register("Editor", typeof(TextBlockEditor), typeof(FontControl), new FrameworkPropertyMetadata(OnEditorChanged));

        /// <summary>
        /// The metadata defaults here and below (black, size 10.0, line height 1.2, scaling 100.0,
        /// margins and spacing 0.0) show until the editor reports its own values. FontFamilyName
        /// defaults to null.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty =
           DependencyProperty.Register("TextColor", typeof(Color), typeof(FontControl), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FontFamilyNameProperty =
            DependencyProperty.Register("FontFamilyName", typeof(string), typeof(FontControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(FontStyle), typeof(FontControl), new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextWeightProperty =
            DependencyProperty.Register("TextWeight", typeof(FontWeight), typeof(FontControl), new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextStretchProperty =
            DependencyProperty.Register("TextStretch", typeof(FontStretch), typeof(FontControl), new FrameworkPropertyMetadata(FontStretches.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextSizeProperty =
            DependencyProperty.Register("TextSize", typeof(double), typeof(FontControl), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextAlignProperty =
            DependencyProperty.Register("TextAlign", typeof(PDF.TextAlign), typeof(FontControl), new FrameworkPropertyMetadata(PDF.TextAlign.Left, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LineHeightProperty =
            DependencyProperty.Register("LineHeight", typeof(double), typeof(FontControl), new FrameworkPropertyMetadata(1.2, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BottomMarginProperty =
            DependencyProperty.Register("BottomMargin", typeof(double), typeof(FontControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CharSpacingProperty =
            DependencyProperty.Register("CharSpacing", typeof(double), typeof(FontControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HorizontalTextScalingProperty =
            DependencyProperty.Register("HorizontalTextScaling", typeof(double), typeof(FontControl), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double CharSpacing
        {
            get => (double)GetValue(CharSpacingProperty);
            set => SetValue(CharSpacingProperty, value);
        }

        public double BottomMargin
        {
            get => (double)GetValue(BottomMarginProperty);
            set => SetValue(BottomMarginProperty, value);
        }

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }

        public PDF.TextAlign TextAlign
        {
            get => (PDF.TextAlign)GetValue(TextAlignProperty);
            set => SetValue(TextAlignProperty, value);
        }

        public double TextSize
        {
            get => (double)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        public FontStretch TextStretch
        {
            get => (FontStretch)GetValue(TextStretchProperty);
            set => SetValue(TextStretchProperty, value);
        }

        public FontWeight TextWeight
        {
            get => (FontWeight)GetValue(TextWeightProperty);
            set => SetValue(TextWeightProperty, value);
        }

        public FontStyle TextStyle
        {
            get => (FontStyle)GetValue(TextStyleProperty);
            set => SetValue(TextStyleProperty, value);
        }

        public string FontFamilyName
        {
            get => (string)GetValue(FontFamilyNameProperty);
            set => SetValue(FontFamilyNameProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// Detaching from the old editor before attaching to the new one means a replaced editor
        /// can no longer push values into this control.
        /// </summary>
        private static void OnEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FontControl control = (FontControl)d;
            TextBlockEditor editor;

            editor = e.OldValue as TextBlockEditor;
            if (editor != null)
            {
                editor.PropertyChanged -= control.OnEditorPropertyChanged;
                editor.SelectionFormatted -= control.OnSelectionFormatted;
            }

            editor = e.NewValue as TextBlockEditor;
            if (editor != null)
            {
                editor.PropertyChanged += control.OnEditorPropertyChanged;
                editor.SelectionFormatted += control.OnSelectionFormatted;

                // Initialize controls with editor's values
                editor.UpdateStyle();
            }

            // A null editor also lands here, so clearing Editor disables the whole panel.
            control.IsEnabled = editor != null && !editor.IsReadOnly;
        }

        /// <summary>
        /// Each reported property name is copied into the dependency property of the same meaning.
        /// Names not listed are ignored.
        /// </summary>
        private void OnSelectionFormatted(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Editor.Color):
                    TextColor = Editor.Color;
                    break;
                case nameof(Editor.TextSize):
                    TextSize = Editor.TextSize;
                    break;
                case nameof(Editor.TextAlign):
                    TextAlign = Editor.TextAlign;
                    break;
                case nameof(Editor.LineHeight):
                    LineHeight = Editor.LineHeight;
                    break;
                case nameof(Editor.BottomMargin):
                    BottomMargin = Editor.BottomMargin;
                    break;
                case nameof(Editor.CharSpacing):
                    CharSpacing = Editor.CharSpacing;
                    break;
                case nameof(Editor.HorizontalTextScaling):
                    HorizontalTextScaling = Editor.HorizontalTextScaling;
                    break;
                case nameof(Editor.FontFamily):
                    // Both names are looked up under en-us in the typeface's name dictionaries.
                    XmlLanguage lang = XmlLanguage.GetLanguage("en-us");
                    string familyName = Editor.Typeface.FontFamily.FamilyNames[lang];
                    
                    // The face name is appended unless the weight is Normal or Bold with Normal
                    // stretch. A Light or Condensed typeface therefore shows as family plus face,
                    // while a Bold one shows the family alone. Style plays no part in this test.
                    if (!(
                        Editor.Typeface.Weight == FontWeights.Normal && Editor.Typeface.Stretch == FontStretches.Normal
                        ||
                        Editor.Typeface.Weight == FontWeights.Bold && Editor.Typeface.Stretch == FontStretches.Normal
                        ))
                    {
                        string faceName = Editor.Typeface.FaceNames[lang];
                        FontFamilyName = familyName + " " + faceName;
                    }
                    else
                    {
                        FontFamilyName = familyName;
                    }

                    // Style, weight and stretch are copied in both branches, so the weight and
                    // style toggles stay in step even when the face name is left out.
                    TextStyle = Editor.Typeface.Style;
                    TextWeight = Editor.Typeface.Weight;
                    TextStretch = Editor.Typeface.Stretch;
                    break;
            }
        }

        /// <summary>
        /// An editor-side Typeface change disarms the flag, so a later dropdown close does not
        /// reapply an older selection. Content or read-only changes re-evaluate the enabled state.
        /// </summary>
        private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Editor.Typeface))
            {
                IsTypefaceUpdatingEnabled = false;
            }
            else if (e.PropertyName == nameof(Editor.EditingContent) || e.PropertyName == nameof(Editor.IsReadOnly))
            {
                IsEnabled = Editor != null && !Editor.IsReadOnly;
            }

        }

        public TextBlockEditor Editor
        {
            get => GetValue(EditorProperty) as TextBlockEditor;
            set => SetValue(EditorProperty, value);
        }
        #endregion Dependency properties

        #region Private methods

        /// <summary>
        /// The flag is set by OnFontFamilySelectionChanged and read by OnFontFamilyDropDownClosed.
        /// Escape and editor Typeface changes clear it.
        /// </summary>
        private bool IsTypefaceUpdatingEnabled { get; set; }

        /// <summary>
        /// Pushes the bound value from element to its source. Any exception goes to
        /// PDFApplication.HandleError, including the case where dp has no binding and the
        /// expression is null.
        /// </summary>
        public static void UpdateSource(FrameworkElement element, DependencyProperty dp, PageElementEditor editor = null, bool isContextMenuContext = false)
        {
            try
            {
                var textExpression = element.GetBindingExpression(dp);
                textExpression.UpdateSource();

                // HasError reflects the binding's validation rules, such as the range rules in
                // this folder. When a value is rejected, focus stays in the field.
                if (textExpression.HasError == false && editor != null && isContextMenuContext == false)
                {
                    editor.Focus();
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }
        #endregion Private methods

        #region Font size

        /// <summary>
        /// Picks the first listed size larger than the current one. If the list held 8, 10 and 12
        /// and the size were 10.5, the result would be 12. A result of 0 means no larger size
        /// exists, and the size is left unchanged.
        /// </summary>
        private void OnFontIncrease(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                double currentSize = Editor.TextSize;
                var nextSize = FontSizesViewModel.FontSizes.FirstOrDefault(f => f > currentSize);
                if (nextSize != 0)
                {
                    Editor.TextSize = nextSize;
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }

        /// <summary>
        /// The command is disabled when there is no editor or it is read-only. Otherwise it is
        /// enabled while the size is below the list's last entry, which assumes an ascending list.
        /// An exception leaves it disabled.
        /// </summary>
        private void CanIncreaseFontSize(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = false;
            if (Editor == null || Editor.IsReadOnly)
            {
                return;
            }

            try
            {
                e.CanExecute = Editor.TextSize < FontSizesViewModel.FontSizes.Last();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Takes the last listed size smaller than the current one. With 8, 10 and 12 and a current
        /// size of 10, the result is 8. A result of 0 leaves the size unchanged.
        /// </summary>
        private void OnFontDecrease(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                double currentSize = Editor.TextSize;
                var previousSize = FontSizesViewModel.FontSizes.LastOrDefault(f => f < currentSize);
                if (previousSize != 0)
                {
                    Editor.TextSize = previousSize;
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }

        /// <summary>
        /// This mirrors CanIncreaseFontSize, comparing against the first entry instead.
        /// </summary>
        private void CanDecreaseFontSize(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = false;
            if (Editor == null || Editor.IsReadOnly)
            {
                return;
            }

            try
            {
                e.CanExecute = Editor.TextSize > FontSizesViewModel.FontSizes.First();
            }
            catch (Exception) { }
        }
        #endregion Font size

        #region Font family
        /// <summary>
        /// Enter commits the combo box's typed Text through its binding.
        /// </summary>
        private void OnComboBoxPreviewKeyUp(object sender, KeyEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            if (e.Key == Key.Enter)
            {
                UpdateSource(comboBox, ComboBox.TextProperty, Editor, IsContextMenuContext);
            }
        }

        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;

            // Selections changed without keyboard focus inside the combo box, such as those coming
            // from refreshed bindings, are ignored, as is a cleared selection.
            if (comboBox.IsKeyboardFocusWithin == false || comboBox.SelectedIndex < 0)
            {
                return;
            }

            // The dropdown state is captured now so the deferred call can tell whether this
            // selection closed it.
            bool open = comboBox.IsDropDownOpen;

            // Deferring through the dispatcher reads IsDropDownOpen again after the current input
            // handling. Only an open-to-closed change passes the editor to UpdateSource, which
            // moves focus there; otherwise focus stays on the combo box.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlockEditor focusEditor = null;

                if (open && !comboBox.IsDropDownOpen)
                {
                    focusEditor = Editor;
                }

                UpdateSource(sender as ComboBox, ComboBox.TextProperty, focusEditor, IsContextMenuContext);

            }));

        }

        private void OnFontFamilySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;

            if (comboBox.IsKeyboardFocusWithin == false || comboBox.SelectedIndex < 0)
            {
                return;
            }

            // Nothing is applied yet. The armed flag lets OnFontFamilyDropDownClosed apply the
            // choice.
            IsTypefaceUpdatingEnabled = true;
        }

        private void OnFontFamilyPreviewKeyUp(object sender, KeyEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            if (e.Key == Key.Enter)
            {
                // Enter applies the selected font whether or not the flag is armed.
                if (comboBox.SelectedItem is FontListItemViewModel fontItem)
                {
                    UpdateTypeface(fontItem, !IsContextMenuContext);
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape disarms the pending change and, outside a context menu, returns focus to
                // the editor.
                IsTypefaceUpdatingEnabled = false;

                if (!IsContextMenuContext)
                {
                    Editor.Focus();
                }
            }

        }

        /// <summary>
        /// The font is added to the recent list before the glyph lookup. If new
        /// Typeface(font.FontName) yields no GlyphTypeface, the selection is left unformatted, but
        /// the recent list and focus still change. On success, the en-us family name plus the
        /// style, weight and stretch go to FormatSelection.
        /// </summary>
        private void UpdateTypeface(FontListItemViewModel font, bool focusEditor)
        {
            try
            {
                RecentFontsViewModel.AddFontToRecent(font);

                if (new Typeface(font.FontName).TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
                {
                    Editor.FormatSelection(
                        new FontFamily(glyphTypeface.FamilyNames[new CultureInfo("en-us")]),
                        glyphTypeface.Style,
                        glyphTypeface.Weight,
                        glyphTypeface.Stretch);
                }

                if (focusEditor)
                {
                    Editor.Focus();
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }

        }

        private void OnFontFamilyDropDownClosed(object sender, EventArgs e)
        {
            // The font is applied only when a keyboard-focused selection armed the flag and
            // nothing has disarmed it since.
            if (IsTypefaceUpdatingEnabled)
            {
                if ((sender as ComboBox).SelectedItem is FontListItemViewModel fontItem)
                {
                    UpdateTypeface(fontItem, !IsContextMenuContext);
                }
            }
        }
        #endregion Font family

        /// <summary>
        /// This runs at the preview stage, so the flag is already cleared when an Escape that also
        /// closes the dropdown reaches OnFontFamilyDropDownClosed.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (FontFamilyCombo.IsKeyboardFocusWithin)
                {
                    IsTypefaceUpdatingEnabled = false;
                }
            }
        }
    }
}
