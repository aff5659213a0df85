using System.Threading.Tasks;
using ExcelLibInterop;
using Spreadsheet;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The print page's Print (016's PrintSettingsFileMenuViewModel.PrintCore) hands the engine its tracker and waits for the
    /// engine to call it back; here on the engine's stand-in (stubs/DocumentEngine), which starts and finishes at once.
    /// </summary>
    public class PrintTests
    {
        [Fact]
        public void APrintOnTheEngineCompletesThroughItsTracker()
        {
            var tracker = new LibAsyncProgressTrackerBase();

            Task<bool> print = tracker.Execute(() => ExcelLib.Print("Printer", 1, ExcelLib.GetActivePageSetup(), tracker));

            Assert.True(print.Wait(2000));
            Assert.True(print.Result);
            Assert.True(tracker.IsCompleted);
        }
    }
}
