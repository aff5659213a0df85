using System.Runtime.Serialization;
using MiraLor.Controls.FileMenuWindow;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The common file menu of the spreadsheet, the word processor and presentations (104's CommonFileMenuItemsFactory):
    /// its order puts Home (the page that a start without arguments opens) and New first. The factory's constructor
    /// reads the main window (WPF, which Mono lacks), so the order is read from a factory that was not constructed.
    /// </summary>
    public class CommonFileMenuTests
    {
        [Fact]
        public void TheMenuBeginsWithHomeAndNew()
        {
            var factory = (CommonFileMenuItemsFactory)FormatterServices.GetUninitializedObject(typeof(CommonFileMenuItemsFactory));

            Assert.Equal(new[] { FileMenuItemId.Home, FileMenuItemId.New, FileMenuItemId.Open }, factory.Arrange().GetRange(0, 3));
        }
    }
}
