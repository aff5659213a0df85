using System;
using System.IO;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's start creates a blank workbook through the engine's glue (SpreadsheetDocumentViewModel.New calls
    /// the workbook's model), here on the engine's stand-in (stubs/DocumentEngine), which holds no sheet.
    /// </summary>
    [Collection("spreadsheet engine")]
    public class BlankWorkbookTests
    {
        [Fact]
        public void ANewWorkbookIsCreatedThroughTheEngineAndReadBack()
        {
            var workbook = new ExcelViewModel();

            workbook.New(string.Empty, Path.GetTempPath());

            Assert.Equal(".xlsx", workbook.FileExtension);
            Assert.Empty(ExcelLib.GetSheetInfos());
            Assert.False(ExcelLib.IsModified());
        }

        /// <summary>
        /// The workbook's commands wait for the engine's evtDocLoaded, which it raises through the events subscriber that
        /// ExcelView hands it: the program's ExcelEventsBridge, which here handles the event at once in place of the
        /// WPF dispatcher that Mono lacks.
        /// </summary>
        [Fact]
        public void ABlankWorkbookCanExecuteItsCommandsOnceTheEngineHasLoadedIt()
        {
            var workbook = new ExcelViewModel();
            var bridge = new BridgeWithoutDispatcher();
            ExcelLib.SetEventsSubscriber(bridge);
            try
            {
                Assert.False(workbook.CanExecuteCommands());

                workbook.New(string.Empty, Path.GetTempPath());

                Assert.True(workbook.CanExecuteCommands());
            }
            finally
            {
                ExcelLib.SetEventsSubscriber(null);
                // The engine holds the subscriber's native half only: the bridge (and the delegates that it hands the
                // engine) lives until here, as ExcelView keeps its bridge in a field.
                GC.KeepAlive(bridge);
            }
        }

        /// <summary>
        /// View › Freeze Panes (the dispatcher's CanToggleFreeze, DocumentViewModel's) is allowed on a sheet that the engine
        /// reports as no drawing sheet (ExcelLib.GetActiveSheetType, which Data Validation and the shape editor's moving
        /// read too); the handler takes WPF's CanExecuteRoutedEventArgs, which Mono lacks, so its engine call is made here.
        /// </summary>
        [Fact]
        public void FreezePanesCanExecuteOnANewWorkbooksSheet()
        {
            var workbook = new ExcelViewModel();

            workbook.New(string.Empty, Path.GetTempPath());

            Assert.NotEqual(ESheetType.stDrawing, ExcelLib.GetActiveSheetType());
        }

        private sealed class BridgeWithoutDispatcher : ExcelEventsBridge
        {
            public override bool OnEvent(int EventType, DocEventData data, string docId) => HandleEventOnNextRunCycle(EventType, data);
        }
    }
}
