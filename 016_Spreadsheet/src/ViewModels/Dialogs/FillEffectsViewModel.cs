/*
 * Backs the Fill Effects dialog, which builds a two-color gradient from a shading style and one of
 * that style's variants. When the dialog is opened on a gradient, the constructor breaks it down
 * with GradientVariants.Match into a style, a variant and two stops. Otherwise it starts at
 * Horizontal, variant 1, with theme colors 0 and 4. A change of color or style rebuilds every
 * variant thumbnail and then the large sample. A change of variant only redraws the sample. The
 * values the dialog opened with are kept, so Result can report that nothing was changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using ExcelLibInterop;
using MiraLor.Controls;
using Spreadsheet.Utils;
using GradientStop = ExcelLibInterop.GradientStop;

namespace Spreadsheet.ViewModels.Dialogs
{
    // One shade variant in the gallery: its chosen shading plus a whole-gradient thumbnail for it.
    class GradientVariantItem
    {
        public int Variant { get; set; }

        public ImageSource PreviewImage { get; set; }

        public string AutomationId => "GradientVariantItem" + Variant;
    }

    // Backs the Fill Effects dialog: pick two colors and a shading style and variant, then get the composed gradient
    // back from Result.
    class FillEffectsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Render size for each variant thumbnail in the gallery.
        /// </summary>
        private static readonly Size ThumbnailSize = new Size(56, 56);

        /// <summary>
        /// Render size for the larger sample of the current choice.
        /// </summary>
        private static readonly Size SampleSize = new Size(96, 100);

        /// <summary>
        /// Only when this is true can Result return null for an unchanged dialog; a new fill always
        /// yields a gradient.
        /// </summary>
        private readonly bool openedOnGradient;
        /// <summary>
        /// These opening values are what Result and PickedColors compare against; ChosenStop hands
        /// back these same stop objects when their color is picked again.
        /// </summary>
        private readonly GradientStop initialColor1;
        private readonly GradientStop initialColor2;
        private readonly ShadingStyle initialStyle;
        private readonly int initialVariant;

        private GradientStop color1;
        private GradientStop color2;
        private ShadingStyle selectedStyle;
        private List<GradientVariantItem> variants;
        private GradientVariantItem selectedVariant;
        private ImageSource sampleImage;

        public FillEffectsViewModel(Gradient gradient, ThemeColorsViewModel themeColors)
        {
            ThemeColorsViewModel = themeColors;

            var style = ShadingStyle.Horizontal;
            var variant = 1;
            GradientStop from = null;
            GradientStop to = null;

            openedOnGradient = gradient != null;
            if (gradient != null)
            {
                (style, variant, from, to) = GradientVariants.Match(gradient);
            }

            initialColor1 = from ?? ThemeStop(0);
            initialColor2 = to ?? ThemeStop(4);
            initialStyle = style;
            initialVariant = variant;
            color1 = initialColor1;
            color2 = initialColor2;
            selectedStyle = style;

            RefreshVariants(variant);
        }

        // The theme palettes the Colors pickers offer.
        public ThemeColorsViewModel ThemeColorsViewModel { get; }

        public Color Color1
        {
            get => color1.Color;
            set
            {
                if (value != color1.Color)
                {
                    // Re-picking the start theme color keeps its original theme link instead of stamping a new one.
                    color1 = ChosenStop(value, initialColor1);
                    RaisePropertyChanged();
                    // Keeps the current variant number, so a color change redraws the thumbnails
                    // without moving the selection.
                    RefreshVariants(selectedVariant?.Variant ?? 1);
                }
            }
        }

        public Color Color2
        {
            get => color2.Color;
            set
            {
                if (value != color2.Color)
                {
                    // Re-picking the end theme color keeps its original theme link instead of stamping a new one.
                    color2 = ChosenStop(value, initialColor2);
                    RaisePropertyChanged();
                    RefreshVariants(selectedVariant?.Variant ?? 1);
                }
            }
        }

        public ShadingStyle SelectedStyle
        {
            get => selectedStyle;
            set
            {
                if (value != selectedStyle)
                {
                    selectedStyle = value;
                    RaisePropertyChanged();
                    // Goes back to variant 1, because the new style may have fewer variants than
                    // the current number.
                    RefreshVariants(1);
                }
            }
        }

        public List<GradientVariantItem> Variants => variants;

        public GradientVariantItem SelectedVariant
        {
            get => selectedVariant;
            set
            {
                // A null value is ignored, so selectedVariant stays set for Result and
                // RefreshSample.
                if (value != null && value != selectedVariant)
                {
                    selectedVariant = value;
                    RaisePropertyChanged();
                    RefreshSample();
                }
            }
        }

        public ImageSource SampleImage => sampleImage;

        // The composed gradient for the chosen style/variant/colors, or null when the dialog was opened on a gradient
        // and nothing it shows was changed.
        public Gradient Result
        {
            get
            {
                // Example: opened on a gradient matched as Horizontal variant 2, with only the
                // style switched and switched back, every test holds and null is returned.
                var variant = selectedVariant?.Variant ?? 1;
                if (openedOnGradient && selectedStyle == initialStyle && variant == initialVariant && color1 == initialColor1 && color2 == initialColor2)
                {
                    return null;
                }

                return GradientVariants.For(selectedStyle, variant, color1, color2);
            }
        }

        // Whether any color control has drifted from the opened fill.
        public bool PickedColors => color1 != initialColor1 || color2 != initialColor2;

        private static GradientStop ChosenStop(Color color, GradientStop initial)
        {
            // A color that differs from the opening one gets a fresh stop with only Color set.
            return color == initial.Color ? initial : new GradientStop { Color = color };
        }

        // The theme color for a palette cell, plus its theme link so a gradient built from it round-trips.
        private GradientStop ThemeStop(int theme)
        {
            // Falls back to white for theme 0, or black for any other index, when the palette is
            // missing or too short.
            var color = ThemeColorsViewModel?.HeaderPaletteColors?.ElementAtOrDefault(theme)?.Color
                        ?? (theme == 0 ? Colors.White : Colors.Black);
            return new GradientStop { Color = color, ColorRef = new ColorReference { Theme = theme } };
        }

        private void RefreshVariants(int selected)
        {
            // Expects at least one variant and selected to be at least 1; otherwise the index
            // below is out of range.
            var count = GradientVariants.VariantCount(selectedStyle);
            variants = Enumerable.Range(1, count)
                .Select(variant => new GradientVariantItem
                {
                    Variant = variant,
                    PreviewImage = Preview(GradientVariants.For(selectedStyle, variant, color1, color2), ThumbnailSize)
                }).ToList();

            // Clamps the request to the last variant: with 2 variants and a request for 4,
            // Math.Min gives 2 and index 1, which is variant 2.
            selectedVariant = variants[System.Math.Min(selected, count) - 1];
            // The field is set directly rather than through the SelectedVariant setter, so both
            // notifications are raised here and the sample is redrawn explicitly.
            RaisePropertyChanged(nameof(Variants));
            RaisePropertyChanged(nameof(SelectedVariant));
            RefreshSample();
        }

        private void RefreshSample()
        {
            // SampleImage has no setter, so its notification is raised here by hand.
            sampleImage = Preview(GradientVariants.For(selectedStyle, selectedVariant?.Variant ?? 1, color1, color2), SampleSize);
            RaisePropertyChanged(nameof(SampleImage));
        }

        /// <summary>
        /// Both thumbnails and the sample go through GradientPreview.Render and differ only in
        /// size.
        /// </summary>
        private static ImageSource Preview(Gradient gradient, Size size)
        {
            return GradientPreview.Render(gradient, size);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
