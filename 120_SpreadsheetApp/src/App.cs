using System.Collections.Generic;
using System.Windows;
using MiraLor;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia;
using MiraLor.Logging;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.ResourceManagement;
using MiraLor.RecentFiles.ViewModels;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Configuration.LocalStorageSettings;
using CommonServiceLocator;
using Spreadsheet.Utils;
using MiraLor.ViewModels;
using Spreadsheet.LockedFeatures;
using Spreadsheet.ViewModels;
using SpreadsheetApp.DIConfig;
using ExcelApp;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's application, on 104's OfficeDocumentApplication: its start registers the services
    /// (DependencyConfig), gives ControlsManager the spreadsheet's command descriptors (ExcelCommands), which the
    /// ribbon's controls read by id, the spreadsheet's localizer and its resources (SheetsAppResources.xaml) and caches the sheet's icons, then shows ExcelWindow on the ExcelWindowViewModel that it
    /// makes from the window view model's parameters and the Bootstrapper's MainViewModelsManager, and runs the start
    /// command of the program's arguments (104's StartupCommandFactory: a file given opens in the window, else the file
    /// menu shows).
    /// </summary>
    public class App : OfficeDocumentApplication
    {
        private readonly MainViewModelsManager viewModelsManager;
        private readonly ExcelRelatedFeatures relatedFeatures = new ExcelRelatedFeatures();

        internal App(MainViewModelsManager viewModelsManager) : base(PathConstants.SheetsSettingFile, "OfficeSuite Sheets")
        {
            this.viewModelsManager = viewModelsManager;
        }

        public override ILockedFeatures LockedFeatures => ServiceLocator.Current.GetInstance<ILockedFeatures>();

        public override ITipsOfTheDay TipsOfTheDay => new ExcelTipsOfTheDay(relatedFeatures);

        protected override string[] TemplateExtensions { get; } = { ".xltx", ".xlt", ".xltm" };

        protected override void OnStartup(StartupEventArgs e)
        {
            DependencyConfig.Setup();
            // The ribbon's controls find their descriptors (titles, icons, keys) by their ids; a descriptor reads its
            // strings through the registered string tables.
            ControlsManager.Initialize(new ExcelCommands(), "");
            // The recipient of the window's recent-file messages records the opened files from now on.
            ServiceLocator.Current.GetInstance<MiraLor.RecentFiles.RecentFilesMessageRecipient>();
            ViewModelsFactory.Initialize();
            // The sheet view's and the formula boxes' keys and context menus, which the window's views look up.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new System.Uri("pack://application:,,,/OfficeSuite;component/SheetsAppResources.xaml") });
            // The icons that the sheet view and the engine draw (filter arrows, comment indicator, hidden, hint), for the
            // sheet's theme.
            Spreadsheet.SheetsResources.CacheLibraryImages(ServiceLocator.Current.GetInstance<Spreadsheet.Services.IExcelSettingsService>().DocumentTheme == QuareFen.Wpf.Themes.ApplicationTheme.Dark);
            SetApplicationID(ApplicationID.Sheets);
            SetApplicationName("OfficeSuite Sheets");
            base.OnStartup(e);
        }

        protected override MSFactoryCreater CreateMSFactoryCreater() => new ExcelFactoryCreator();

        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            var recentFileFilter = ServiceLocator.Current.GetInstance<IRecentFileFilter>();
            return new RecentFilesViewModel(BrivoVia.Instance, recentFileFilter, user => new RecentFilesService(user, ServiceLocator.Current.GetInstance<IRecentFilesRepository>(), BrivoVia.Instance, recentFileFilter, new Logger()));
        }

        protected override MSWindow CreateWindow() => new ExcelWindow();

        protected override OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams) => new ExcelWindowViewModel(windowViewModelParams, viewModelsManager);

        protected override IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MSWindow window)
        {
            return new StartupCommandFactory(window, Messenger).Create(arguments);
        }
    }
}
