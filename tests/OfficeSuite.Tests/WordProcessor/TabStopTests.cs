using quarefen.wordbe;
using WordApp.Dialogs;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// A tab stop as the paragraph's tabs dialog lists it (001's TabStop).
    /// </summary>
    public class TabStopTests
    {
        [Fact]
        public void TheLeaderIsShownByItsNameAndNoneShowsNothing()
        {
            Assert.Equal("TabsControl_LeaderDots", new TabStop { TabLeader = TabElementLeader.DOT }.TabLeaderText);
            Assert.Equal("TabsControl_LeaderDashes", new TabStop { TabLeader = TabElementLeader.HYPHEN }.TabLeaderText);
            Assert.Equal(string.Empty, new TabStop { TabLeader = TabElementLeader.NONE }.TabLeaderText);
        }
    }
}
