/*
 * Registers the spreadsheet settings service and a wait cursor as singletons, the cursor built by
 * a factory bound to the current application's dispatcher.
 */
using OfficeSuite;
using OfficeSuite.DependencyInjection;
using Spreadsheet.Services;

namespace Spreadsheet
{
    public static class RegistrationExtensions
    {
        public static IServiceCollection RegisterSpreadsheetDependencies(this IServiceCollection services)
        {
            services.AddSingleton<IExcelSettingsService, ExcelSettingsService>();
            services.AddSingleton<QuareFen.Wpf.Utils.IWaitCursor>(sp => new QuareFen.Wpf.Utils.WaitCursor(System.Windows.Application.Current.Dispatcher));
            return services;
        }
    }
}
