/*
 * Places the popup just above the main window's calendar button in screen coordinates, and mirrors
 * the placement and its pointer triangle for right-to-left cultures. Explore runs the calendar
 * button's own command and then closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for WelcomeToCalendarPopupWindow.xaml
    /// </summary>
    public partial class WelcomeToCalendarPopupWindow : Window
    {
        private readonly LockableRadToggleButton calendarButton;

        public WelcomeToCalendarPopupWindow(Window mainWindow)
        {
            InitializeComponent();

            // If the lookup yields null, the next line throws; WelcomeToCalendarPopupWindowService
            // catches and logs that exception.
            calendarButton = mainWindow.FindChild<LockableRadToggleButton>("calendarButton");
            // Translating the origin gives the button's top-left corner relative to the main
            // window.
            var topLeftLocation = calendarButton.TranslatePoint(new Point(), mainWindow);

            // Adds the window's screen Top and subtracts the popup's Height, so the popup ends 3
            // units above the button. For example, with button Y 400, window Top 100 and Height
            // 200, the result is 400 + 100 - 200 - 3 = 297.
            topLeftLocation.Y += mainWindow.Top - Height - 3; //margin to the normal triangle
            topLeftLocation.X += mainWindow.Left;

            var localizationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalizationService>();
            if (localizationService.CultureInfo.TextInfo.IsRightToLeft)
            {
                // Shifts left so the popup's right edge lines up with the button's right edge plus
                // 5. For example, a button 40 wide and a popup 300 wide gives X += 40 - 300 + 5 =
                // -255.
                topLeftLocation.X += calendarButton.ActualWidth - Width + 5; //the five is for margin to the right triangle
                NormalTriangle.Visibility = Visibility.Collapsed;
                RightToLeftTriangle.Visibility = Visibility.Visible;
            }

            Top = topLeftLocation.Y;
            Left = topLeftLocation.X;
            Owner = mainWindow;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Explore_OnClick(object sender, RoutedEventArgs e)
        {
            // Runs the button's own command and parameter, so Explore acts like clicking the
            // calendar button.
            calendarButton.Command.Execute(calendarButton.CommandParameter);

            Close();
        }
    }
}
