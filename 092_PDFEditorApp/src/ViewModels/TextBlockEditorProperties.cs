/*
 * Exposes text editor formatting as typed values that are stored as settings in SettingsHelper.
 * Each getter converts the stored setting. Each setter writes only when UseLastTextEditorSettings
 * is true; otherwise the assignment is dropped, and the next read still returns the stored value.
 * The class keeps no state of its own, so what it returns depends only on SettingsHelper.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PDF;
using PDFCommon.Utils;

namespace PDFEditorApp.ViewModels
{
    public class TextBlockEditorProperties
    {
        public Color TextColor
        {
            // The color is stored as the string from Color.ToString, an ARGB hex form such as
            // #FF000000, and is parsed back with ColorConverter.
            get { return (Color)ColorConverter.ConvertFromString(SettingsHelper.TextColor); }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.TextColor = value.ToString();
                }
            }
        }

        public string FontFamilyName
        {
            get { return SettingsHelper.FontFamilyName; }
            set
            {
                // A null family name is ignored, even when saving is enabled.
                if (value != null && SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.FontFamilyName = value;
                }
            }
        }

        public System.Windows.FontStyle FontStyle
        {
            get
            {
                // Matching ignores case: "Italic" and "Normal" map to those styles, and any other
                // stored text, including "Oblique", gives Oblique.
                if (SettingsHelper.FontStyle.Equals("Italic", StringComparison.OrdinalIgnoreCase))
                {
                    return FontStyles.Italic;
                }
                else if (SettingsHelper.FontStyle.Equals("Normal", StringComparison.OrdinalIgnoreCase))
                {
                    return FontStyles.Normal;
                }
                else
                {
                    return FontStyles.Oblique;
                }
            }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.FontStyle = value.ToString();
                }
            }
        }

        public FontWeight FontWeight
        {
            // The weight is stored as its OpenType number, for example 700 for Bold and 400 for
            // Normal.
            get { return FontWeight.FromOpenTypeWeight(SettingsHelper.FontWeight); }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.FontWeight = value.ToOpenTypeWeight();
                }
            }
        }

        public FontStretch FontStretch
        {
            // The stretch is stored as its OpenType number from 1 to 9, for example 5 for Normal.
            get { return FontStretch.FromOpenTypeStretch(SettingsHelper.FontStretch); }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.FontStretch = value.ToOpenTypeStretch();
                }
            }
        }

        public double TextSize
        {
            get { return SettingsHelper.TextSize; }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.TextSize = value;
                }
            }
        }

        public double LineHeight
        {
            get { return SettingsHelper.LineHeight; }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.LineHeight = value;
                }
            }
        }

        public double BottomMargin
        {
            get { return SettingsHelper.BottomMargin; }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.BottomMargin = value;
                }
            }
        }

        public double CharSpacing
        {
            get { return SettingsHelper.CharSpacing; }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.CharSpacing = value;
                }
            }
        }

        public double HorizontalTextScaling
        {
            get { return SettingsHelper.HorizontalTextScaling; }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.HorizontalTextScaling = value;
                }
            }
        }

        public TextAlign TextAlign
        {
            // The value is stored as the enum name; text that does not parse as a TextAlign gives
            // the default value.
            get { return Enum.TryParse(SettingsHelper.TextAlign, out TextAlign result) ? result : default(TextAlign); }
            set
            {
                if (SettingsHelper.UseLastTextEditorSettings)
                {
                    SettingsHelper.TextAlign = value.ToString();
                }
            }
        }
    }
}
