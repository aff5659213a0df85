/*
 * Ribbon calendar tab whose content is defined entirely in its XAML.
 */
namespace OfficeSuite.Organizer.App.Views.Ribbon.Tabs
{
    public partial class CalendarTab
    {
        public CalendarTab()
        {
            InitializeComponent();
        }
    }
}
