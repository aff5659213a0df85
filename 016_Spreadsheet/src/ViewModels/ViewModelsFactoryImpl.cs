using System;
using System.Collections.Generic;
using MiraLor.AppMode;
using MiraLor.FileSystemIO;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Utils;
using Spreadsheet.ViewModels.FileMenu.SaveAs;
using Spreadsheet.ViewModels.SideBars;
using Spreadsheet.ViewModels.ThreadedComments;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Creates each of the spreadsheet's view models on its first use and keeps it. One that takes part in the
    /// workbook's life is initialized with the workbook's model (MainModel) when it is created, and shut down with it
    /// by Shutdown, in the reverse order, before the workbook's model itself.
    /// </summary>
    internal class ViewModelsFactoryImpl : IViewModelsFactory
    {
        private readonly IApplicationMode applicationMode;
        private readonly IFileSystem fileSystem;
        private readonly IWaitCursor waitCursor;
        private readonly Dictionary<Type, object> created = new Dictionary<Type, object>();
        private readonly List<Action> shutdowns = new List<Action>();
        private ExcelViewModel mainModel;

        /// <summary>The application's resources are not read by the view models written so far.</summary>
        public ViewModelsFactoryImpl(IApplicationMode applicationMode, IAppResourcesProvider resourcesProvider, IFileSystem fileSystem, IWaitCursor waitCursor)
        {
            this.applicationMode = applicationMode;
            this.fileSystem = fileSystem;
            this.waitCursor = waitCursor;
        }

        public ExcelViewModel MainModel => mainModel ??= new ExcelViewModel();

        public FormulaBoxViewModel FormulaBoxViewModel => DocumentViewModel.FormulaBoxViewModel;
        public FontFormatRibbonViewModel FontFormatViewModel => Get(() => new FontFormatRibbonViewModel(), vm => vm.Initialize(MainModel), vm => vm.Shutdown(MainModel));
        public Ribbon.NumberFormatRibbonViewModel NumberFormatRibbonViewModel => SelectionViewModel.NumFormat;
        public SheetsViewModel SheetsViewModel => DocumentViewModel.SheetsViewModel;
        public SelectionViewModel SelectionViewModel => DocumentViewModel.Selection;
        public UndoRedoViewModel UndoRedoViewModel => DocumentViewModel.UndoRedoViewModel;
        public ZoomViewModel ZoomViewModel => DocumentViewModel.ZoomViewModel;
        public AlignmentFormatRibbonViewModel AlignmentFormatViewModel => Get(() => new AlignmentFormatRibbonViewModel());
        public PatternFormatRibbonViewModel PatternViewModel => Get(() => new PatternFormatRibbonViewModel());
        public BordersFormatRibbonViewModel BordersViewModel => SelectionViewModel.BordersViewModel;
        public ProtectionFormatRibbonViewModel ProtectionViewModel => SelectionViewModel.ProtectionViewModel;
        public DocumentViewModel DocumentViewModel => Get(() => new DocumentViewModel(applicationMode));
        public DocumentViewModel DocumentViewModelOrNull => Find<DocumentViewModel>();
        public GraphicsViewModel GraphicsViewModel => Get(() => new GraphicsViewModel());
        public RefSelectionViewModel RefSelectionViewModel => Get(() => new RefSelectionViewModel());
        public CellStylesViewModel CellStylesViewModel => Get(() => new CellStylesViewModel(), vm => vm.Initialize(), vm => vm.Shutdown());
        public FormatTableSideBarViewModel FormatTableSideBarViewModel => Get(() => new FormatTableSideBarViewModel());
        public PivotTableSideBarViewModel PivotTableSideBarViewModel => SelectionViewModel.PivotsViewModel;
        public ChartTypesViewModel ChartTypesViewModel => Get(() => new ChartTypesViewModel(), vm => vm.Initialize(), vm => vm.Shutdown());
        public ChartDataOptionsViewModel ChartDataOptionsViewModel => Get(() => new ChartDataOptionsViewModel(), vm => vm.Initialize(MainModel), vm => vm.Shutdown(MainModel));
        public ChartFormatViewModel ChartFormatViewModel => Get(() => new ChartFormatViewModel());
        public ChartFormatViewModel ChartFormatViewModelOrNull => Find<ChartFormatViewModel>();
        public PageSetupPropertiesViewModel PageSetupPropertiesViewModel => DocumentViewModel.PageSetupPropertiesViewModel;
        public FindAndReplaceDialogViewModel FindAndReplaceViewModel => Get(() => new FindAndReplaceDialogViewModel());
        public ContextMenuViewModel ConteMenuViewModel => Get(() => new ContextMenuViewModel(), vm => vm.Initialize(MainModel), vm => vm.Shutdown(MainModel));
        public ShapeFormatViewModel ShapeFormatViewModel => Get(() => new ShapeFormatViewModel(fileSystem), vm => vm.Initialize(), vm => vm.Shutdown());
        public SheetsSaveExtension SaveExtensionViewModel => Get(() => new SheetsSaveExtension());
        public SheetsAuthorProvider SheetsAuthorProvider => Get(() => new SheetsAuthorProvider());
        public TestViewModel TestViewModel => Get(() => new TestViewModel(waitCursor), vm => vm.Initialize(MainModel), vm => vm.Shutdown(MainModel));
        public CollabUndoRedoViewModel CollabUndoRedoViewModel => Get(() => new CollabUndoRedoViewModel(), vm => vm.Initialize(), vm => vm.Shutdown());
        public DataValidationsSideBarViewModel DataValidationsSideBarViewModel => Get(() => new DataValidationsSideBarViewModel(), vm => vm.Initialize(MainModel), vm => vm.Shutdown(MainModel));

        public void Shutdown()
        {
            for (int i = shutdowns.Count - 1; i >= 0; i--)
            {
                shutdowns[i]();
            }

            shutdowns.Clear();
            created.Clear();
            mainModel?.Shutdown();
            mainModel = null;
        }

        private T Find<T>() where T : class
        {
            return created.TryGetValue(typeof(T), out object viewModel) ? (T)viewModel : null;
        }

        private T Get<T>(Func<T> create, Action<T> initialize = null, Action<T> shutdown = null) where T : class
        {
            T viewModel = Find<T>();
            if (viewModel == null)
            {
                viewModel = create();
                created[typeof(T)] = viewModel;
                initialize?.Invoke(viewModel);
                if (shutdown != null)
                {
                    shutdowns.Add(() => shutdown(viewModel));
                }
            }

            return viewModel;
        }
    }
}
