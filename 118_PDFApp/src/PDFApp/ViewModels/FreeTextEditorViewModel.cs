/*
 * Forwards free-text annotation settings (font size, font family, text color and alignment) to a
 * FreeTextEditor. Each setter writes the value to the editor, passes it to SetDefaultProperty
 * under this editor type and property name, and raises a change notification. Font size is clamped
 * to 1–1640. The increase and decrease commands step by whole points up to 40 and by tens above
 * that. ResetProperties reloads stored defaults, with fixed fallbacks, after the base markup
 * reset. StoreDefaultProperties saves the current text settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using PDF.Controls.Annotations;
using PDFCommon.ViewModels;

namespace PDFApp.ViewModels
{
    internal class FreeTextEditorViewModel : MarkupEditorViewModel
    {
        /// <summary>
        /// MinFontSize and MaxFontSize bound every size the setter accepts. FontSizeStepThreshold
        /// is where the commands switch from FontSizeSmallStep (one point) to FontSizeLargeStep
        /// (ten points).
        /// </summary>
        private const float MinFontSize = 1;
        private const float MaxFontSize = 1640;
        private const float FontSizeStepThreshold = 40;
        private const int FontSizeLargeStep = 10;
        private const int FontSizeSmallStep = 1;

        private ICommand mSetTextAlignmentCommand;
        private ICommand mFontDecreaseCommand;
        private ICommand mFontIncreaseCommand;
        private ICommand mChangeFontSizeCommand;
        /// <summary>
        /// Preset size list, built on first read of FontSizes and reused after that.
        /// </summary>
        private IEnumerable<float> mFontSizes;
        public FreeTextEditorViewModel(FreeTextEditor editor)
            : base(PDFCommon.ViewModels.AnnotationEditorType.FreeText, editor)
        {
        }

        private FreeTextEditor FreeTextEditor
        {
            get
            {
                return Editor as FreeTextEditor;
            }
        }

        public static readonly string FontSizePropertyName = "FontSize";
        public float FontSize
        {
            get
            {
                return FreeTextEditor.AnnotationFontSize;
            }
            set
            {
                // NaN must be skipped here: both comparisons in GetFontSizeInRange are false for
                // NaN, so the clamp would pass it through to the editor unchanged.
                if (!float.IsNaN(value))
                {
                    var newFontSize = GetFontSizeInRange(value);
                    FreeTextEditor.AnnotationFontSize = newFontSize;
                    SetDefaultProperty(EditorType, FontSizePropertyName, newFontSize);
                }

                // The notification is raised even for NaN or a clamped value, so a bound control
                // re-reads the real size. For example, typing 2000 shows 1640.
                OnPropertyChanged(FontSizePropertyName);
            }
        }

        public static readonly string FontFamilyPropertyName = "FontFamily";
        public string FontFamily
        {
            get
            {
                return FreeTextEditor.AnnotationFontFamily;
            }
            set
            {
                FreeTextEditor.AnnotationFontFamily = value;
                SetDefaultProperty(EditorType, FontFamilyPropertyName, value);
                OnPropertyChanged(FontFamilyPropertyName);
            }
        }

        public static readonly string TextColorPropertyName = "TextColor";
        public Color TextColor
        {
            get
            {
                return FreeTextEditor.TextColor;
            }
            set
            {
                FreeTextEditor.TextColor = value;
                SetDefaultProperty(EditorType, TextColorPropertyName, value);
                OnPropertyChanged(TextColorPropertyName);
            }
        }

        public static readonly string TextAlignmentPropertyName = "TextAlignment";
        public TextAlignment TextAlignment
        {
            get
            {
                return FreeTextEditor.TextAlignment;
            }
            set
            {
                FreeTextEditor.TextAlignment = value;
                SetDefaultProperty(EditorType, TextAlignmentPropertyName, value);
                OnPropertyChanged(TextAlignmentPropertyName);
            }
        }

        public ICommand SetTextAlignmentCommand
        {
            get
            {
                if (mSetTextAlignmentCommand == null)
                {
                    // The command parameter must be a boxed TextAlignment; any other type fails
                    // the unboxing cast.
                    mSetTextAlignmentCommand = new DelegateCommand(param =>
                    {
                        TextAlignment = (TextAlignment)param;
                    });
                }

                return mSetTextAlignmentCommand;
            }
        }

        /// <summary>
        /// Clamps a size to the allowed range: 0.5 becomes 1, 2000 becomes 1640, and 12 stays 12.
        /// </summary>
        private static float GetFontSizeInRange(float newFontSize)
        {
            if (newFontSize < MinFontSize)
            {
                return MinFontSize;
            }

            if (newFontSize > MaxFontSize)
            {
                return MaxFontSize;
            }

            return newFontSize;
        }

        public ICommand FontDecreaseCommand
        {
            get
            {
                if (mFontDecreaseCommand == null)
                {
                    mFontDecreaseCommand = new DelegateCommand(param =>
                    {
                        var newFontSize = GetDecreasedFontSize();
                        // At size 1, GetDecreasedFontSize returns 0, so this check leaves the size
                        // at the minimum instead of letting the setter clamp it back up.
                        if (newFontSize >= MinFontSize)
                        {
                            FontSize = newFontSize;
                        }
                    });
                }

                return mFontDecreaseCommand;
            }
        }

        /// <summary>
        /// Up to and including 40, a fractional size drops to its whole part and a whole size drops
        /// by one: 12.5 gives 12, 12 gives 11, 40 gives 39. Above 40, the size truncates to a
        /// multiple of ten, and if it was already on one it drops a further ten.
        /// </summary>
        private float GetDecreasedFontSize()
        {
            if (FontSize <= FontSizeStepThreshold)
            {
                double lowerSize = Math.Floor(FontSize);
                if (FontSize > lowerSize)
                {
                    return (int)lowerSize;
                }

                return (int)lowerSize - FontSizeSmallStep;
            }

            // Integer division truncates to a multiple of ten. For 45, lowerStep is 40 and the
            // result is 40. For 50, lowerStep is 50, which is not below the size, so the result is
            // 40.
            int lowerStep = (int)FontSize / FontSizeLargeStep * FontSizeLargeStep;
            return FontSize > lowerStep ? lowerStep : lowerStep - FontSizeLargeStep;
        }

        public ICommand FontIncreaseCommand
        {
            get
            {
                if (mFontIncreaseCommand == null)
                {
                    mFontIncreaseCommand = new DelegateCommand(param =>
                    {
                        var newFontSize = GetIncreasedFontSize();
                        // From 1640 the next step would be 1650, so this check leaves the maximum
                        // size unchanged.
                        if (newFontSize <= MaxFontSize)
                        {
                            FontSize = newFontSize;
                        }
                    });
                }

                return mFontIncreaseCommand;
            }
        }

        /// <summary>
        /// Below 40, a fractional size rises to the next whole number and a whole size rises by
        /// one: 12.5 gives 13, 12 gives 13, 39.5 gives 40. From 40 upward, the size moves to the
        /// next multiple of ten above its truncated value: 40 gives 50, 47.5 gives 50.
        /// </summary>
        private float GetIncreasedFontSize()
        {
            if (FontSize < FontSizeStepThreshold)
            {
                double upperSize = Math.Ceiling(FontSize);
                if (FontSize < upperSize)
                {
                    return (int)upperSize;
                }

                return (int)upperSize + FontSizeSmallStep;
            }

            return (int)FontSize / FontSizeLargeStep * FontSizeLargeStep + FontSizeLargeStep;
        }

        public ICommand ChangeFontSizeCommand
        {
            get
            {
                if (mChangeFontSizeCommand == null)
                {
                    mChangeFontSizeCommand = new DelegateCommand(param =>
                    {
                        float parsedFontSize;
                        // The parameter's text is parsed with the current culture's number format.
                        // Null or unparsable input falls through to the reassignment below.
                        if (param != null && float.TryParse(param.ToString(), out parsedFontSize))
                        {
                            FontSize = GetFontSizeInRange(parsedFontSize);
                            return;
                        }

                        // Reassigning the current size raises the change notification, so bound
                        // text that could not be parsed reverts to the size in effect.
                        FontSize = FontSize;
                    });
                }

                return mChangeFontSizeCommand;
            }
        }

        public IEnumerable<float> FontSizes
        {
            get
            {
                if (mFontSizes == null)
                {
                    // The presets are a fixed list for selection and lie well inside the clamp
                    // range. Sizes typed through ChangeFontSizeCommand are not limited to these
                    // values.
                    mFontSizes = new[] { 8f, 9f, 10f, 11f, 12f, 13f, 14f, 15f, 16f, 17f, 18f, 19f, 20f, 21f, 22f, 24f, 26f, 28f, 30f, 32f, 34f, 36f, 48f, 72f };
                }

                return mFontSizes;
            }
        }
        
        /// <summary>
        /// The base reset runs first. Each value then comes from GetDefultPropery, with these
        /// fallbacks: transparent Color, 12-point Arial, brown text, left alignment and zero border
        /// width. Each assignment goes through its setter, which forwards the value to the editor.
        /// </summary>
        public override void ResetProperties()
        {
            base.ResetProperties();

            Color = GetDefultPropery(EditorType, ColorPropertyName, Colors.Transparent);
            FontSize = GetDefultPropery(EditorType, FontSizePropertyName, 12f);
            FontFamily = GetDefultPropery(EditorType, FontFamilyPropertyName, "Arial");
            TextColor = GetDefultPropery(EditorType, TextColorPropertyName, Colors.Brown);
            TextAlignment = GetDefultPropery(EditorType, TextAlignmentPropertyName, TextAlignment.Left);
            BorderWidth = GetDefultPropery(EditorType, BorderWidthPropertyName, 0.0);
        }

        /// <summary>
        /// Saves the four text-specific settings on top of whatever the base class stores, using
        /// the same property names that ResetProperties reads back.
        /// </summary>
        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();

            StoreDefaultProperty(EditorType, FontSizePropertyName, FontSize);
            StoreDefaultProperty(EditorType, FontFamilyPropertyName, FontFamily);
            StoreDefaultProperty(EditorType, TextColorPropertyName, TextColor);
            StoreDefaultProperty(EditorType, TextAlignmentPropertyName, TextAlignment);
        }
    }
}
