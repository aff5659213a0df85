using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CommonServiceLocator;
using ExcelLibInterop;
using MiraLor;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.FileOpening;
using MiraLor.LockedFeatures;
using MiraLor.Utils.FilesConversion;
using OfficeSuite.Localization.Resources;
using Spreadsheet.LockedFeatures;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's commands as ExcelWindow's CommandsDispatcher binds them (016's CommandsDispatcher*.cs,
    /// SetupCommandBindings) and as the ribbon's tabs (120's Views/Ribbon/Tabs) fire them. WPF's command bindings
    /// don't run under Mono, so the bindings are read from the dispatcher's own lines: AddCB, AddEditCB, AddBubbleEditCB and
    /// AddPremiumCB (with the locked feature's id), or a binding added to cb directly.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class CommandsDispatcherTests
    {
        private static readonly Regex Binding = new Regex(
            @"(?:Add\w*CB\(\s*cb,|cb\.Add\(new \w+\()\s*(?:ExcelApp\.)?(?:ExcelCommands|OfficeCommandsBase)\.(\w+)\s*,\s*(?:""([^""]+)"")?");

        private static string Folder(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Spreadsheet", name);

        private static Match[] Bindings() =>
            Directory.GetFiles(Folder("Dispatcher"), "CommandsDispatcher*.cs")
                .SelectMany(file => Binding.Matches(File.ReadAllText(file)).Cast<Match>())
                .ToArray();

        [Fact]
        public void EveryCommandOfTheRibbonsTabsHasABindingOnceTheDispatcherIsSetUp()
        {
            var bound = Bindings().Select(binding => binding.Groups[1].Value).ToHashSet();
            var buttons = Directory.GetFiles(Folder("Ribbon"), "*.xaml")
                .SelectMany(tab => XDocument.Load(tab).Descendants())
                .Where(control => ((string)control.Attribute("Command"))?.StartsWith("{x:Static") == true)
                .ToArray();

            Assert.True(buttons.Length > 150, buttons.Length.ToString());
            foreach (var button in buttons)
            {
                string command = ((string)button.Attribute("Command")).Split('.').Last().TrimEnd('}');
                Assert.True(bound.Contains(command), command);
            }
        }

        [Fact]
        public void EachIdOfTheRibbonsTabsNamesADescriptorOfTheSpreadsheetsCommands()
        {
            // App.OnStartup gives ControlsManager the spreadsheet's ExcelCommands, whose InitializeCommandDescriptors
            // registers a descriptor (titles, icons, access key) an id; its base holds WPF's routed commands, which
            // don't load under Mono, so its registrations are read from its lines.
            var registered = Directory.GetFiles(Folder("Commands"), "ExcelCommands*.cs")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"AddDescriptor\(\s*""(\w+)""").Cast<Match>())
                .Select(descriptor => descriptor.Groups[1].Value)
                .ToHashSet();
            var ids = Directory.GetFiles(Folder("Ribbon"), "*.xaml")
                .SelectMany(tab => XDocument.Load(tab).Descendants().Attributes())
                .Where(attribute => attribute.Name.LocalName == "RibbonControl.Id")
                .Select(attribute => attribute.Value)
                .ToArray();

            Assert.True(ids.Length > 150, ids.Length.ToString());
            foreach (string id in ids)
            {
                Assert.True(registered.Contains(id), id);
            }
        }

        [Fact]
        public void EachButtonOfTheRibbonsTabsFindsItsTitleInTheProgramsTables()
        {
            // A button shows its descriptor's ButtonTitle, which reads the descriptor's button title id through the
            // registered string tables.
            var titleIds = Directory.GetFiles(Folder("Commands"), "ExcelCommands*.cs")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file),
                    @"AddDescriptor\(\s*""(\w+)""\s*,\s*new\s+[\w.]*RibbonControlDescriptor\(\s*""\w+""\s*,\s*(?:null|""\w+"")\s*,\s*(?:null|""\w+"")\s*,\s*""(\w+)""").Cast<Match>())
                .ToDictionary(descriptor => descriptor.Groups[1].Value, descriptor => descriptor.Groups[2].Value);
            var ids = Directory.GetFiles(Folder("Ribbon"), "*.xaml")
                .SelectMany(tab => XDocument.Load(tab).Descendants().Attributes())
                .Where(attribute => attribute.Name.LocalName == "RibbonControl.Id")
                .Select(attribute => attribute.Value)
                .ToArray();

            using (new TempDataHome("sheets-titles-"))
            {
                var tables = DocumentFramework.DocumentProgramsStartTests.Setup("Sheets").GetInstance<global::QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>();

                Assert.True(ids.Length > 150, ids.Length.ToString());
                foreach (string id in ids)
                {
                    Assert.True(titleIds.ContainsKey(id), id);
                    Assert.False(string.IsNullOrEmpty(tables.GetStringSafe(titleIds[id])), titleIds[id]);
                }
            }
        }

        /// <summary>
        /// A PDF that the spreadsheet opens goes to 104's OfficeOpenFileConverter first (ExcelWindow converts PDF files, to
        /// XLSX, and MSWindow asks the converter), which converts it on the formats of the spreadsheet's id and asks the
        /// conversion's lock, whose dialog is built from the program's registered list: still locked after it, nothing
        /// opens. The window and the start that sets the program's id are WPF, which Mono does not load.
        /// </summary>
        [Fact]
        public void EachPremiumCommandAndAPdfOnOpenShowTheLockedFeatureDialogToAFreeUser()
        {
            Assert.Equal(PDFExportFormat.XLSX, new OfficeConversionFormats(ApplicationID.Sheets).ConvertFromPdfFormat);
            Assert.Contains(".pdf", SheetsSupportedExtensions.AllSupportedExtensions);

            using (new TempDataHome("sheets-premium-"))
            {
                DocumentFramework.DocumentProgramsStartTests.Setup("Sheets");
                var locker = ServiceLocator.Current.GetInstance<IFeatureLocker>();
                Assert.True(ServiceLocator.Current.GetInstance<MiraLor.AppMode.ApplicationMode>().IsFree);
                var lockedFeatures = ServiceLocator.Current.GetInstance<ILockedFeatures>();
                Assert.True(ServiceLocator.Current.GetInstance<IFunctionalitySupport>().SupportsConvert);
                Assert.True(lockedFeatures.TryGetFeature("Convert From PDF", out _));
                Assert.True(locker.ShouldLock("Convert From PDF"));

                var featureIds = Bindings().Where(binding => binding.Value.StartsWith("AddPremiumCB") && binding.Groups[2].Success).Select(binding => binding.Groups[2].Value).ToArray();
                Assert.True(featureIds.Length >= 28, featureIds.Length.ToString());
                // The program's list doesn't name this one, so it shows no dialog and runs for everyone (as the
                // first commit has it).
                Assert.Equal(new[] { "Create Names from Selection" }, featureIds.Where(id => !lockedFeatures.TryGetFeature(id, out _)));
                foreach (string featureId in featureIds.Distinct())
                {
                    Assert.True(locker.ShouldLock(featureId), featureId);
                }
                // Custom formula rules, circling invalid data and online pictures are checked as their features.
                var premium = Bindings().Where(binding => binding.Value.StartsWith("AddPremiumCB")).ToLookup(binding => binding.Groups[1].Value, binding => binding.Groups[2].Value);
                Assert.Equal(new[] { "Custom Formula" }, premium["CustomFormulaRules"]);
                Assert.Equal(new[] { "Validate Circle Data" }, premium["DVCircles"]);
                Assert.Equal(new[] { "Insert Online Picture" }, premium["InsertOnlinePicture"]);
                // The Data tab's Drop-down List asks the data validation lock.
                Assert.Contains("ExcelCommands.DropDown}", File.ReadAllText(Path.Combine(Folder("Ribbon"), "DataTab.xaml")));
                Assert.Equal(new[] { "Data Validation" }, premium["DropDown"]);
            }
        }

        /// <summary>
        /// The comments side bar's New Comment and its threads' Reply (016's SheetsThreadedCommentsViewModel) ask the lock first, as
        /// the ribbon's comment commands do; its dialog is WPF, which Mono lacks, so the feature they ask is read from their lines.
        /// </summary>
        [Fact]
        public void TheCommentsSideBarsNewCommentAndReplyShowTheLockedFeatureDialogToAFreeUser()
        {
            var asked = Regex.Matches(File.ReadAllText(Path.Combine(Folder("SideBar"), "SheetsThreadedCommentsViewModel.cs")),
                    @"override void (\w+)\(object param\)\s*\{\s*if \(EldaNix\.Current\.FeatureIsLocked\(""([^""]+)""\)\)\s*\{\s*return;")
                .Cast<Match>().ToDictionary(ask => ask.Groups[1].Value, ask => ask.Groups[2].Value);
            Assert.Equal("Threaded Comment", asked["AddTemporaryThreadImpl"]);
            Assert.Equal("Threaded Comment", asked["InsertReplyImpl"]);

            using (new TempDataHome("sheets-comments-"))
            {
                var locator = DocumentFramework.DocumentProgramsStartTests.Setup("Sheets");
                Assert.True(locator.GetInstance<MiraLor.AppMode.ApplicationMode>().IsFree);
                Assert.True(new ExcelLockedFeatures(new ExcelRelatedFeatures()).TryGetFeature("Threaded Comment", out var comments));
                Assert.False(comments.ContinueOnCancel);
                Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock("Threaded Comment"));
            }
        }

        /// <summary>
        /// Home › Chart (InsertDefaultChart, DocumentViewModel.DoInsertDefaultChart) inserts the first of the chart picker's
        /// types, which its model's Initialize fills (the Format Chart side bar lists them too); the Format Shape side bar's
        /// model follows the selected object from its Initialize. ViewModelsFactory creates both with their Initialize and
        /// Shutdown, as their neighbours. A chart type holds a WPF image and the factory's wait cursor is WPF's, which Mono
        /// does not load, so the factory's lines are read.
        /// </summary>
        [Fact]
        public void TheFactoryInitializesTheChartPickerThatHomesChartReadsAndTheFormatShapeSideBar()
        {
            string factory = File.ReadAllText(Path.Combine(Folder("ViewModels"), "ViewModelsFactoryImpl.cs"));

            foreach (string viewModel in new[] { "ChartTypesViewModel", "ShapeFormatViewModel" })
                Assert.Matches(@"Get\(\(\) => new " + viewModel + @"\(\w*\), vm => vm\.Initialize\(\), vm => vm\.Shutdown\(\)\)", factory);
        }

        [Fact]
        public void EscapeInAFormulaBoxCancelsTheEditAsCancelEditingDoes()
        {
            // The formula boxes send CancelTextChanges on Escape (FormulaBoxKeyBindings) and when they lose the focus
            // with their text unchanged: the edit ends through the formula box's CancelEditing, the cell keeps its text.
            var handlers = Directory.GetFiles(Folder("Dispatcher"), "CommandsDispatcher*.cs")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"AddCB\(cb, ExcelApp\.ExcelCommands\.(Cancel\w+), (\w+), (\w+)\)").Cast<Match>())
                .ToDictionary(binding => binding.Groups[1].Value, binding => binding.Groups[2].Value + " " + binding.Groups[3].Value);

            Assert.Equal("DoCancelChanges CanCancelChanges", handlers["CancelEditing"]);
            Assert.Equal(handlers["CancelEditing"], handlers["CancelTextChanges"]);
        }

        [Fact]
        public void TheNameBoxsGoToReachesTheEngineWithTheBareNameAndAnEmptyOneNowhere()
        {
            // FormulaBar sends GotoName "#do#" and the typed or picked name (Escape: nothing after it).
            Assert.Equal("Sales_2024", DocumentViewModel.GotoTarget("#do#Sales_2024"));
            Assert.Equal("Sheet2!B2:C4", DocumentViewModel.GotoTarget("#do#Sheet2!B2:C4"));
            Assert.Equal(string.Empty, DocumentViewModel.GotoTarget("#do#"));
        }

        [Fact]
        public void AnInvalidDefinedNameGivesItsNoticeAndAValidOneNone()
        {
            foreach (string name in new[] { "", "1st", "Sales 2024", "A1", "xfd1048576", "R2C3", "C", new string('n', 256) })
            {
                Assert.Equal(OfficeStrings.AlertMsg_InvalidName, new NameDialogViewModel(new NameData { Name = name }).NameError);
            }
            foreach (string name in new[] { "Sales_2024", "_total", @"\rate", "Tax.Rate", new string('n', 255) })
            {
                Assert.Null(new NameDialogViewModel(new NameData { Name = name }).NameError);
            }
        }
    }
}
