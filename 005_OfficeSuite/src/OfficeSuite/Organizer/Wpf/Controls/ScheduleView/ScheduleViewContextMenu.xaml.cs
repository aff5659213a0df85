using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
    /// <summary>
    /// Interaction logic for ScheduleViewContextMenu.xaml
    /// </summary>
    public partial class ScheduleViewContextMenu : ContextMenu
    {
        public ScheduleViewContextMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plain settings for the menu's users; none raise change notifications.
        /// </summary>
        public bool HideCreateEventMenu { get; set; }

        public bool SelectAppointmentOnOpen { get; set; }

        public bool CloseParentPopup { get; set; }
    }
}
