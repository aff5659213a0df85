using System;
using System.IO;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Settings;
using QuareFen.Configuration.LocalStorageSettings;
using Spreadsheet;
using Spreadsheet.Services;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's settings service as its registration hands it out: the last page margins a user chose are
    /// kept in the application settings store and read back in a later session; a cleared value reads as none.
    /// </summary>
    [Collection(nameof(CommonServiceLocator.ServiceLocator))]
    public class SheetsSettingsServiceTests : IDisposable
    {
        private class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
        {
            public ApplicationSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-sheets-service-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        private static IExcelSettingsService Session(IApplicationSettingsRepository repository)
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<IApplicationSettingsRepository>(repository);
            scope.Services.RegisterSpreadsheetDependencies();
            return scope.BuildServiceProvider().GetService<IExcelSettingsService>();
        }

        [Fact]
        public void TheLastPageMarginsAreKeptForTheNextSessionAndAClearedValueReadsAsNone()
        {
            using (var repository = new ApplicationSettingsRepository(file))
            {
                var settings = Session(repository);
                Assert.Null(settings.LastUserMargins);

                var margins = new MarginSettings { Left = 0.7, Top = 0.75, Right = 0.7, Bottom = 0.75, Header = 0.3, Footer = 0.3 };
                settings.LastUserMargins = margins;

                Assert.True(margins.ValueEquals(Session(repository).LastUserMargins));

                settings.LastUserMargins = null;
                Assert.Null(Session(repository).LastUserMargins);
            }
        }
    }
}
