/*
 * Welcome page that trims surrounding whitespace from text pasted into the email address box.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Logging;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageView.xaml
    /// </summary>
    public partial class WelcomePageView : UserControl
    {
        public WelcomePageView()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(EmailAddress, TextBoxPaste);
        }

        private void TextBoxPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetData(typeof(string)) is string str && !string.IsNullOrEmpty(str))
            {
                DataObject dataObject = new DataObject();
                dataObject.SetData(DataFormats.Text, str.Trim());
                e.DataObject = dataObject;
            }
        }
    }
}
