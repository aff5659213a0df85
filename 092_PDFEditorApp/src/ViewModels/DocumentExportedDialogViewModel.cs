/*
 * Shows the message after a document is exported, with one or two buttons chosen from the dialog
 * parameters. A file saved to the cloud gets only an OK button. A local file gets an open-folder
 * button and, when a module is given, a second button that opens the file in this app or in that
 * module's suite app. Every button closes the dialog before acting. filePath and processStarter
 * are protected so that a subclass can override OpenFolder.
 */
using Cloud = MiraLor.Cloud;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.InstanceRunner;
using MiraLor.Installations;
using OfficeSuite.Localization;
using Prism.Commands;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PDFEditorApp.ViewModels
{
    internal class DocumentExportedDialogViewModel : DialogAware
    {
        #region Construction and initialization
        protected readonly Cloud.IProcessStarter processStarter;
        /// <summary>
        /// Set in OnDialogOpened; all button actions read it, so they rely on that call having run.
        /// </summary>
        protected string filePath;

        public DocumentExportedDialogViewModel(Cloud.IProcessStarter processStarter)
        {
            this.processStarter = processStarter;
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            var parameters = (Dialogs.Parameters.DocumentExportedDialogParameters)dialogParameters;
            filePath = parameters.FilePath;
            MessageText = string.Format(LocalizersRegistry.Localize("DocumentExportedAndSavedMessage"), Path.GetFileName(filePath));

            if (parameters.SavedInCloud)
            {
                ButtonText = LocalizersRegistry.Localize("GeneralDialog_OK");
                ButtonCommand = new DelegateCommand(Close);
                // Returning here leaves the second button's text and command null for cloud saves.
                return;
            }

            ButtonText = LocalizersRegistry.Localize("OpenContainingFolder");
            ButtonCommand = new DelegateCommand(OpenFolder);
            if (parameters.Module.HasValue)
            {
                // The PdfExtra module gets a plain open; any other module gets an open-in-suite
                // action bound to that module.
                if (parameters.Module.Value == QuareFen.Modules.Modules.PdfExtra)
                {
                    SecondButtonText = LocalizersRegistry.Localize("miStartFileMenuOpen");
                    SecondButtonCommand = new DelegateCommand(Open);
                }
                else
                {
                    SecondButtonText = LocalizersRegistry.Localize("OpenInOfficeSuiteButtonText");
                    SecondButtonCommand = new DelegateCommand(() => OpenInOfficeSuite(parameters.Module.Value));
                }
            }
        }
        #endregion

        #region Public properties
        public string ButtonText { get; private set; }

        public string MessageText { get; protected set; }

        public ICommand ButtonCommand { get; private set; }

        public string SecondButtonText { get; private set; }

        public ICommand SecondButtonCommand { get; private set; }
        #endregion

        #region Private methods
        protected virtual void OpenFolder()
        {
            Close();
            processStarter.ShowSelectedFileOrFolderInWindowsExplorer(filePath);
        }

        private void OpenInOfficeSuite(QuareFen.Modules.Modules module)
        {
            // The dialog closes first in both branches, before the file opens or the promo dialog
            // is shown.
            Close();
            // Any install of the suite will do: the file opens in the module's app.
            if (new InstallationChecker(new MiraLor.Utils.QuarefenRegistries()).IsAnyOfficeSuiteInstalled())
            {
                Runner.OpenLocalFile(filePath, module);
            }
            else
            {
                var dialog = new Dialogs.OfficeSuitePromo.OfficeSuitePromoDialog();
                dialog.ShowDialog();
            }
        }

        private void Open()
        {
            Close();
            Runner.OpenLocalFile(filePath);
        }

        private void Close()
        {
            RaiseRequestClose(null);
        }
        #endregion
    }
}
