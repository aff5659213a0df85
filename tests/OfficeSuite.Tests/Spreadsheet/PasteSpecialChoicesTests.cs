using ExcelLibInterop;
using Spreadsheet.ViewModels.Dialogs;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class PasteSpecialChoicesTests
    {
        [Fact]
        public void OneComponentIsChosenAtATimeAndTheSwitchesStandApart()
        {
            var dialog = new PasteSpecialDialogViewModel();
            Assert.True(dialog.All);

            dialog.Values = true;
            dialog.Transpose = true;

            Assert.False(dialog.All);
            Assert.Equal(EDocComponent.DOC_COMPONENT_VALUE, dialog.Options.component);
            Assert.True(dialog.Options.transpose);
            Assert.False(dialog.Options.skipBlanks);
        }
    }
}
