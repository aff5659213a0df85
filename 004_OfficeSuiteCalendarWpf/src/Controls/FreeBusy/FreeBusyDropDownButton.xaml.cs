using System.Windows;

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
