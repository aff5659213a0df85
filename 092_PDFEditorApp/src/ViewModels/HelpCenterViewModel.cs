/*
 * Supplies help center links for the UI language, along with commands that open a link or show the
 * default-app dialog.
 */
using System.Diagnostics;
using System.Windows.Input;
using System.Threading;
using MiraLor.Localization;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.TagManager.Configurations;
using Prism.Commands;

namespace PDFEditorApp.ViewModels
{
    public class HelpCenterViewModel
    {
        public HelpCenterViewModel(IHelpCenterConfigProvider helpCenterConfigProvider, IUILanguageStore languageStore, PdfEditorDialogService dialogService)
        {
            string lang = languageStore.GetLanguage().LangCode;

            // A null or empty language code falls back to the current thread's UI culture name,
            // such as en-US.
            if (string.IsNullOrEmpty(lang))
                lang = Thread.CurrentThread.CurrentUICulture.Name;

            Urls = helpCenterConfigProvider.GetHelpCenterConfig(lang);

            OpenLinkCommand = new DelegateCommand<string>(link =>
            {
                // UseShellExecute lets the operating system open the link with its registered
                // handler instead of starting it as an executable path.
                var psi = new ProcessStartInfo
                {
                    FileName = link,
                    UseShellExecute = true
                };

                Process.Start(psi);
            });

            DefaultAppCommand = new DelegateCommand(() => dialogService.ShowDefaultAppDialog(new DefaultAppDialogParameters("HelpSection", false)));
        }

        public ICommand DefaultAppCommand { get; }

        public ICommand OpenLinkCommand { get; }

        public HelpCenterConfiguration Urls { get; }
    }
}
