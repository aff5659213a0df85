/*
 * Declares init-only data holders for print playback: a printer snapshot, a document's paper
 * defaults, and the printer's default job settings, all fixed once constructed.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Printing;
using System.Windows;

namespace MiraLor;

public sealed class PrinterSnapshot
{
    public PrintCapabilities Capabilities { get; init; }

    public PrinterSettings.PaperSizeCollection PaperSizes { get; init; }

    public PrinterDefaults PrinterDefaults { get; init; }

    /// <summary>
    /// Nullable, so a snapshot can be built without a hard margin.
    /// </summary>
    public Thickness? HardMarginTw { get; init; }

    /// <summary>
    /// Starts as an empty array, so it is only null when an initializer sets it so.
    /// </summary>
    public IReadOnlyList<XmlValue> DuplexingXmlNames { get; init; } =
        System.Array.Empty<XmlValue>();
}

public sealed class DocumentPaperDefaults
{
    public uint PaperSize { get; init; }

    public bool Landscape { get; init; }

    public double WidthInches { get; init; }

    public double HeightInches { get; init; }
}

public sealed class PrinterDefaults
{
    public bool Landscape { get; init; }

    public int PaperRawKind { get; init; }

    public bool Color { get; init; }

    /// <summary>
    /// Unless an initializer overrides them, defaults are one copy, collated, and simplex printing.
    /// </summary>
    public int Copies { get; init; } = 1;

    public bool Collate { get; init; } = true;

    public Duplex Duplex { get; init; } = Duplex.Simplex;
}
