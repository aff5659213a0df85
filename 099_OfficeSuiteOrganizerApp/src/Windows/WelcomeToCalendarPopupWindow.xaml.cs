/*
 * A small popup that places itself just above the main window's calendarButton and mirrors its
 * pointer for right-to-left cultures. The close button just closes it. The explore button first
 * runs the calendar button's own command with that button's parameter, then closes.
 */
using System.Windows;
using QuareFen.Wpf;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for WelcomeToCalendarPopupWindow.xaml.
    /// </summary>
    public partial class WelcomeToCalendarPopupWindow : Window
    {
        private readonly LockableToggleButton calendarButton;

        public WelcomeToCalendarPopupWindow(Window mainWindow)
        {
            InitializeComponent();

            calendarButton = mainWindow.FindChild<LockableToggleButton>("calendarButton");

            // Converts the button's top-left corner into screen placement above the button.
            // Example: with the main window's Top at 100, a popup Height of 80 and the button at Y
            // 500, Y becomes 500 + 100 - 80 - 3 = 517, leaving a 3-unit gap.
            var point = calendarButton.TranslatePoint(new Point(0, 0), mainWindow);
            point.Y += mainWindow.Top - Height - 3;
            point.X += mainWindow.Left;
            var localizationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalizationService>();
            if (localizationService.CultureInfo.TextInfo.IsRightToLeft)
            {
                // Right-to-left layouts align the popup to the button's right side: Left moves by
                // the button width minus the popup width, plus 5.
                point.X += calendarButton.ActualWidth - Width + 5;
                NormalTriangle.Visibility = Visibility.Hidden;
                RightToLeftTriangle.Visibility = Visibility.Visible;
            }

            Top = point.Y;
            Left = point.X;
            Owner = mainWindow;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Explore_OnClick(object sender, RoutedEventArgs e)
        {
            calendarButton.Command.Execute(calendarButton.CommandParameter);
            Close();
        }
    }
}
