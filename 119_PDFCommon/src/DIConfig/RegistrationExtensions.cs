/*
 * Registers the PDF module's settings services: a singleton migrator built from the shared and PDF
 * settings paths, then the application settings dependencies bound to pdf-settings.dat under the
 * application data directory.
 */
using System.IO;
using MiraLor;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;
using PDFCommon.Settings.Migrations;

namespace PDFCommon.DIConfig
{
    public static class RegistrationExtensions
    {
        private const string ApplicationSettingsPath = "pdf-settings.dat";

        public static IServiceCollection RegisterPdfCommonServices(this IServiceCollection services)
        {
            // Argument order matters: the two data-file paths come before the two settings-file
            // paths, matching the migrator's constructor.
            services.AddSingleton<IApplicationSettingsMigrator>(provider =>
                new PdfSettingsMigrator(PathConstants.SharedSettingDataFile, PathConstants.PdfSettingDataFile, 
                    PathConstants.SharedSettingFile, PathConstants.PdfSettingFile));
            services.RegisterApplicationSettingsDependencies(Path.Combine(PathConstants.ApplicationDataDirectory, ApplicationSettingsPath));
            return services;
        }
    }
}
