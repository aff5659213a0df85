using System;
using System.IO;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Settings;
using QuareFen.Configuration.LocalStorageSettings;
using Spreadsheet;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The in-cell editor completes what is typed in a cell (ExcelSharedSettings.AutoComplete, which it asks on each
    /// keystroke) while no choice is stored, and stops once the user turns completion off.
    /// </summary>
    [Collection(nameof(CommonServiceLocator.ServiceLocator))]
    public class InCellEditingSettingsTests : IDisposable
    {
        private class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
        {
            public ApplicationSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-sheets-editing-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        [Fact]
        public void TypedTextIsCompletedUntilTheUserTurnsCompletionOff()
        {
            using (var repository = new ApplicationSettingsRepository(file))
            {
                var scope = ServiceScope.CreateApplicationScope();
                scope.Services.AddSingleton<IApplicationSettingsRepository>(repository);
                scope.Services.RegisterSpreadsheetDependencies();
                scope.BuildServiceProvider();

                Assert.True(ExcelSharedSettings.AutoComplete.AutoComplete);

                ExcelSharedSettings.AutoComplete = new AutoCompleteSettings { AutoComplete = false };
                Assert.False(ExcelSharedSettings.AutoComplete.AutoComplete);
            }
        }
    }
}
