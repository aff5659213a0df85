/*
 * Runs a modal dialog for inserting or editing a hyperlink. Execute picks the title from the
 * dialog type, binds a new view model holding the text and address, and shows the window. It
 * returns that view model only when OK closes the dialog. The OK handler first replaces an empty
 * display text with the URL, so isTextEdited compares the caller's text with that filled-in value.
 */
using System;
using System.Windows;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for HyperlinkWindow.xaml
    /// </summary>
    public partial class HyperlinkWindow
    {
        public HyperlinkWindow()
        {
            InitializeComponent();
        }

        public HyperlinkViewModel Execute(string displayText, string address,
            bool textEditEnabled, HyperlinkDialogType dialogType, out bool isTextEdited)
        {
            // The out value stays false when the dialog is cancelled.
            isTextEdited = false;

            string title; 
            switch (dialogType)
            {
                case HyperlinkDialogType.Insert:
                    title = OfficeStrings.OSM_LinkInsertTitle;
                    break;
                case HyperlinkDialogType.Edit:
                    title = OfficeStrings.OSM_LinkEditTitle;
                    break;
                default:
                    // Any other dialog type throws before the window is shown.
                    throw new ArgumentException($"Unsupported value HyperlinkDialogType value '{dialogType}'");
            }

            this.Title = title;

            var viewModel = new HyperlinkViewModel
            {
                DisplayText = displayText,
                Url = address,
                TextEditEnabled = textEditEnabled,
            };

            DataContext = viewModel;

            // ShowDialog returns a nullable bool. Only true counts as confirmation; false or null
            // returns null as the default.
            if (ShowDialog() == true)
            {
                // For example, an empty starting text confirmed unchanged is replaced by the URL
                // in the OK handler, so this reports true.
                isTextEdited = displayText != viewModel.DisplayText;
                return viewModel;
            }

            return default;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The type test guards against a data context set from outside Execute.
            if (DataContext is HyperlinkViewModel model && string.IsNullOrEmpty(model.DisplayText))
            {
                model.DisplayText = model.Url;
            }

            DialogResult = true;
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
