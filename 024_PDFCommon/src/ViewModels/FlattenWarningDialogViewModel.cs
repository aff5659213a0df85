/*
 * Backs a warning dialog with Save, Cancel and save-a-copy choices. Opening the dialog creates the
 * flow data and tracks that it was shown. Each command records its action name and closes the
 * dialog with a matching result. Closing tracks the recorded action and whether the
 * do-not-show-again option is set.
 */
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;
using PDFCommon.DialogServices.Results;
using Prism.Commands;
using PDFCommon.Utils;

namespace PDFCommon.ViewModels
{
    public class FlattenWarningDialogViewModel : DialogAware
    {
        private readonly IGA4Analytics gA4Analytics;
        private FlattenWarningUserFlowData userFlowData;
        /// <summary>
        /// Stays "Dismiss" when the dialog closes without any of the three commands, so analytics
        /// still receive an action.
        /// </summary>
        private string dialogAction = "Dismiss";

        public FlattenWarningDialogViewModel(IGA4Analytics gA4Analytics)
        {
            this.gA4Analytics = gA4Analytics;
            this.YesCommand = new DelegateCommand(this.Save);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.SaveAsCommand = new DelegateCommand(this.SaveAs);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            this.userFlowData = new FlattenWarningUserFlowData();
            this.gA4Analytics.TrackFlattenWarningShown(this.userFlowData);
        }

        public override void OnDialogClosed()
        {
            var trueValue = this.DontWarmMeAgain ? "DoNotShowAgain" : string.Empty;
            this.gA4Analytics.TrackFlattenWarningClicked(this.userFlowData, this.dialogAction, trueValue);
        }

        public ICommand YesCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand SaveAsCommand { get; }

        /// <summary>
        /// Reads and writes SettingsHelper directly, so the choice takes effect as soon as it
        /// changes, even if the dialog is then cancelled.
        /// </summary>
        public bool DontWarmMeAgain
        {
            get => SettingsHelper.DontShowFlattenWarning;

            set => SettingsHelper.DontShowFlattenWarning = value;
        }

        private void Save()
        {
            this.dialogAction = "Save";
            this.RaiseRequestClose(new FlattenWarningDialogResult(SaveAction.Save));
        }

        private void Cancel()
        {
            this.dialogAction = "Cancel";
            this.RaiseRequestClose(new FlattenWarningDialogResult(SaveAction.Cancel));
        }

        private void SaveAs()
        {
            this.dialogAction = "SaveACopy";
            this.RaiseRequestClose(new FlattenWarningDialogResult(SaveAction.SaveAs));

            // After closing with the SaveAs result, the dialog also runs the application's Save As
            // command on the main window, but only if the command can execute there.
            if (ApplicationCommands.SaveAs.CanExecute(null, PDFApplication.MainWindow))
            {
                ApplicationCommands.SaveAs.Execute(null, PDFApplication.MainWindow);
            }
        }
    }
}
