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
using MiraLor.ViewModels;
using PowerPoint.CommandLine;
using PowerPoint.DIConfig;
using PowerPoint.Utils;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's application, on 104's OfficeDocumentApplication: its start registers the services
    /// (DependencyConfig), then shows the main window (PPTWindow: its ribbon and slide area) on the SlidesWindowViewModel that it makes from the window view
    /// model's parameters, and runs the start command of the program's arguments (SlidesStartupCommandFactory: a file
    /// given opens in the window, else a new blank presentation).
    /// </summary>
    public class App : OfficeDocumentApplication
    {
        public App() : base("OfficeSuite Slides")
        {
        }

        public override ILockedFeatures LockedFeatures => ServiceLocator.Current.GetInstance<ILockedFeatures>();

        public override ITipsOfTheDay TipsOfTheDay => new SlidesTipsOfTheDay(LockedFeatures);

        protected override string[] TemplateExtensions { get; } = { ".potx", ".pot", ".potm" };

        protected override void OnStartup(StartupEventArgs e)
        {
            DependencyConfig.Setup();
            // The recipient of the window's recent-file messages records the opened files from now on.
            ServiceLocator.Current.GetInstance<MiraLor.RecentFiles.RecentFilesMessageRecipient>();
            SetApplicationID(ApplicationID.Slides);
            SetApplicationName("OfficeSuite Slides");
            base.OnStartup(e);
        }

        protected override MSFactoryCreater CreateMSFactoryCreater() => new SlidesFactoryCreator();

        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            var recentFileFilter = ServiceLocator.Current.GetInstance<IRecentFileFilter>();
            return new RecentFilesViewModel(BrivoVia.Instance, recentFileFilter, user => new RecentFilesService(user, ServiceLocator.Current.GetInstance<IRecentFilesRepository>(), BrivoVia.Instance, recentFileFilter, new Logger()));
        }

        protected override MSWindow CreateWindow() => new PPTWindow();

        protected override OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams) => new SlidesWindowViewModel(windowViewModelParams);

        protected override IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MSWindow window)
        {
            return new SlidesStartupCommandFactory(window, Messenger).Create(arguments);
        }
    }
}
