/*
 * Code-behind for the print view, which only loads the layout defined in its markup.
 */
namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    using MiraLor;
    using System.Windows.Controls;

    public partial class PrintView
    {
        public PrintView()
        {
            this.InitializeComponent();
        }
    }
}
