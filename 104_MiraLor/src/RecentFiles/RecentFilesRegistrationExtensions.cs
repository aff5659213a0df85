using System.Collections.Generic;
using QuareFen.BrivoVia;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite;
using OfficeSuite.DependencyInjection;
using MiraLor.AppMode;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.FileNew;
using MiraLor.FileOpening;
using MiraLor.Logging;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;

namespace MiraLor
{
    /// <summary>
    /// Registers the recent files store that each program's DependencyConfig asks for, in the form of the suite's other
    /// local stores (RegisterOfficeSuiteDependencies): one store a process, on the suite's file, disposed when the
    /// application shuts down. Given the program's recent files filter, it also registers the filter (which the program's
    /// recent files list takes) and what records the files that the program opens into that store (the recorder, and the
    /// recipient of the window's recent-file messages, one a process, which the program makes at its start).
    /// </summary>
    public static class RecentFilesRegistrationExtensions
    {
        public static IServiceCollection RegisterRecentFilesRepository(this IServiceCollection services)
        {
            services.AddSingleton<IRecentFilesRepository>(provider => provider.GetServiceAndRegisterDisposableOnApplicationShutDown<RecentFilesRepository>(
                ConstructorParameterOverride.With("fileName", PathConstants.RecentFilesFileName)));
            return services;
        }

        public static IServiceCollection RegisterRecentFilesRepository(this IServiceCollection services, IRecentFileFilter filter)
        {
            services.RegisterRecentFilesRepository();
            services.AddSingleton(filter);
            services.AddSingleton<IRecentFilesRecorder>(provider => new RecentFilesRecorder(provider.GetService<IBrivoViaService>(),
                provider.GetService<ITelreZoIntegration>(), filter,
                user => new RecentFilesService(user, provider.GetService<IRecentFilesRepository>(), provider.GetService<IBrivoViaService>(), filter, new Logger()),
                provider.GetService<ILogger>()));
            services.AddSingleton<RecentFilesMessageRecipient>();
            return services;
        }

        /// <summary>
        /// The file menu's New page and Home page of a document program: the extensions that it opens, and the loader
        /// of its templates (those in the package's folder of the program's templates, paid ones offered for purchase).
        /// </summary>
        public static IServiceCollection RegisterFileMenuTemplates(this IServiceCollection services, string templatesPath, IEnumerable<string> fileOpenExtensions)
        {
            var supportedExtensions = new SupportedExtensions(fileOpenExtensions);
            services.AddSingleton<ISupportedExtensions>(supportedExtensions);
            services.AddSingleton<ITemplatesLoader>(provider => new TemplatesLoader(templatesPath, true, supportedExtensions,
                provider.GetService<IPaidTemplates>(), provider.GetService<IApplicationMode>()));
            return services;
        }
    }
}
