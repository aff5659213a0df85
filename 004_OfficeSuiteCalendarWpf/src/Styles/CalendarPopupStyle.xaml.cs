namespace OfficeSuite.Calendar.Wpf.Styles
{
    /// <summary>
    /// Interaction logic for CalendarPopupStyle.xaml
    /// </summary>
    public partial class CalendarPopupStyle : System.Windows.ResourceDictionary
    {
        /// <summary>
        /// Required for the XAML-backed resource dictionary.
        /// </summary>
        public CalendarPopupStyle()
        {
        }
    }
}
