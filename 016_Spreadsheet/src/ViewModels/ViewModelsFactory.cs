/*
 * Exposes the spreadsheet's shared view models through static properties that each forward to one
 * IViewModelsFactory implementation held in a static field. That implementation is built from four
 * services resolved through ServiceLocator, so the locator must be configured before any static
 * member of this class is touched. Initialize installs the Windows localizer into
 * StringToStdStringLocalizerAdapter, and Shutdown forwards to the implementation.
 */
using CommonServiceLocator;
using DocumentLibrary;
using ExcelLibInterop;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using Spreadsheet;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.FileMenu.SaveAs;
using Spreadsheet.ViewModels.SideBars;
using Spreadsheet.ViewModels.ThreadedComments;
using MiraLor.Commands;
using QuareFen.Wpf.Utils;
using MiraLor.AppMode;
using MiraLor.FileSystemIO;
using MiraLor.Services;
using OfficeSuite.Localization.Utils;
using MiraLor;

namespace Spreadsheet.ViewModels
{
    public class ViewModelsFactory
    {
        /// <summary>
        /// Resolved through ServiceLocator on each call rather than stored, so it returns whatever
        /// the container provides at that moment.
        /// </summary>
        internal static IEditCommandFactory EditCommandFactory()
        {
            return ServiceLocator.Current.GetInstance<IEditCommandFactory>();
        }

        /// <summary>
        /// This initializer runs before the first use of _impl. If any of the four services cannot
        /// be resolved, the failure surfaces as a TypeInitializationException, and every later
        /// access to the class throws again.
        /// </summary>
        private static IViewModelsFactory _impl = new ViewModelsFactoryImpl(
            ServiceLocator.Current.GetInstance<IApplicationMode>(),
            ServiceLocator.Current.GetInstance<IAppResourcesProvider>(),
            ServiceLocator.Current.GetInstance<IFileSystem>(),
            ServiceLocator.Current.GetInstance<IWaitCursor>());

        /// <summary>
        /// Each property is a pass-through to _impl, so object lifetime and any lazy creation are
        /// decided by the implementation, not here.
        /// </summary>
        public static FormulaBoxViewModel FormulaBoxViewModel { get => _impl.FormulaBoxViewModel; }
        public static ViewModels.FontFormatRibbonViewModel FontFormatViewModel { get => _impl.FontFormatViewModel; }
        public static ViewModels.Ribbon.NumberFormatRibbonViewModel NumberFormatRibbonViewModel { get => _impl.NumberFormatRibbonViewModel; }
        public static ExcelViewModel MainModel { get => _impl.MainModel; }
        public static SheetsViewModel SheetsViewModel { get => _impl.SheetsViewModel; }
        public static SelectionViewModel SelectionViewModel { get => _impl.SelectionViewModel; }
        public static UndoRedoViewModel UndoRedoViewModel { get => _impl.UndoRedoViewModel; }
        public static ZoomViewModel ZoomViewModel { get => _impl.ZoomViewModel; }
        public static ViewModels.AlignmentFormatRibbonViewModel AlignmentFormatViewModel { get => _impl.AlignmentFormatViewModel; }
        public static ViewModels.PatternFormatRibbonViewModel PatternViewModel { get => _impl.PatternViewModel; }
        public static ViewModels.BordersFormatRibbonViewModel BordersViewModel { get => _impl.BordersViewModel; }
        public static ViewModels.ProtectionFormatRibbonViewModel ProtectionViewModel { get => _impl.ProtectionViewModel; }
        public static DocumentViewModel DocumentViewModel { get => _impl.DocumentViewModel; }
        /// <summary>
        /// The OrNull variants map to their own members of the implementation rather than to the
        /// plain properties.
        /// </summary>
        public static DocumentViewModel DocumentViewModelOrNull { get => _impl.DocumentViewModelOrNull; }
        public static GraphicsViewModel GraphicsViewModel { get => _impl.GraphicsViewModel; }
        /// <summary>
        /// Unlike its neighbours, this is an instance auto-property that is not forwarded to _impl,
        /// so its value belongs to a ViewModelsFactory instance.
        /// </summary>
        public ViewModels.Dialogs.SingleFilterViewModel SingleFilterViewModel { get; set; }
        public static RefSelectionViewModel RefSelectionViewModel { get => _impl.RefSelectionViewModel; }
        public static CellStylesViewModel CellStylesViewModel { get => _impl.CellStylesViewModel; }
        public static FormatTableSideBarViewModel FormatTableSideBarViewModel { get => _impl.FormatTableSideBarViewModel; }
        public static PivotTableSideBarViewModel PivotTableSideBarViewModel { get => _impl.PivotTableSideBarViewModel; }
        public static ChartTypesViewModel ChartTypesViewModel { get => _impl.ChartTypesViewModel; }
        public static ChartDataOptionsViewModel ChartDataOptionsViewModel { get => _impl.ChartDataOptionsViewModel; }
        public static ChartFormatViewModel ChartFormatViewModel { get => _impl.ChartFormatViewModel; }
        public static ChartFormatViewModel ChartFormatViewModelOrNull { get => _impl.ChartFormatViewModelOrNull; }
        public static PageSetupPropertiesViewModel PageSetupPropertiesViewModel { get => _impl.PageSetupPropertiesViewModel; }
        public static FindAndReplaceDialogViewModel FindAndReplaceViewModel { get => _impl.FindAndReplaceViewModel; }
        /// <summary>
        /// Forwards to the implementation member spelled ConteMenuViewModel.
        /// </summary>
        public static ContextMenuViewModel ContextMenuViewModel { get => _impl.ConteMenuViewModel; }
        public static ShapeFormatViewModel ShapeFormatViewModel { get => _impl.ShapeFormatViewModel; }
        public static SheetsSaveExtension SaveExtensionViewModel { get => _impl.SaveExtensionViewModel; }
        public static SheetsAuthorProvider SheetsAuthorProvider { get => _impl.SheetsAuthorProvider; }
        public static TestViewModel TestViewModel { get => _impl.TestViewModel; }
        public static CollabUndoRedoViewModel CollabUndoRedoViewModel { get => _impl.CollabUndoRedoViewModel; }
        public static DataValidationsSideBarViewModel DataValidationsSideBarViewModel { get => _impl.DataValidationsSideBarViewModel; }

        /// <summary>
        /// Kept in a static field after Initialize, so this class keeps holding the localizer it
        /// passed to the adapter.
        /// </summary>
        private static Utils.WinLocalizer _localizer;

        /// <summary>
        /// Must run before localized strings are requested through
        /// StringToStdStringLocalizerAdapter. Calling it again replaces the localizer with a new
        /// one.
        /// </summary>
        public static void Initialize()
        {
            _localizer = new Utils.WinLocalizer(ServiceLocator.Current.GetInstance<IAppResourcesProvider>());
            StringToStdStringLocalizerAdapter.setLocalizer(_localizer);
        }

        /// <summary>
        /// Only the implementation is shut down; the localizer set in Initialize stays installed.
        /// </summary>
        internal static void Shutdown()
        {
            _impl.Shutdown();
        }
    }
}
