using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using MiraLor;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia;
using MiraLor.Logging;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Configuration.LocalStorageSettings;
using WordApp.Utils;
using MiraLor.ViewModels;
using WordApp.DIConfig;

namespace WordApp
{
    /// <summary>
    /// The word processor's application, on 104's OfficeDocumentApplication: its start registers the services
    /// (DependencyConfig) and merges its resources (WordAppResources: the comments side bar), then shows WordWindow on the WordWindowViewModel that it makes from the window view model's
    /// parameters, and runs the start command of the program's arguments (104's StartupCommandFactory: a file given opens
    /// in the window, else the file menu shows).
    /// </summary>
    public class App : OfficeDocumentApplication
    {
        public App() : base(PathConstants.DocumentsSettingFile, "OfficeSuite Documents")
        {
        }

        /// <summary>The document of the main window (WordWindow); null before it is shown.</summary>
        internal static WordDocumentViewModel GetWordDocument() => (Current?.MainWindow as WordWindow)?.DocumentViewModel;

        public override ILockedFeatures LockedFeatures => ServiceLocator.Current.GetInstance<ILockedFeatures>();

        public override ITipsOfTheDay TipsOfTheDay => new WordTipsOfTheDay(LockedFeatures);

        protected override string[] TemplateExtensions { get; } = { ".dotx", ".dot", ".dotm" };

        protected override void OnStartup(StartupEventArgs e)
        {
            DependencyConfig.Setup();
            // The recipient of the window's recent-file messages records the opened files from now on.
            ServiceLocator.Current.GetInstance<MiraLor.RecentFiles.RecentFilesMessageRecipient>();
            SetApplicationID(ApplicationID.Documents);
            SetApplicationName("OfficeSuite Documents");
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new System.Uri("pack://application:,,,/OfficeSuite;component/wordapp/wordappresources.xaml") });
            base.OnStartup(e);
        }

        protected override MSFactoryCreater CreateMSFactoryCreater() => new WordFactoryCreator();

        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            var recentFileFilter = ServiceLocator.Current.GetInstance<IRecentFileFilter>();
            return new RecentFilesViewModel(BrivoVia.Instance, recentFileFilter, user => new RecentFilesService(user, ServiceLocator.Current.GetInstance<IRecentFilesRepository>(), BrivoVia.Instance, recentFileFilter, new Logger()));
        }

        protected override MSWindow CreateWindow() => new WordWindow();

        protected override OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams) => new WordWindowViewModel(windowViewModelParams);

        protected override IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MSWindow window)
        {
            return new StartupCommandFactory(window, Messenger).Create(arguments);
        }
    }
}
