using System.Windows.Input;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// Base of the file menu's entries. Activating an entry runs OnActivate when the entry is
    /// allowed; leaving it runs OnDeactivate. The menu refreshes the entries' availability each
    /// time it is shown and whenever the commands' state may have changed.
    /// </summary>
    public class FileMenuItem : ViewModelBase, IFileMenuItem
    {
        private readonly DelegateCommand activateCommand;

        public FileMenuItem(string id, string automationId, string titleResourceKey, string iconResourceKey = null)
        {
            Id = id;
            AutomationId = automationId;
            TitleResourceKey = titleResourceKey;
            IconResourceKey = iconResourceKey;

            activateCommand = new DelegateCommand(Activate, () => IsAllowed);
            DeactivateCommand = new DelegateCommand(Deactivate);
        }

        public string Id { get; }

        public string AutomationId { get; }

        public string TitleResourceKey { get; }

        public string IconResourceKey { get; }

        public virtual bool IsAllowed => true;

        public virtual bool IsVisible => true;

        public virtual bool IsSelectable => true;

        public ICommand ActivateCommand => activateCommand;

        /// <summary>True from the entry's activation until it is left.</summary>
        public bool IsActivated { get; private set; }

        public ICommand DeactivateCommand { get; }

        public virtual void PreviewActivate(IFileMenuItemParameters parameters)
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        public virtual void FileMenuActivated()
        {
            RefreshAvailability();
        }

        public virtual void FileMenuDeactivated()
        {
        }

        public void RefreshAvailability()
        {
            RaisePropertyChanged(nameof(IsAllowed));
            RaisePropertyChanged(nameof(IsVisible));
            activateCommand.RaiseCanExecuteChanged();
        }

        private void Activate()
        {
            IsActivated = true;
            OnActivate();
        }

        private void Deactivate()
        {
            IsActivated = false;
            OnDeactivate();
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }
    }
}
