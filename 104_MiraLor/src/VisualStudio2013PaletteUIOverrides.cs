/*
 * Sets up the Telerik VisualStudio2013 theme palette. PrepareDefaultBrushes loads the Dark preset,
 * then overrides several palette colors with grays, black and white, and sets the palette font to
 * Segoe UI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace MiraLor
{
    public static class VisualStudio2013PaletteUIOverrides
    {
        public static void PrepareDefaultBrushes()
        {
            // The preset is loaded first because loading it sets the palette colors, which would
            // overwrite any overrides made before it.
            Telerik.Windows.Controls.VisualStudio2013Palette.LoadPreset(Telerik.Windows.Controls.VisualStudio2013Palette.ColorVariation.Dark);

            // Every override is fully opaque (A = 255). The grays range from 161 (accent dark) to
            // 219 (semi-basic).
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.AccentDarkColor = new Color() { A = 255, R = 161, G = 161, B = 161 };
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MouseOverColor = new Color() { A = 255, R = 197, G = 197, B = 197 };
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.BasicColor = new Color() { A = 255, R = 197, G = 197, B = 197 };
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.SemiBasicColor = new Color() { A = 255, R = 219, G = 219, B = 219 };
            // Selected is pure black, and the alternative color is pure white.
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.SelectedColor = new Color() { A = 255, R = 0, G = 0, B = 0 };
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.AlternativeColor = new Color() { A = 255, R = 255, G = 255, B = 255 };
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.AccentColor = new Color() { A = 255, R = 197, G = 197, B = 197 };

            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.FontFamily = new FontFamily("Segoe UI");
        }
    }
}
