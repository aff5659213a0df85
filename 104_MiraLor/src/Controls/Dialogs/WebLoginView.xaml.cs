/*
 * Code-behind for a resource dictionary that keeps the web login control once it loads and steps
 * it back when the back button is clicked.
 */
using System;
using System.Windows;
using MiraLor.BrivoVia.UI;

namespace MiraLor.Controls.Dialogs
{
    public partial class WebLoginView : ResourceDictionary
    {
        private WebLoginControl _webLoginControl;

        private void WebLoginLoaded(object sender, RoutedEventArgs e)
        {
            // BackButtonClick reads this field, so this handler must run first.
            _webLoginControl = sender as WebLoginControl;
            if (_webLoginControl == null)
            {
                throw new ArgumentNullException("WebLoginControl can not be null.");
            }
        }

        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            // A click with nothing to go back to does nothing.
            if (_webLoginControl.CanGoBack)
            {
                _webLoginControl.GoBack();
            }
        }
    }
}
