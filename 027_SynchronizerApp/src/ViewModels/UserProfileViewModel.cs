/*
 * Holds a user's display name, alias and profile picture URL for data binding. Each setter raises
 * a change notification through BindableBase only when the new value differs from the current one.
 */
using Prism.Mvvm;

namespace SynchronizerApp.ViewModels
{
    public class UserProfileViewModel : BindableBase
    {
        private string profilePictureUrl;
        private string name;
        private string alias;

        /// <summary>
        /// Assigns the fields directly, so construction raises no change notifications.
        /// </summary>
        public UserProfileViewModel(string name, string alias, string profilePictureUrl)
        {
            this.name = name;
            this.alias = alias;
            this.profilePictureUrl = profilePictureUrl;
        }

        public string ProfilePictureUrl
        {
            get => profilePictureUrl;
            set => SetProperty(ref profilePictureUrl, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Alias
        {
            get => alias;
            set => SetProperty(ref alias, value);
        }
    }
}
