/*
 * Fluent ribbon bar for groups; its constructor only loads the XAML markup that defines it.
 */
using Fluent;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OfficeSuite.Contacts.Wpf.Views.RibbonViews
{
    public partial class GroupRibbonBarView : Ribbon
    {
        public GroupRibbonBarView()
        {
            InitializeComponent();
        }       
    }
}
