using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class BrowseForReferenceTests
    {
        [Fact]
        public void NamesAreResolvedUnlessTheReferenceIsAbsoluteWithItsSheetOrTheCallerSaysOtherwise()
        {
            Assert.True(new BrowseForReferenceDialogParameters { Mode = BrowseForReferenceMode.Relative }.ResolveNames);
            Assert.True(new BrowseForReferenceDialogParameters { Mode = BrowseForReferenceMode.Absolute }.ResolveNames);
            Assert.False(new BrowseForReferenceDialogParameters { Mode = BrowseForReferenceMode.AbsoluteFull }.ResolveNames);

            var chosen = new BrowseForReferenceDialogParameters { ResolveNames = false };
            chosen.Mode = BrowseForReferenceMode.Relative;
            Assert.False(chosen.ResolveNames);
            Assert.True(new BrowseForReferenceDialogParameters { Mode = BrowseForReferenceMode.AbsoluteFull, ResolveNames = true }.ResolveNames);
        }
    }
}
