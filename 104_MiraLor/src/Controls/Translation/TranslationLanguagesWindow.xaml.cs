/*
 * Code-behind for a translation languages dialog driven by the supplied view model. OK closes it
 * with DialogResult true, Cancel closes it without setting a result, and focus moves to the first
 * focusable control once the window loads.
 */
using QuareFen.Wpf.Dialogs;
using MiraLor.ViewModels.Translation;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.Translation
{
    /// <summary>
    /// Interaction logic for TranslationLanguagesWindow.xaml
    /// </summary>
    public partial class TranslationLanguagesWindow : DialogWindow2
    {
        public TranslationLanguagesWindow(TranslationLanguagesWindowViewModel viewModel, Window owner)
        {
            // DataContext and Owner are set before InitializeComponent so that bindings created
            // while loading the XAML already see the view model.
            DataContext = viewModel;
            Owner = owner;

            InitializeComponent();

            Loaded += (o, a) =>
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
