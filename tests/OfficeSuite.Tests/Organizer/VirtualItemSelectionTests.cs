using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The selection that the virtualized mail, calendar and contacts lists keep: items by account,
    /// group rows (level 0) apart, the single-selection rule the commands check.
    /// </summary>
    public class VirtualItemSelectionTests
    {
        private static VirtualItem Item(Account account, int id, int level = 1) =>
            new VirtualItem(level, new ListItemId(account, id), new System.IComparable[0], new System.IComparable[0]);

        [Fact]
        public void ItemsAreKeptByAccountAndGroupsApart()
        {
            var work = new Account(1, "work");
            var home = new Account(2, "home");
            var selection = new VirtualItemSelection();
            var a = Item(work, 10);
            var b = Item(home, 20);
            var group = Item(work, 1, level: 0);

            selection.SelectedItem = a;
            selection.Add(a);
            Assert.True(selection.IsSingleSelection);

            selection.Add(b);
            selection.Add(group);
            Assert.False(selection.IsSingleSelection);
            Assert.True(selection.HasSelectedGroups);
            Assert.Equal(new[] { group }, selection.GetSelectedGroups());
            Assert.Equal(new[] { 1, 2 }, selection.SelectedItemsSnapshot.Select(p => p.Key.Id).OrderBy(i => i));

            var requested = new List<VirtualItem>();
            selection.SelectGroupItemsRequested += (s, g) => requested.Add(g);
            selection.SelectGroupItems();
            Assert.Equal(new[] { group }, requested);

            selection.Remove(b);
            selection.Remove(group);
            Assert.Equal(new[] { 1 }, selection.SelectedItemsSnapshot.Select(p => p.Key.Id));
            Assert.True(selection.IsSingleSelection);

            selection.Remove(a);
            Assert.False(selection.HasSelectedItems);
        }
    }
}
