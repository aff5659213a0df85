/*
 * Backs the warning shown before a flattening save and reports to analytics. OnDialogOpened builds
 * the flow data and logs that the warning was shown; each button records its action name and
 * closes with a matching SaveAction result; OnDialogClosed then logs the action and the "don't
 * warn again" choice using the same flow data.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;
using PDFCommon.DialogServices.Results;
using PDFCommon.Utils;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System.Windows.Input;
using MiraLor;
using MiraLor.AppMode;

namespace PDFCommon.ViewModels
{
    public class FlattenWarningDialogViewModel : DialogAware
    {
        private readonly IGA4Analytics gA4Analytics;
        /// <summary>
        /// Stays "Dismiss" when the dialog is closed without using a button.
        /// </summary>
        private string dialogAction = "Dismiss";
        private FlattenWarningUserFlowData userFlowData;
        private readonly IApplicationMode applicationMode;

        public FlattenWarningDialogViewModel(IGA4Analytics gA4Analytics, IApplicationMode applicationMode)
        {
            this.gA4Analytics = gA4Analytics;
            this.applicationMode = applicationMode;

            YesCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(Cancel);
            SaveAsCommand = new DelegateCommand(SaveAs);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            userFlowData = new FlattenWarningUserFlowData(applicationMode);
            gA4Analytics.TrackFlattenWarningShown(userFlowData);
        }

        public override void OnDialogClosed()
        {
            // An empty string means the box was left unchecked.
            var isChecked = DontWarmMeAgain ? "DoNotShowAgain" : string.Empty;
            gA4Analytics.TrackFlattenWarningClicked(userFlowData, dialogAction, isChecked);
        }

        public ICommand YesCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand SaveAsCommand { get; }

        /// <summary>
        /// Reads and writes the persisted setting directly, so a change takes effect at once, even
        /// if the dialog is then cancelled.
        /// </summary>
        public bool DontWarmMeAgain
        {
            get
            {
                return SettingsHelper.DontShowFlattenWarning;
            }
            set
            {
                SettingsHelper.DontShowFlattenWarning = value;
            }
        }

        private void Save()
        {
            dialogAction = "Save";
            RaiseRequestClose(new FlattenWarningDialogResult(SaveAction.Save));
        }

        private void Cancel()
        {
            dialogAction = "Cancel";
            RaiseRequestClose(new FlattenWarningDialogResult(SaveAction.Cancel));
        }

        private void SaveAs()
        {
            dialogAction = "SaveACopy";
            // The dialog closes with the SaveAs result first; the application SaveAs command then
            // runs on the main window, but only if it can execute there.
            RaiseRequestClose(new FlattenWarningDialogResult(SaveAction.SaveAs));
            if (ApplicationCommands.SaveAs.CanExecute(null, PDFApplication.MainWindow))
            {
                ApplicationCommands.SaveAs.Execute(null, PDFApplication.MainWindow);
            }
        }
    }
}
