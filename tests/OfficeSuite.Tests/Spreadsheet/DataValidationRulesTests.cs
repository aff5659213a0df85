using System;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels.Dialogs.DataValidations;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class DataValidationRulesTests
    {
        [Fact]
        public void AWholeNumberRuleTellsAFractionFromTextAndRejectsAReversedRange()
        {
            var rule = new DataValidationValidationInt("Whole number");

            Assert.Equal(3, rule.checkValue("3", "Minimum"));
            Assert.Equal(string.Format(OfficeStrings.dvvErrorInvalidInt, "Whole number"),
                Assert.Throws<Exception>(() => rule.checkValue("2.5", "Minimum")).Message);
            Assert.Equal(string.Format(OfficeStrings.dvvErrorInvalidDecimal, "Minimum"),
                Assert.Throws<Exception>(() => rule.checkValue("abc", "Minimum")).Message);
            Assert.Equal(string.Format(OfficeStrings.dvvErrorNotGreater, "Maximum", "Minimum"),
                Assert.Throws<Exception>(() => rule.checkTwoValues("5", "3", "Minimum", "Maximum")).Message);
            rule.checkTwoValues("3", "3", "Minimum", "Maximum");
        }

        [Fact]
        public void ABoundGivenAsAFormulaIsNotComparedWithTheOther()
        {
            new DataValidationValidationInt("Whole number").checkTwoValues("5", "=A1", "Minimum", "Maximum");
            new DataValidationValidationDouble().checkTwoValues("=B2", "1", "Minimum", "Maximum");
        }

        [Fact]
        public void AnEmptyBoundIsRefusedWithTheFieldsName()
        {
            Assert.Equal(string.Format(OfficeStrings.dvvErrorEmptyValue, "Minimum"),
                Assert.Throws<Exception>(() => new DataValidationValidationDouble().checkValue("", "Minimum")).Message);
            Assert.Equal(string.Format(OfficeStrings.dvvError2Values, "Minimum", "Maximum"),
                Assert.Throws<Exception>(() => new DataValidationValidationFormula().checkTwoValues("=A1", null, "Minimum", "Maximum")).Message);
        }
    }
}
