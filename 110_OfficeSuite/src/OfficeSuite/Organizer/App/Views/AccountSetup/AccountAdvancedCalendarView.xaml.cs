/*
 * Code-behind for the calendar account setup view; once loaded, it puts keyboard focus on the
 * first field still blank: the calendar server box, then the user name box, otherwise the password
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
    /// <summary>
    ///     Interaction logic for AccountAdvancedCalendarView.xaml.
    /// </summary>
    public partial class AccountAdvancedCalendarView : UserControl
    {
        public AccountAdvancedCalendarView()
        {
            InitializeComponent();
            // Focus is set on Loaded rather than in the constructor, since controls must be in the
            // visual tree to take keyboard focus.
            Loaded += (sender, args) =>
                      {
                          // Whitespace-only text counts as blank, so a server entry of spaces
                          // still sends focus here.
                          if (string.IsNullOrWhiteSpace(calendarServer.Text))
                          {
                              Keyboard.Focus(calendarServer);
                          }
                          else
                          {
                              if (string.IsNullOrWhiteSpace(UserNameAndPasswordControl.TextBoxUserName.Text))
                              {
                                  Keyboard.Focus(UserNameAndPasswordControl.TextBoxUserName);
                              }
                              else
                              {
                                  Keyboard.Focus(UserNameAndPasswordControl.PasswordBox);
                              }
                          }
                      };
        }
    }
}
