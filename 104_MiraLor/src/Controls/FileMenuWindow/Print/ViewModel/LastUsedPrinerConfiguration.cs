/*
 * Holds an immutable snapshot of the last used print options: copies, collation, orientation,
 * paper kind, two-sided tag, printer name and output color. Orientation, paper kind and color are
 * nullable, so they may be absent.
 */
using System.Printing;

namespace MiraLor.Controls.FileMenuWindow.Print.ViewModel;

public class LastUsedPrinerConfiguration(
    int numberOfCopies,
    int collated,
    int? orientation,
    int? rawKind,
    string twoSidedTag,
    string printerName,
    OutputColor? outputColor)
{
    public int NumberOfCopies { get; } = numberOfCopies;
    public int Collated { get; } = collated;
    public int? Orientation { get; } = orientation;
    public int? RawKind { get; } = rawKind;
    public string TwoSidedTag { get; } = twoSidedTag;
    public string PrinterName { get; } = printerName;
    public OutputColor? OutputColor { get; } = outputColor;
}
