using System.Collections.Generic;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class DataDialogChoicesTests
    {
        [Fact]
        public void TheTextImportSeparatorsGoByTheirNamesAndBack()
        {
            var separators = new TextDataSeparators();

            Assert.Equal(OfficeStrings.ExportTextSemicolon, separators.SeparatorCharToString(';'));
            Assert.Equal("\t", separators.StringToSeparator(separators.ColumnSeparators[0]));
            Assert.Equal("\r\n", separators.StringToLineEnding(OfficeStrings.WindowsLineEndings));
        }

        [Fact]
        public void ASeparatorOrLineEndingWithoutANamePassesThroughUnchanged()
        {
            var separators = new TextDataSeparators();

            Assert.Equal("|", separators.SeparatorCharToString('|'));
            Assert.Equal("|", separators.StringToSeparator("|"));
            Assert.Equal("\u2028", separators.StringToLineEnding("\u2028"));
        }

        [Fact]
        public void ThePivotDateGroupingKeepsItsNumericRangeWhenThePartsChange()
        {
            var options = new PivotDateGroupOptions { GroupingParts = new List<PivotGroupByPart> { PivotGroupByPart.Months, PivotGroupByPart.Range } };
            var dialog = new PivotFieldGroupDialogViewModel(options);

            Assert.Equal(new[] { 4 }, dialog.SelectedItems);

            dialog.SelectedItems = new List<int> { 0, 6 };

            Assert.Equal(new List<PivotGroupByPart> { PivotGroupByPart.Seconds, PivotGroupByPart.Years, PivotGroupByPart.Range }, options.GroupingParts);
        }

        [Fact]
        public void TheRulesManagersDeleteRuleTurnsOnWhenARuleIsSelectedAndRemovesIt()
        {
            // The dialog binds Delete Rule once: its command tells the button when the grid's selection changes.
            var manager = new ConditionalRulesManagerDialogViewModel();
            var rule = new CondtionalFormatRule(uint.MaxValue);
            manager.Rules.Add(rule);
            var delete = manager.DeleteRuleCommand;
            bool changed = false;
            delete.CanExecuteChanged += (s, e) => changed = true;
            Assert.False(delete.CanExecute(null));

            manager.SelectedRule = rule;

            Assert.True(changed);
            Assert.True(delete.CanExecute(null));
            delete.Execute(null);
            Assert.Empty(manager.Rules);
        }

        [Fact]
        public void APivotValueFunctionIsNamedForAutomationByItsFunctionWhateverItsShownName()
        {
            Assert.Equal("FunctionXlCountNumsItem", new SummarizingFunction { DisplayName = "Count Numbers", SubtotalType = SubtotalType.xlCountNums }.AutomationId);
            Assert.Equal("FunctionXlSumItem", new SummarizingFunction { SubtotalType = SubtotalType.xlSum }.AutomationId);
        }
    }
}
