using MiraLor;

namespace PDFEditorApp.ViewModels;

abstract partial class PagePreviewDialogViewModelBase
{
    /// <summary>
    /// The units that the page-preview dialogs offer: those that CurrentMeasureUnitToPoints
    /// converts, and points, which pass through.
    /// </summary>
    private static readonly UnitType[] SupportedUnits = { UnitType.Inch, UnitType.Centimeter, UnitType.Millimeter, UnitType.Point };
}
