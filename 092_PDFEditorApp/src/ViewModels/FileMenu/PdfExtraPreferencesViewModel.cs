/*
 * Exposes text-editor preferences as properties that read and write SettingsHelper directly,
 * keeping no state of its own besides fixed defaults. Turning UseLastTextEditorSettings off writes
 * those defaults back. Choosing a font family also stores the style, weight and stretch of its
 * glyph typeface.
 */
using PDF;
using PDFCommon.Utils;
using PDFCommon.ViewModels.FileMenu.Settings;
using System.Windows.Media;

namespace PDFEditorApp.ViewModels.FileMenu;
internal class PdfExtraPreferencesViewModel : PdfPreferencesViewModel
{
    /// <summary>
    /// Never assigned, so it holds TextAlign's default enum value.
    /// </summary>
    private readonly TextAlign defaultTextAlign;
    private readonly double defaultBottomMargin = 0;
    private readonly double defaultCharSpacing = 0;
    private readonly Color defaultTextColor = Colors.Black;
    private readonly double defaultLineHeight = 1.2;
    private readonly double defaultHrizontalTextScaling = 100;

    public PdfExtraPreferencesViewModel(string appName, string image) : base(appName, image)
    {
    }

    public bool UseLastTextEditorSettings
    {
        get => SettingsHelper.UseLastTextEditorSettings;
        set
        {
            SettingsHelper.UseLastTextEditorSettings = value;
            if (value == false)
            {
                // Defaults are written only when the flag turns off; turning it on stores just the
                // flag. Color and alignment are saved as strings, e.g. Colors.Black as
                // "#FF000000".
                SettingsHelper.TextColor = defaultTextColor.ToString();
                SettingsHelper.TextAlign = defaultTextAlign.ToString();
                SettingsHelper.LineHeight = defaultLineHeight;
                SettingsHelper.BottomMargin = defaultBottomMargin;
                SettingsHelper.CharSpacing = defaultCharSpacing;
                SettingsHelper.HorizontalTextScaling = defaultHrizontalTextScaling;
            }
        }
    }

    public string FontFamilyName
    {
        get => SettingsHelper.FontFamilyName;
        set
        {
            if (value is not null)
            {
                SettingsHelper.FontFamilyName = value;

                // If no glyph typeface is found, the family is still saved, but style, weight and
                // stretch keep their previous values. Weight is stored as its OpenType number,
                // e.g. Bold as 700.
                if (new Typeface(value).TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
                {
                    SettingsHelper.FontStyle = glyphTypeface.Style.ToString();
                    SettingsHelper.FontWeight = glyphTypeface.Weight.ToOpenTypeWeight();
                    SettingsHelper.FontStretch = glyphTypeface.Stretch.ToOpenTypeStretch();
                }
            }
        }
    }

    public double TextSize
    {
        get => SettingsHelper.TextSize;
        set => SettingsHelper.TextSize = value;
    }
}
