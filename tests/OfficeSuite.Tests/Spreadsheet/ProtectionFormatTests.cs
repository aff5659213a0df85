using System.Collections.Generic;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class ProtectionFormatTests
    {
        private class ProtectionFormat : BindableProtectionFormat
        {
            public int InternalChanges;

            public void Load(Protection protection) => Data = protection;

            protected override void OnInternalDataChanged() => InternalChanges++;
        }

        [Fact]
        public void ANewSelectionsProtectionNotifiesOnlyTheFlagsItChangesAndAnUnsetFlagCountsAsChanged()
        {
            var format = new ProtectionFormat();
            format.Load(new Protection { Locked = true, FormulaHidden = false });
            var raised = new List<string>();
            format.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            format.Load(new Protection { Locked = true, FormulaHidden = null });

            Assert.Equal(new[] { "FormulaHidden" }, raised);
            Assert.Equal(1, format.InternalChanges);
            Assert.True(format.Locked);
            Assert.False(format.FormulaHidden);
        }

        [Fact]
        public void SettingAFlagToItsCurrentValueWritesNothingUnlessTheFlagIsUnset()
        {
            var protection = new Protection { Locked = true };
            var format = new ProtectionFormat();
            format.Load(protection);
            var raised = new List<string>();
            format.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            format.Locked = true;
            format.FormulaHidden = false;

            Assert.Equal(new[] { "FormulaHidden" }, raised);
            Assert.False(protection.FormulaHidden.Value);
        }
    }
}
