/*
 * Extends the file-menu view model with a command that opens the timestamp server settings dialog.
 */
using MiraLor;
using PDFApp.Dialogs;
using PDFApp.TimeStampServers;
using Prism.Events;
using System.Windows;
using System.Windows.Input;

namespace PDFApp.ViewModels.FileMenu
{
    public class FileMenuViewModel : FileMenuWindowViewModel
    {
        private Prism.Commands.DelegateCommand openTimeStampServers;

        public FileMenuViewModel(string language, FileMenuAboutViewModel aboutViewModel, IEventAggregator eventAggregator)
            :base(language, aboutViewModel, eventAggregator)
        {
            // Built in the constructor, so OpenTimeStampSettings is non-null once the object
            // exists.
            this.InitCommands();
        }

        public ICommand OpenTimeStampSettings
        {
            get
            {
                return this.openTimeStampServers;
            }
        }

        private void InitCommands()
        {
            this.openTimeStampServers = new Prism.Commands.DelegateCommand(this.OpenTimeStampServerSettings);
        }

        private void OpenTimeStampServerSettings()
        {
            // Each run builds a new settings model and view model, and ShowDialog blocks until the
            // modal dialog closes.
            ITimeStampServersSettings model = new TimeStampServersSettings();
            TimeStampServerSettingsDialog dialog = new TimeStampServerSettingsDialog();
            dialog.DataContext = new TimeStampServerSettingsViewModel(model);
            dialog.ShowDialog();
        }
    }
}
