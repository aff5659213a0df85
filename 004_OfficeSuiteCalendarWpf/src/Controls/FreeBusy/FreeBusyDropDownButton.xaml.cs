using OfficeSuite.Calendar.Wpf.ViewModels.MeetingsViewModels;
using OfficeSuite.Calendar.Wpf.Views.MeetingsView;
using OfficeSuite.Organizer.Core.Common.Enums;
using OfficeSuite.Organizer.Wpf.Themes;
using System.Windows;
using MessageBox = QuareFen.Wpf.Controls.MessageBox;

namespace OfficeSuite.Calendar.Wpf.Controls.FreeBusy
{
    /// <summary>
    /// Interaction logic for FreeBusyDropDownButton.xaml
    /// </summary>
    public partial class FreeBusyDropDownButton
    {
        /// <summary>
        /// Builds the drop-down defined in the XAML, whose context menu offers required, optional
        /// and resource attendee items.
        /// </summary>
        public FreeBusyDropDownButton()
        {
            // Must run first, since it creates the named menu items and attaches the context menu.
            InitializeComponent();
        }
    }
}
