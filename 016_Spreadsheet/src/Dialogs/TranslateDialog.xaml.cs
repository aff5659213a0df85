/*
 * Shows a modal translation dialog bound to a view model supplied by the caller, asks
 * TranslateUtils to load the language list once the window has loaded, and closes with a true
 * result when Translate is clicked.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using MiraLor.Dialogs.Utils;
using Spreadsheet;
using System.Windows;

namespace Spreadsheet.Dialogs
{
    public partial class TranslateDialog : DialogWindow2, IDialogWindow
    {
        public TranslateDialog(MiraLor.ViewModels.Translation.DocumentTranslationViewModel translationViewModel)
        {
            InitializeComponent();
            DataContext = translationViewModel;
            Loaded += Dialog_Loaded;
        }

        MiraLor.ViewModels.Translation.DocumentTranslationViewModel VM =>
            DataContext as MiraLor.ViewModels.Translation.DocumentTranslationViewModel;

        private async void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            // VM is null when DataContext holds anything other than the translation view model,
            // and language loading is then skipped.
            if (VM != null)
                await TranslateUtils.LoadLanguagesOrShowError(VM, this);
        }

        private void Button_Translate_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
