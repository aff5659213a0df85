/*
 * Bindable entry for one collaborator: identity values fixed at construction, plus display fields
 * that raise change notifications through SetProperty only when a value differs. When given a
 * go-to-location command, it wraps that command so that running it also raises
 * OnGoToLocationExecuted.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;
    using System.Windows.Input;
    using System.Windows.Media;
    using Prism.Mvvm;

    public class CollaborationUserViewModel : BindableBase
    {
        private readonly string userId;

        private readonly string deviceId;

        private readonly string userSign;

        private readonly int clientId;

        private bool isOnline;

        /// <summary>
        /// Starts false and changes only through the InfoLoaded setter.
        /// </summary>
        private bool infoLoaded = false;

        private string userInitials;

        private string name;

        private string email;

        private ImageSource image;

        private string location;

        public CollaborationUserViewModel(string userId, string deviceId, string userSign, int clientId, bool isOnline, ICommand goToLocationCommand)
        {
            this.userId = userId;
            this.deviceId = deviceId;
            this.userSign = userSign;
            this.clientId = clientId;
            this.isOnline = isOnline;

            // With a null command, GoToLocationCommand stays null, so a binding to it has nothing
            // to run.
            if (goToLocationCommand != null)
            {
                // CanExecute is forwarded to the inner command. Execute runs the inner command
                // first and raises OnGoToLocationExecuted only after it returns, so an exception
                // from the inner command skips the event.
                this.GoToLocationCommand = new DelegateCommand(
                    param =>
                    {
                        goToLocationCommand.Execute(param);
                        this.OnGoToLocationExecuted?.Invoke();
                    },
                    goToLocationCommand.CanExecute);
            }
        }

        public event Action OnGoToLocationExecuted;

        public string UserId => this.userId;

        public string DeviceId => this.deviceId;

        public string UserSign => this.userSign;

        public int ClientId => this.clientId;

        public ICommand GoToLocationCommand { get; }

        /// <summary>
        /// SetProperty stores the value and notifies only when it differs from the current one; the
        /// other setters below work the same way.
        /// </summary>
        public bool IsOnline
        {
            get => this.isOnline;
            set => this.SetProperty(ref this.isOnline, value);
        }

        public string UserInitials
        {
            get => this.userInitials;
            set => this.SetProperty(ref this.userInitials, value);
        }

        public string Name
        {
            get => this.name;
            set => this.SetProperty(ref this.name, value);
        }

        public string Email
        {
            get => this.email;
            set => this.SetProperty(ref this.email, value);
        }

        public bool InfoLoaded
        {
            get => this.infoLoaded;
            set => this.SetProperty(ref this.infoLoaded, value);
        }

        public ImageSource Image
        {
            get => this.image;
            set => this.SetProperty(ref this.image, value);
        }

        public string Location
        {
            get => this.location;
            set => this.SetProperty(ref this.location, value);
        }
    }
}
