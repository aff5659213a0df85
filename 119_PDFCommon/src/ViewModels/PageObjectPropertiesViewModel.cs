using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using MiraLor.MSValidation;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Editing;
using System;
using System.Globalization;
using System.Windows.Markup;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Hold the ViewModels for the Page Object Properties pane (which is unified with text markup properties now)
    /// </summary>
    public class PageObjectPropertiesViewModel : ViewModelBase
    {
        private PageElementEditor pageEditor = null;

        #region Editor Properties

        /// <summary>
        /// This is the PageElementEditor that is used to retrieve the data to send to the rest of the viewmodel.
        /// Subclass it to use a more specific editor such as the one for Markup, Highlight or Text and use its specific properties.
        /// </summary>
        public PageElementEditor Editor
        {
            get { return pageEditor; }
            set
            {
                if (pageEditor != value)
                {
                    // Detach from the outgoing editor before replacing it, so a discarded text
                    // editor no longer pushes font or colour changes into this view model.
                    TextBlockEditor txtEditor = Editor as TextBlockEditor;
                    if (txtEditor != null)
                    {
                        txtEditor.PropertyChanged -= OnEditorPropertyChanged;
                    }
                    pageEditor = value;
                    // Clear the cached family first, so that a non-text editor, or a text editor
                    // without a typeface, shows no font family instead of the previous one.
                    mFontFamily = null;
                    txtEditor = Editor as TextBlockEditor;
                    if (txtEditor != null)
                    {
                        txtEditor.PropertyChanged += OnEditorPropertyChanged;
                        if (txtEditor.Typeface != null)
                        {
                            mFontFamily = GetModifiedFontFamilyName(txtEditor.Typeface);
                        }
                        // This goes through the TextColor setter, so the editor's colour also
                        // becomes the remembered last-used colour and raises its own notification.
                        TextColor = txtEditor.Color;

                    }
                    // TextBlockEditor and TextGroupEnabled are derived from Editor, so they are
                    // announced here along with it.
                    NotifyPropertyChanged("Editor");
                    NotifyPropertyChanged("TextBlockEditor");
                    NotifyPropertyChanged("TextGroupEnabled");
                    NotifyPropertyChanged("FontFamily");
                }
            }
        }

        /// <summary>
        /// Handles property changes of the text block editor to keep the font family and text color in sync.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TextBlockEditor.Typeface))
            {
                var newName = GetModifiedFontFamilyName(((TextBlockEditor)Editor).Typeface);
                // Notify only on a real change of the displayed name, since a typeface change such
                // as Bold to Normal can leave it the same.
                if (mFontFamily != newName)
                {
                    mFontFamily = newName;
                    NotifyPropertyChanged(nameof(FontFamily));
                }
            }
            else if (e.PropertyName == nameof(TextBlockEditor.Color))
            {
                // Goes through the setter, so an unchanged colour raises no notification.
                TextColor = TextBlockEditor.Color;
            }
        }

        #endregion

        #region TextBlockEditor related properties

        /// <summary>
        /// Returns true if the current editor is a TextBlockEditor, which returns true for both when highlighted or for Adding text
        /// </summary>
        private bool IsTextBlockEditor
        {
            get { return (Editor is TextBlockEditor); }
        }

        /// <summary>
        /// Return true if the text group should be enabled. This is true when the current editor is a TextBlockEditor
        /// </summary>
        public bool TextGroupEnabled
        {
            get
            {
                return IsTextBlockEditor;
            }

        }


        /// <summary>
        /// Returns the TextBlockEditor that was used to create this viewmodel or null.
        /// </summary>
        public TextBlockEditor TextBlockEditor
        {
            get
            {
                if (!IsTextBlockEditor) return null;

                return (TextBlockEditor)Editor;
            }
        }
        #endregion

        #region ctor
        public PageObjectPropertiesViewModel(PageElementEditor editor)
        {
            Initialize();
            Editor = editor;
        }
        #endregion

        #region Character spacing

        private readonly double[] predefinedCharacterSpacingValues = { -0.5, -0.25, -0.1, 0, 0.1, 0.25, 0.5, 0.75, 1, 2 };

        /// <summary>
        /// Returns the predefined character spacing strings
        /// </summary>
        public string[] PredefinedCharacterSpacingStrings { get { return predefinedCharacterSpacingStrings; } }
        private string[] predefinedCharacterSpacingStrings = null;


        #endregion

        #region Initialization code
        private void Initialize()
        {
            // Initialize Predefined Character Spacing
            predefinedCharacterSpacingStrings = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(predefinedCharacterSpacingValues, x => x.ToString()));

            // Initialize the text color from the last used one
            textColor = LastUsedTextColor;
        }
        #endregion


        #region Text Color

        /// <summary>
        /// The text color. We keep it here outside to be accessible in all viewmodels
        /// </summary>
        public Color TextColor {
            get { return textColor; }
            set {
                if(textColor != value)
                {
                    textColor = value;
                    LastUsedTextColor = textColor;
                    NotifyPropertyChanged("TextColor");
                }
            }
        }

        // We store it here since the viewmodels get recreated
        private static Color LastUsedTextColor = Colors.Black;

        //  cache of text color
        private static Color textColor;

        #endregion

        #region TextProperties
        public string FontFamily
        {
            get
            {
                return mFontFamily;
            }
            set
            {
                if (value != FontFamily)
                {
                    if (value == null)
                    {
                        mFontFamily = null;
                        NotifyPropertyChanged(nameof(FontFamily));
                    }
                    TextBlockEditor txtEditor = Editor as TextBlockEditor;
                    if (txtEditor != null)
                    {
                        UpdateFontFamily(txtEditor, value);
                    }
                }
            }
        }
        private string mFontFamily;

        #endregion

        #region Highlight command
        public ICommand HighlightCommand
        {
            get
            {
                return highlightCommand ?? (highlightCommand = new DelegateCommand((arg) =>
                {
                    try
                    {
                        // Arguments that are not a Color, or a non-text editor, are ignored
                        // without error.
                        if (IsTextBlockEditor && arg is Color)
                        {
                            TextBlockEditor.Color = (Color)arg;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Errors are reported through the application handler and not thrown back
                        // into the command binding.
                        PDFApplication.HandleError(ex, true);
                    }
                }));
            }
        }
        private MiraLor.DelegateCommand highlightCommand;

        #endregion

        #region Validation Delegates

        /// <summary>
        /// Validation for the character spacing numeric edit
        /// </summary>
        public ValidationDelegate ValidateCharSpacing
        {
            get { return ValidateCharSpacingFunc; }
        }

        /// <summary>
        /// Validation for the horizontal scaling factor numeric edit
        /// </summary>
        public ValidationDelegate ValidateHorizontalScaling
        {
            get { return ValidateHorizontalScalingFunc; }
        }

        /// <summary>
        /// Validation for the font size combo box
        /// </summary>
        public ValidationDelegate ValidateFontSize
        {
            get { return ValidateFontSizeFunc; }
        }

        private ValidationResult ValidateRangedFloatValue(object value, CultureInfo cultureInfo, float min, float max, string errorMsgId)
        {
            string errorMessage = LocalizersRegistry.Localize(errorMsgId);
            float newValue;
            // Both bounds are inclusive, so for character spacing -10 and 10 pass while 10.01
            // fails. Text that does not parse fails with the same range message.
            if (!float.TryParse(value.ToString(), out newValue) || newValue < min || newValue > max)
            {
                return new ValidationResult(false, errorMessage);
            }
            return new ValidationResult(true, "");
        }

        /// <summary>
        /// The validation function for character spacing
        /// </summary>
        private ValidationResult ValidateCharSpacingFunc(object value, CultureInfo cultureInfo)
        {
            return ValidateRangedFloatValue(value, cultureInfo, -10f, 10f, "PdfErr_CharSpacing_OutOfRange");
        }

        /// <summary>
        /// The validation function for horizontal scaling factor
        /// </summary>
        private ValidationResult ValidateHorizontalScalingFunc(object value, CultureInfo cultureInfo)
        {
            return ValidateRangedFloatValue(value, cultureInfo, 0.01f, 6400, "PdfErr_HorizScaling_OutOfRange");
        }

        /// <summary>
        /// The validation function for font size combo box
        /// </summary>
        private ValidationResult ValidateFontSizeFunc(object value, CultureInfo cultureInfo)
        {
            string rawValue = value as string;
            // Null, non-string and whitespace-only input all get the empty-value message, separate
            // from the not-a-number message.
            if (rawValue == null || string.IsNullOrEmpty(rawValue.Trim()))
            {
                return new ValidationResult(false, LocalizersRegistry.Localize("Validation_CommonNumericEmptyValueDefault"));
            }

            float newValue;
            if (!float.TryParse(value.ToString(), out newValue))
            {
                return new ValidationResult(false, LocalizersRegistry.Localize("Validation_CommonNumericIncorrectValueDefault"));
            }

            float min = 0.1f;
            float max = 1440f;

            if (newValue < min || newValue > max)
            {
                // The minimum is formatted as "0.0" so it displays as "0.1" in the message; the
                // range 0.1 to 1440 is inclusive.
                return new ValidationResult(false, string.Format(LocalizersRegistry.Localize("Validation_ValidatedNumericEntryNotInRange"), min.ToString("0.0"), max.ToString()));
            }
            return new ValidationResult(true, "");
        }
        #endregion

        #region TextProperties - common methods

        /// <summary>
        /// Method used to increase the current font size to the next one
        /// </summary>
        public void IncreaseFontSize()
        {
            if (!IsTextBlockEditor) return;

            try
            {
                double currentSize = TextBlockEditor.TextSize;
                // The size list is read as ascending: this picks the first preset larger than the
                // current size. FirstOrDefault gives 0 when none is larger.
                var newSizeIndex = FontSizesViewModel.FontSizes.FirstOrDefault(f => f > currentSize);
                // A result of 0 means no larger preset exists, so the size is left unchanged.
                if (!(System.Math.Abs(newSizeIndex - 0f) < float.Epsilon))
                {
                    TextBlockEditor.TextSize = newSizeIndex;
                }
            }
            catch (System.Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }
        /// <summary>
        /// Method used to check if IncreaseFontSize can be executed or not
        /// </summary>
        /// <returns>True if the font size command can be executed</returns>
        public bool CanIncreaseFontSize()
        {
            if ((!IsTextBlockEditor) || Editor.IsReadOnly) return false;

            try
            {
                // Enabled only while the size is below the largest preset, matching the case where
                // IncreaseFontSize finds a next size.
                return TextBlockEditor.TextSize < FontSizesViewModel.FontSizes.Last();
            }
            catch (System.Exception ex)
            {
                PDFApplication.HandleError(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Method used to decrease the current font size to the previous one
        /// </summary>
        public void DecreaseFontSize()
        {
            if (!IsTextBlockEditor)
                return;

            try
            {
                double currentSize = TextBlockEditor.TextSize;
                // Takes the largest preset smaller than the current size; for example, between
                // presets 10 and 12 a size of 11 moves to 10.
                var newSizeIndex = FontSizesViewModel.FontSizes.LastOrDefault(f => f < currentSize);
                // A result of 0 means no smaller preset exists, so the size is left unchanged.
                if (!(System.Math.Abs(newSizeIndex - 0f) < float.Epsilon))
                {
                    TextBlockEditor.TextSize = newSizeIndex;
                }
            }
            catch (System.Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }
        /// <summary>
        /// Method used to check if DecreaseFontSize can be executed or not
        /// </summary>
        /// <returns>True if the font size command can be executed</returns>
        public bool CanDecreaseFontSize()
        {
            if ((!IsTextBlockEditor) || Editor.IsReadOnly) return false;

            try
            {
                // Enabled only while the size is above the smallest preset.
                return TextBlockEditor.TextSize > FontSizesViewModel.FontSizes.First();
            }
            catch (System.Exception ex)
            {
                PDFApplication.HandleError(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Updates the font family using the specific PDF editor for this
        /// </summary>
        /// <param name="editor">The text block editor</param>
        /// <param name="familyName">The new family name</param>
        private void UpdateFontFamily(TextBlockEditor editor, string familyName)
        {
            if (editor == null || familyName == null) return;

            // Compare against the same display form that FontFamily shows, so choosing the name
            // already shown does nothing.
            string oldName = editor.Typeface != null ? GetModifiedFontFamilyName(editor.Typeface) : null;
            if (familyName != oldName)
            {
                var typeface = new Typeface(familyName);
                // A null weight or stretch is passed on as "leave as is", so a plain Bold
                // selection stays bold when only the family changes.
                FontWeight? fontWeight = null;
                FontStretch? fontStretch = null;
                if (typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
                {
                    // Take the weight from the new font when it has a non-normal weight, or when
                    // the current weight is neither Normal nor Bold, such as Light. A Light weight
                    // tied to the old family should not carry over.
                    if (glyphTypeface.Weight != FontWeights.Normal || (editor.Typeface != null && editor.Typeface.Weight != FontWeights.Normal && editor.Typeface.Weight != FontWeights.Bold) )
                    {
                        fontWeight = glyphTypeface.Weight;
                    }

                    // Same rule for stretch: take it from the new font when either the new font or
                    // the current text is not Normal stretch.
                    if (glyphTypeface.Stretch != FontStretches.Normal || (editor.Typeface != null && editor.Typeface.Stretch != FontStretches.Normal))
                    {
                        fontStretch = glyphTypeface.Stretch;
                    }
                }

                try
                {
                    // Only the family, weight and stretch are changed; null leaves the other
                    // formatting of the selection alone.
                    editor.FormatSelection(new System.Windows.Media.FontFamily(familyName), null, fontWeight, fontStretch);
                }
                catch (System.Exception ex)
                {
                    PDFApplication.HandleError(ex, true);
                }
            }
        }
        /// <summary>
        /// Builds the name shown in the font box. Plain weights Normal and Bold give just the
        /// family name, because bold is applied separately. Other weights or stretches add the face
        /// name so that faces such as Light or Condensed can be chosen as their own entries.
        /// </summary>
        public static string GetModifiedFontFamilyName(Typeface typeface)
        {
            // English names are used so the displayed and compared names do not depend on the UI
            // language.
            var lang = XmlLanguage.GetLanguage("en-us");
            string name = typeface.FontFamily.FamilyNames[lang];
            if (typeface.Weight != FontWeights.Normal &&  typeface.Weight != FontWeights.Bold)
            {
                // For example, family "Arial" with face "Light" gives "Arial Light".
                name = name + " " + typeface.FaceNames[lang];
            }
            else if (typeface.Stretch != FontStretches.Normal)
            {
                // For example, family "Arial" with face "Narrow Bold" gives "Arial Narrow Bold".
                // The weight word is removed below because Bold and Regular are already carried by
                // the weight.
                name = name + " " + typeface.FaceNames[lang];
                if (typeface.Weight == FontWeights.Bold)
                {
                    name = name.Replace(" Bold", "");
                }
                else if (typeface.Weight == FontWeights.Normal)
                {
                    name = name.Replace(" Regular", "");
                }
            }
            

            

            return name;
        }
        #endregion
    }
}
