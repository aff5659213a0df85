/*
 * Describes the paper sizes offered for a new document. Each item holds a paper kind, a width and
 * height, a visibility flag and a display name that is looked up in the localizer when the item is
 * built. GeneratePaperSizeItems returns a fixed list of nine standard sizes.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using OfficeSuite.Localization;

namespace PDFEditorApp.NewFile
{
    public class PaperSizeItem
    {
        public PaperSizeItem(PaperKind kind, double width, double height, bool isVisibility = true)
        {
            Kind = kind;
            Width = width;
            Height = height;
            IsVisible = isVisibility;

            // The lookup key is "PaperSizeName_" plus the enum name, so A4 looks up
            // "PaperSizeName_A4", while Custom uses its own label key. If the lookup comes back
            // blank, the name falls back to the enum name, such as "A4".
            string name = Kind != PaperKind.Custom ? LocalizersRegistry.Localize($"PaperSizeName_{kind.ToString()}") 
                            : LocalizersRegistry.Localize("Label_CustomNumberFormat");

            PaperName = string.IsNullOrWhiteSpace(name) ? kind.ToString() : name;
        }

        public double Width { get; }
        public double Height { get; }
        public PaperKind Kind { get; }
        public bool IsVisible { get; }
        public string PaperName { get; }

        public static List<PaperSizeItem> GeneratePaperSizeItems()
        {
            // Sizes are in points at 72 per inch: Letter's 612 × 792 is 8.5 × 11 inches, and A4's
            // 595.275 is 210 mm × 72 / 25.4. Every item keeps the default visible flag.
            return new List<PaperSizeItem>
            {
                new PaperSizeItem(PaperKind.Letter, 612.00, 792.00),
                new PaperSizeItem(PaperKind.A3, 841.89, 1190.55),
                new PaperSizeItem(PaperKind.A4, 595.275, 841.89),
                new PaperSizeItem(PaperKind.A5, 419.53, 595.275),
                new PaperSizeItem(PaperKind.A6, 297.64, 419.53),
                new PaperSizeItem(PaperKind.B4, 708.66, 1000.63),
                new PaperSizeItem(PaperKind.B5, 498.90, 708.66),
                new PaperSizeItem(PaperKind.Legal, 612.00, 1008.00),
                new PaperSizeItem(PaperKind.Tabloid, 792.00, 1224.00)
            };
        }
    }
}
