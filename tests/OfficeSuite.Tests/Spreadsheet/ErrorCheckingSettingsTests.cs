using ExcelLibInterop;
using Spreadsheet;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class ErrorCheckingSettingsTests
    {
        [Fact]
        public void TheKindsHandedToTheEngineFollowTheTwoOptions()
        {
            var all = new ErrorCheckingSettings().Kinds();
            var withoutNumbersAsText = new ErrorCheckingSettings { NumberAsText = false }.Kinds();
            var off = new ErrorCheckingSettings { BackgroundChecking = false, NumberAsText = true }.Kinds();

            Assert.True(all.HasFlag(ErrorCheckKindNET.NUMBERSASTEXT | ErrorCheckKindNET.EVALERROR | ErrorCheckKindNET.UNINITIALIZEDNAME));
            Assert.Equal(all & ~ErrorCheckKindNET.NUMBERSASTEXT, withoutNumbersAsText);
            Assert.False(withoutNumbersAsText.HasFlag(ErrorCheckKindNET.NUMBERSASTEXT));
            Assert.Equal((ErrorCheckKindNET)0, off);
        }
    }
}
