using System.Collections.Generic;
using quarefen.wordbe;
using WordApp.Dialogs;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The tab settings' tab stop (001's Dialogs/TabStop): a change notifies the properties derived from it, the leader
    /// names its text by resource key, and setting the same value again notifies nothing.
    /// </summary>
    public class TabStopTests
    {
        private static List<string> Changes(TabStop tabStop)
        {
            var changes = new List<string>();
            tabStop.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            return changes;
        }

        [Fact]
        public void EachLeaderNamesItsTextAndNoneHasNone()
        {
            var tabStop = new TabStop();
            List<string> changes = Changes(tabStop);

            tabStop.TabLeader = TabElementLeader.DOT;
            Assert.Equal(new[] { "TabLeader", "TabLeaderText" }, changes);
            Assert.Equal("TabsControl_LeaderDots", tabStop.TabLeaderText);

            tabStop.TabLeader = TabElementLeader.HYPHEN;
            Assert.Equal("TabsControl_LeaderDashes", tabStop.TabLeaderText);
            tabStop.TabLeader = TabElementLeader.UNDERSCORE;
            Assert.Equal("TabsControl_LeaderUnderline", tabStop.TabLeaderText);
            tabStop.TabLeader = TabElementLeader.NONE;
            Assert.Equal(string.Empty, tabStop.TabLeaderText);
        }

        [Fact]
        public void PositionAndAlignmentNotifyWhatIsShownFromThemOnlyWhenTheyChange()
        {
            var tabStop = new TabStop();
            List<string> changes = Changes(tabStop);

            tabStop.PositionTw = 720;
            tabStop.Alignment = TabElementAlignment.JC_DECIMAL;
            tabStop.PositionTw = 720;
            tabStop.Alignment = TabElementAlignment.JC_DECIMAL;

            Assert.Equal(new[] { "PositionTw", "TabUserPosition", "Alignment", "TabAlignmentImage" }, changes);
        }
    }
}
