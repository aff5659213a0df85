/*
 * WPF value converter that maps a login view model to the resource string shown while its
 * authentication is pending; it works in one direction only.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace MiraLor.Controls.Dialogs.Login.WebLogin
{
    class LoginViewWaitingTextConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is FacebookLoginViewModel)
            {
                return QuareFen.Localization.Resources.SharedStrings.FacebookLogin_WaitingAuthentication;
            }
            else if (value is AppleLoginViewModel) 
            {
                return QuareFen.Localization.Resources.SharedStrings.AppleLogin_WaitingAuthentication;
            }
            else
            { 
                // Every other value, null included, gets the GoogleLogin string, so a new view
                // model type needs its own branch above to get different text.
                return QuareFen.Localization.Resources.SharedStrings.GoogleLogin_WaitingAuthentication;
            }
       }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
