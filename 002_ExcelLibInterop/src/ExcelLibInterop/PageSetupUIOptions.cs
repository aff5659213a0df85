using System;
using System.Collections.Generic;

namespace ExcelLibInterop
{
  /// <summary>
  /// A page's orientation, as the engine's page setup names it.
  /// </summary>
  public enum Orientation
  {
    msoPortrait,
    msoLandscape
  }

  /// <summary>
  /// The active sheet's paper: its size in inches (none when the sheet sets none) and its orientation.
  /// </summary>
  public class PageSetupUI
  {
    public double? PaperWidth { get; set; }

    public double? PaperHeight { get; set; }

    public Orientation Orientation { get; set; }
  }

  /// <summary>
  /// What a printed page shows besides the cells: the gridlines (and whether they were set for this print) and the
  /// row and column headings.
  /// </summary>
  public class PrintOptionsUI
  {
    public bool PrintGridlines { get; set; }

    public bool IsGridlinesSet { get; set; }

    public bool PrintHeadings { get; set; }
  }

  /// <summary>
  /// The options of a print, print preview or PDF export: the active page setup, the print options, the page ranges
  /// (first, last), which sheets go out (a leading entry, then one a sheet), and whether it is an export.
  /// </summary>
  public class PageSetupUIOptions
  {
    public bool IsExporting { get; set; }

    public PageSetupUI PageSetup { get; set; }

    public PrintOptionsUI PrintOptions { get; set; }

    public List<Tuple<int, int>> PrintRanges { get; set; }

    public List<bool> SheetsToPrint { get; set; }
  }
}
